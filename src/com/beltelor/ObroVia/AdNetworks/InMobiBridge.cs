/*
 * A static gateway to the Java bridge class: each method calls one static Java method, and enum
 * values are sent as their int positions.
 */
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  public static class InMobiBridge {
    public static readonly AndroidJavaClass klass = new AndroidJavaClass("com.beltelor.inmobi.UnityBridge");
    
    public static void init(string accountId) {
      klass.CallStatic("init", accountId);
    }
    
    /// <summary>
    /// Each read of version makes a new Java call.
    /// </summary>
    public static string version =>
      klass.CallStatic<string>("getVersion");

    public enum LogLevel { NONE, ERROR, DEBUG }
    
    public static void setLogLevel(LogLevel level) {
      klass.CallStatic("setLogLevel", (int)level);
    }
    
    /// <summary>
    /// Each value is sent as its declared position, so BELOW_18 goes as 0 and ABOVE_55 as 5.
    /// </summary>
    public enum AgeGroup {
      BELOW_18,
      BETWEEN_18_AND_20,
      BETWEEN_21_AND_24,
      BETWEEN_25_AND_34,
      BETWEEN_35_AND_54,
      ABOVE_55
    }

    public static void setAgeGroup(AgeGroup ageGroup) {
      klass.CallStatic("setAgeGroup", (int)ageGroup);
    }

    /// <summary>
    /// FEMALE is sent as 0 and MALE as 1.
    /// </summary>
    public enum Gender { FEMALE, MALE }

    public static void setGender(Gender gender) {
      klass.CallStatic("setGender", (int)gender);
    }
  }
}
