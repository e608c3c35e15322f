/*
 * Queries the Android licensing service for a signed license response. The static constructor
 * binds to that service through a ServiceConnection proxy, whose reactive value holds the service
 * once Android connects it. check either queries the bound service at once or waits for it to
 * appear. It then sends a random nonce together with a ResultListener proxy, whose callback
 * completes a future with the response. Java callbacks move their work to the main thread before
 * touching reactive values or futures, and the caller's timeout bounds both the wait for the
 * service and the wait for a response.
 */
using System;
using System.Security.Cryptography;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;

namespace com.beltelor.ObroVia.Android {
  public static class LVLService {
    /// <summary>
    /// Android flag read from Context when the class loads; it makes binding create the service if
    /// it is not running.
    /// </summary>
    static readonly int BIND_AUTO_CREATE;
    static readonly IRxVal<Option<AndroidJavaObject>> lvlService;
    static readonly string packageName, versionCode;

    static LVLService() {
      BIND_AUTO_CREATE = Droid.javaClass("android.content.Context").GetStatic<int>("BIND_AUTO_CREATE");

      // Failures while binding are logged instead of propagating out of the static constructor.
      try {
        var unityActivity = AndroidActivity.activity;
        packageName = AndroidActivity.packageName;
        versionCode = AndroidActivity.versionCode.ToString();

        Log.rdebug("Binding to LVL service.");
        var connection = new ServiceConnection();
        Droid.c<bool>(
          unityActivity, "bindService",
          Droid.intent("com.android.vending.licensing.ILicensingService"), connection, BIND_AUTO_CREATE
        );
        // Only the connection's reactive value is kept; it changes when Android calls back on the
        // proxy.
        lvlService = connection.service;
      } catch (Exception e) {
        Log.error("Error while initializing LVL: " + e);
      }
    }

    /// <summary>
    /// Carries the listener's raw result along with the nonce and app identity that were sent, for
    /// the caller to check.
    /// </summary>
    public struct Response {
      public readonly int responseCode;
      public readonly long nonce;
      public readonly string packageName, versionCode, signedData, signature;

      public Response(
        int responseCode, long nonce, string packageName, string versionCode, string signedData, string signature
      ) {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.signedData = signedData;
        this.signature = signature;
      }

      public override string ToString() {
        return $"responseCode: {responseCode}, nonce: {nonce}, packageName: {packageName}, " +
               $"versionCode: {versionCode}, signedData: {signedData}, signature: {signature}";
      }
    }

    public static Future<Response> check(float timeoutS) {
      // Initialised here because the listener and connection callbacks post their work through
      // OnMainThread.run.
      OnMainThread.init();
      return lvlService.value.fold(
        () => noServiceYet(timeoutS),
        service => check(service, timeoutS)
      );
    }

    static Future<Response> check(AndroidJavaObject service, float timeoutS) {
      Log.rdebug("Checking with LVL service");
      // Four random bytes become a signed 32-bit nonce widened to long, so it has the range of
      // int, negative values included.
      var nonceBytes = new byte[4];
      RandomNumberGenerator.Create().GetBytes(nonceBytes);
      long nonce = BitConverter.ToInt32(nonceBytes, 0);
      var rListener = new ResultListener(nonce, timeoutS);
      var listener = Droid.javaObject("com.google.android.vending.licensing.ResultListener", rListener);

      var future = new FutureImpl<Response>("[LVLService.check]");
      // Either the listener's timeout error or its response flows straight into the returned
      // future.
      rListener.response.onComplete(future.complete);

      try {
        // If the call fails, the error completes the future instead of being thrown to the caller.
        service.Call("checkLicense", nonce, packageName, listener);
      } catch (Exception e) {
        future.completeError(e);
      }
      return future;
    }

    /// <summary>
    /// Waits for the connection's value to become Some, then runs the normal check with whatever
    /// time remains.
    /// </summary>
    static Future<Response> noServiceYet(float timeoutS) {
      if (Log.isDebug) Log.rdebug($"Waiting for LVL service for {timeoutS}");
      var startTime = DateTime.Now;
      var future = new FutureImpl<Response>("[LVLService.noServiceYet]");
      ISubscription subscription = null;
      subscription = lvlService.subscribe(opt =>
        opt.each(service => {
          if (Log.isDebug) Log.rdebug($"LVL service appeared @ {DateTime.Now}");
          // Example: with a 10 second timeout and the service appearing after 3 seconds, the check
          // gets 7 seconds.
          var elapsed = (float) (DateTime.Now - startTime).TotalSeconds;
          check(service, timeoutS - elapsed)
          .onComplete(t => {
            // Stops listening once a check has finished; tryComplete keeps the first result that
            // reaches the future.
            subscription.unsubscribe();
            future.tryComplete(t);
          });
        })
      );
      // Overall deadline: after timeoutS, listening stops and the future fails with
      // TimeoutException unless it was already completed.
      ASync.WithDelay(timeoutS, () => {
        subscription.unsubscribe();
        future.tryCompleteError(new TimeoutException(
          "Couldn't get a hold of LVL service within " + timeoutS + " seconds"
        ));
      });
      return future;
    }

    /// <summary>
    /// Proxy that implements the Java ServiceConnection interface; Android invokes its methods by
    /// name.
    /// </summary>
    public class ServiceConnection : AndroidJavaProxy {
      public IRxVal<Option<AndroidJavaObject>> service => _service;
      readonly IRxRef<Option<AndroidJavaObject>> _service = RxRef.a(F.none<AndroidJavaObject>());

      public ServiceConnection() : base("android.content.ServiceConnection") {}

      public void onServiceConnected(AndroidJavaObject name, AndroidJavaObject service) {
        // The lock stops connect and disconnect handling from interleaving when Java calls them on
        // other threads.
        lock (_service) {
          if (Log.isDebug) Log.rdebug($"ServiceConnection connected: {name}");
          // Converts the raw binder into the licensing interface through the Stub's asInterface.
          var asInterface = Droid.csjo(
            Droid.javaClass("com.google.android.vending.licensing.ILicensingService$Stub"),
            "asInterface", service
          );
          // The reactive value is written only on the main thread.
          OnMainThread.run(() => _service.value = asInterface.some());
        }
      }

      public void onServiceDisconnected(AndroidJavaObject name) {
        lock (_service) {
          if (Log.isDebug) Log.rdebug($"ServiceConnection disconnected: {name}");
          OnMainThread.run(() => _service.value = F.none<AndroidJavaObject>());
        }
      }

      /// <summary>
      /// Gives Java-side hashCode calls on the proxy a C# method of that name to dispatch to.
      /// </summary>
      public new int hashCode() => GetHashCode();
    }

    /// <summary>
    /// Proxy for the Java result listener; its future is completed by the first of the license
    /// callback or its own timeout.
    /// </summary>
    public class ResultListener : AndroidJavaProxy {
      readonly FutureImpl<Response> _response;
      public Future<Response> response => _response;
      readonly long nonce;

      public ResultListener(long nonce, float timeoutS) : base("com.google.android.vending.licensing.ILicenseResultListener") {
        this.nonce = nonce;
        this._response = new FutureImpl<Response>("[LVLService.ResultListener]");

        // The timer starts at construction, so the timeout also covers the checkLicense call
        // itself.
        ASync.WithDelay(timeoutS,
          () => _response.tryCompleteError(new IllegalStateException("Timed out after " + timeoutS + " seconds.")));
      }

      public void verifyLicense(int responseCode, string signedData, string signature) {
        // Builds the Response from this listener's nonce and the package name and version code
        // read when the class loaded.
        OnMainThread.run(() =>
          _response.tryCompleteSuccess(
            new Response(responseCode, nonce, packageName, versionCode, signedData, signature)
          )
        );
      }
    }
  }
}
