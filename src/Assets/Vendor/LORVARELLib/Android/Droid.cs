/*
 * Short forms for the engine's Java bridge: creating Java objects and classes and calling their
 * methods.
 */
using System;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class Droid {
    public static AndroidJavaObject jo(string className, params object[] args) => new AndroidJavaObject(className, args);
    public static AndroidJavaObject javaObject(string className, params object[] args) => jo(className, args);
    public static AndroidJavaClass jc(string className) => new AndroidJavaClass(className);
    public static AndroidJavaClass javaClass(string className) => jc(className);
    public static AndroidJavaObject intent(string action) => jo("android.content.Intent", action);

    /// Calls a method that returns a Java object.
    public static AndroidJavaObject cjo(this AndroidJavaObject obj, string method, params object[] args) =>
      obj.Call<AndroidJavaObject>(method, args);
    /// Calls a static method that returns a Java object.
    public static AndroidJavaObject csjo(this AndroidJavaClass klass, string method, params object[] args) =>
      klass.CallStatic<AndroidJavaObject>(method, args);
    public static A c<A>(this AndroidJavaObject obj, string method, params object[] args) => obj.Call<A>(method, args);
  }

  /// The app's activity and its package.
  public static class AndroidActivity {
    public static AndroidJavaObject current =>
      Droid.jc("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    public static AndroidJavaObject activity => current;
    public static AndroidJavaObject context => current.cjo("getApplicationContext");

    public static string packageName => current.c<string>("getPackageName");
    static AndroidJavaObject packageInfo =>
      current.cjo("getPackageManager").cjo("getPackageInfo", packageName, 0);
    public static string versionName => packageInfo.Get<string>("versionName");
    public static int versionCode => packageInfo.Get<int>("versionCode");

    /// Screen layout size large (3) or above.
    public static bool isTablet =>
      (current.cjo("getResources").cjo("getConfiguration").Get<int>("screenLayout") & 0x0f) >= 3;

    /// Runs act on the Android UI thread.
    public static void runOnUI(Act act) => current.Call("runOnUiThread", new Runnable(act));

    class Runnable : AndroidJavaProxy {
      readonly Act act;
      public Runnable(Act act) : base("java.lang.Runnable") { this.act = act; }
      public void run() => act();
    }
  }
}
