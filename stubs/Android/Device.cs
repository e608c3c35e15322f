// Stands in for the Android device pieces the Java calls reach: com.unity3d.player.UnityPlayer.currentActivity (the
// game's activity: package and version, screen size class, UI thread, window and views, service binding),
// android.content.Context and android.content.Intent. Only the licensing service can be bound. The package name is
// Application.identifier, the version the build's (GAME_BUNDLE_VERSION), the integer version code
// GAME_BUNDLE_VERSION_CODE (0 when unset).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stubs.Android {
  [JavaClass("com.unity3d.player.UnityPlayer")]
  public static class UnityPlayerJava {
    public static readonly ActivityJava currentActivity = new ActivityJava();
  }

  public class ActivityJava {
    readonly WindowJava window = new WindowJava();

    public string getPackageName() => Application.identifier;
    public ActivityJava getApplicationContext() => this;
    public WindowJava getWindow() => window;
    public ActivityJava getPackageManager() => this;
    public ResourcesJava getResources() => new ResourcesJava();

    // PackageManager.getPackageInfo: only this app's package is installed.
    public PackageInfoJava getPackageInfo(string packageName, int flags) =>
      packageName == getPackageName() ? new PackageInfoJava() : null;

    // This host has a single thread: the runnable runs at once.
    public void runOnUiThread(object runnable) {
      if (runnable is Delegate d) d.DynamicInvoke();
      else if (runnable is AndroidJavaProxy p) p.Invoke("run", new object[0]);
      else AdStandIn.callJava(runnable, "run");
    }

    public bool bindService(object intent, AndroidJavaProxy connection, int flags) {
      var action = intent is AndroidJavaObject jo ? jo.Call<string>("getAction") : (intent as IntentJava)?.action;
      return action == LicensingServiceJava.ACTION && LicensingServiceJava.bind(connection);
    }
  }

  public class PackageInfoJava {
    public readonly string versionName = GeneratedBuildInfo.bundleVersion;
    public readonly int versionCode;
    public PackageInfoJava() { int.TryParse(Environment.GetEnvironmentVariable("GAME_BUNDLE_VERSION_CODE"), out versionCode); }
  }

  public class ResourcesJava {
    public ConfigurationJava getConfiguration() => new ConfigurationJava();
  }

  // The screen's size class (SCREENLAYOUT_SIZE_SMALL 1 .. XLARGE 4) from its size in dp.
  public class ConfigurationJava {
    public readonly int screenLayout;

    public ConfigurationJava() {
      float longDp = Math.Max(Screen.width, Screen.height) * 160f / Screen.dpi, shortDp = Math.Min(Screen.width, Screen.height) * 160f / Screen.dpi;
      screenLayout = longDp >= 960 && shortDp >= 720 ? 4 : longDp >= 640 && shortDp >= 480 ? 3 : longDp >= 470 && shortDp >= 320 ? 2 : 1;
    }
  }

  public class WindowJava {
    readonly AndroidView decorView = new AndroidView();
    public AndroidView getDecorView() => decorView;
  }

  public class AndroidView {
    public const int VISIBLE = 0, GONE = 8;
    public int visibility = VISIBLE;
    public readonly List<object> children = new List<object>();
    public virtual void setVisibility(int v) => visibility = v;
    public void addView(object view, object layoutParams) => children.Add(view);
  }

  [JavaClass("android.content.Context")]
  public static class ContextJava {
    public static readonly int BIND_AUTO_CREATE = 1;
  }

  [JavaClass("android.content.Intent")]
  public class IntentJava {
    public readonly string action;
    public IntentJava(string action) { this.action = action; }
    public string getAction() => action;
  }
}
