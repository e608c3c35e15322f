// Stands in for the Android licensing service (LVL): "com.android.vending.licensing.ILicensingService" bound from
// the activity, ILicensingService$Stub.asInterface, and com.google.android.vending.licensing.ResultListener (the
// Java wrapper around the ILicenseResultListener proxy). Every checkLicense is answered NOT_LICENSED (0x0231), with
// no signed data, a frame later: this stand-in always refuses.
using UnityEngine;

namespace Stubs.Android {
  [JavaClass("com.android.vending.licensing.ILicensingService")]
  public class LicensingServiceJava {
    public const string ACTION = "com.android.vending.licensing.ILicensingService";
    const int NOT_LICENSED = 0x0231;

    internal static bool bind(AndroidJavaProxy connection) {
      AdStandIn.later(() => connection.Invoke("onServiceConnected", new object[] { null, new AndroidJavaObject(ACTION) }));
      return true;
    }

    public void checkLicense(long nonce, string packageName, object listener) =>
      AdStandIn.later(() => AdStandIn.callJava(listener, "verifyLicense", NOT_LICENSED, "", ""));
  }

  [JavaClass("com.google.android.vending.licensing.ILicensingService$Stub")]
  public static class LicensingServiceStubJava {
    public static object asInterface(object binder) => binder;
  }

  [JavaClass("com.google.android.vending.licensing.ResultListener")]
  public class ResultListenerJava {
    readonly AndroidJavaProxy listener;
    public ResultListenerJava(AndroidJavaProxy listener) { this.listener = listener; }

    public void verifyLicense(int responseCode, string signedData, string signature) =>
      listener.Invoke("verifyLicense", new object[] { responseCode, signedData, signature });
  }
}
