/*
 * Generates Gradle build scripts for an Android export as plain text. Fixed Groovy snippets
 * (buildscript and lint disabling) are placed in front of a library or application template. The
 * %%name%% placeholders in that template are then filled by format from the vars of
 * LibTemplateData or MainTemplateData. Callers build the data with the apply factories, render it
 * with libTemplate or mainTemplate, and list every module with settingsGradleTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;

namespace Assets.Code.BuildTools.Gradle
{
  static class GradleTemplates
  {
    #region Templates
    /// <summary>
    /// Prepended to both module templates, so each module resolves the Android Gradle plugin on its
    /// own.
    /// </summary>
    public const string buildscript = @"
buildscript {
    repositories {
        jcenter()
    }

    dependencies {
        classpath 'com.android.tools.build:gradle:1.3.1'
    }
}
";
    #endregion
    #region Misc
    /// <summary>
    /// Also prepended to both templates; it turns off every task whose name starts with lint.
    /// </summary>
    public const string noLint = @"
// Having a lint with unity projects is pointless...
tasks.whenTaskAdded { task ->
    if (task.name.startsWith('lint')) {
        task.enabled = false
    }
}
";
    public const string projectGradleProperties = @"
android.useDeprecatedNdk=true
";

    /// <summary>
    /// Turns each library name into a project dependency line, joined by newlines; for ["a", "b"]
    /// this gives compile project(':a') and compile project(':b') on two lines.
    /// </summary>
    public static string depsString(IEnumerable<string> deps) =>
      deps.Select(l => $"compile project(':{l}')").mkString("\n", null, null);
    #endregion

    /// <summary>
    /// Puts the main project first, then the libraries, so "app" with ["ads", "iap"] gives include
    /// ':app', ':ads', ':iap'; with no libraries only the main project is included.
    /// </summary>
    public static string settingsGradleTemplate(string mainProjectName, IEnumerable<string> projectLibraries) {
      var inclusionList = string.Join(", ",
        mainProjectName.Yield().Concat(projectLibraries).Select(s => $"':{s}'").ToArray()
      );
      return $"include {inclusionList}";
    }

    /// <summary>
    /// Values for libTemplate. The dependencies value is inserted verbatim, so it must already be
    /// Groovy dependency lines, and unityClassesJarPath is written in its unixString form inside
    /// single quotes.
    /// </summary>
    internal struct LibTemplateData {
      public readonly Dictionary<string, string> vars;

      LibTemplateData(Dictionary<string, string> vars) {
        this.vars = vars;
      }

      public static LibTemplateData apply(
        string extraDependencies,
        PathStr unityClassesJarPath
      ) {
        return new LibTemplateData(new Dictionary<string, string> {
          { "dependencies", extraDependencies },
          { "unityClassesJarPath", unityClassesJarPath.unixString },
        });
      }
    }

    /// <summary>
    /// Values for mainTemplate; minSdkVersion is kept as an int for the check in mainTemplate and
    /// as text in vars.
    /// </summary>
    internal struct MainTemplateData {
      public readonly int minSdkVersion;
      public readonly Dictionary<string, string> vars;

      MainTemplateData(int minSdkVersion, Dictionary<string, string> vars) {
        this.minSdkVersion = minSdkVersion;
        this.vars = vars;
      }

      /// <summary>
      /// projectLibraries become compile project lines via depsString, and bundleIdentifier lands
      /// inside double quotes as the applicationId.
      /// </summary>
      public static MainTemplateData apply(
        IEnumerable<string> projectLibraries,
        int minSdkVersion,
        int versionCode,
        string bundleIdentifier
      ) {
        return new MainTemplateData(
          minSdkVersion,
          new Dictionary<string, string> {
            { "dependencies", depsString(projectLibraries) },
            { "minSdkVersion", minSdkVersion.ToString() },
            { "versionCode", versionCode.ToString() },
            { "bundleId", bundleIdentifier },
          }
        );
      }
    }

    /// <summary>
    /// Renders a library module that always compiles against the Unity classes jar and the libs
    /// jars; its minimum SDK is fixed in the text, not taken from the data.
    /// </summary>
    public static string libTemplate(LibTemplateData d) => format(buildscript + noLint + @"

apply plugin: 'com.android.library'

dependencies {
    compile files('%%unityClassesJarPath%%')
    compile fileTree(dir: 'libs', include: ['*.jar'])

%%dependencies%%
}

android {
    compileSdkVersion 21
    buildToolsVersion '23.0.2'

    defaultConfig {
      minSdkVersion 14
      multiDexEnabled true
    }

    sourceSets {
      main {
        manifest.srcFile 'AndroidManifest.xml'
        java.srcDirs = ['src']
        resources.srcDirs = ['src']
        aidl.srcDirs = ['src']
        renderscript.srcDirs = ['src']
        res.srcDirs = ['res']
        assets.srcDirs = ['assets']

        jni.srcDirs = []
        jniLibs.srcDir 'libs'
      }
    }

    lintOptions {
        abortOnError false
    }
}
", d.vars);

    public static string mainTemplate(MainTemplateData d) {
      // Values below 14 are rejected before rendering: 13 throws, 14 passes.
      if (d.minSdkVersion < 14) throw new Exception(
        $"Gradle projects need Android SDK version of at least 14, but {d.minSdkVersion} was given!"
      );
      // Each variant's versionCode becomes abi * 1000 + the defaultConfig versionCode, with abi
      // read from the first flavor dimension. With versionCode 42, fat gives 42, arm 3042 and x86
      // 6042, so the architecture-specific APKs outrank the fat one. minSdkVersion only reaches
      // the prod flavor. A release build stops Gradle when the signing properties are missing.
      return format(buildscript + noLint + @"

apply plugin: 'com.android.application'

dependencies {
  compile fileTree(dir: 'libs', include: ['*.jar'])
  compile 'com.android.support:multidex:1.0.1'

%%dependencies%%
}

android {
  compileSdkVersion 21 // Because we need isGame and other things
  buildToolsVersion '23.0.2'
  flavorDimensions 'abi', 'ver'

  defaultConfig {
    versionCode %%versionCode%%
    multiDexEnabled true
  }
  
  // https://code.google.com/p/analytics-issues/issues/detail?id=784
  defaultConfig.applicationId = ""%%bundleId%%""

  productFlavors {
    // Ensures architecture specific APKs have a higher version code
    // (otherwise an x86 build would end up using the arm build, which x86 devices can run)
    fat {
      dimension 'abi'
      ndk {
        abiFilters 'x86', 'armeabi-v7a'
        versionCode = 0;
      }
    }
    arm {
      dimension 'abi'
      ndk {
        abiFilter 'armeabi-v7a'
        versionCode = 3;
      }
    }
    x86 {
      dimension 'abi'
      ndk {
        abiFilter 'x86'
        versionCode = 6;
      }
    }

    // Define separate dev and prod product flavors.
    dev {
      dimension 'ver'
      // dev utilizes minSDKVersion = 21 to allow the Android gradle plugin
      // to pre-dex each module and produce an APK that can be tested on
      // Android Lollipop without time consuming dex merging processes.
      minSdkVersion 21
    }
    prod {
      dimension 'ver'
      // The actual minSdkVersion for the application.
      minSdkVersion %%minSdkVersion%%
    }
  }

  signingConfigs {
    release {
      try {
        storeFile file(RELEASE_STORE_FILE)
        storePassword RELEASE_STORE_PASSWORD
        keyAlias RELEASE_KEY_ALIAS
        keyPassword RELEASE_KEY_PASSWORD
      }
      catch (MissingPropertyException e) {
        println('Signing information missing!')
        println('Make sure the following properties are set in your ~/.gradle/gradle.properties')
        println('')
        println('RELEASE_STORE_FILE=c:/work/beltelor.keystore')
        println('RELEASE_STORE_PASSWORD=some_password')
        println('RELEASE_KEY_ALIAS=production')
        println('RELEASE_KEY_PASSWORD=some_password')
        println('')
        println('Quitting.')
        System.exit(1)
      }
    }
  }

  buildTypes {
    release {
      signingConfig signingConfigs.release
    }
  }

  sourceSets {
    main {
      manifest.srcFile 'AndroidManifest.xml'
      java.srcDirs = ['src']
      resources.srcDirs = ['src']
      aidl.srcDirs = ['src']
      renderscript.srcDirs = ['src']
      res.srcDirs = ['res']
      assets.srcDirs = ['assets']
  
      jni.srcDirs = []
      jniLibs.srcDir 'libs'
    }
  }

  lintOptions {
    abortOnError false
  }

  dexOptions {
    javaMaxHeapSize '4g'
  }
}

android.applicationVariants.all { variant ->
  // Ugly hard coded flavorDimensions position
  // If you have more than one flavorDimension, make sure to target the position for 'abi'
  def abiVersion = variant.productFlavors.get(0).versionCode

  variant.mergedFlavor.versionCode = abiVersion * 1000 + android.defaultConfig.versionCode
}
", d.vars);
    }

    /// <summary>
    /// Replaces each %%key%% with its value, one key at a time in dictionary order; placeholders
    /// with no matching key stay in the output unchanged.
    /// </summary>
    public static string format(string input, IDictionary<string, string> p) =>
      p.Aggregate(input, (current, prop) => current.Replace(
        $"%%{prop.Key}%%", prop.Value
      ));
  }
}
