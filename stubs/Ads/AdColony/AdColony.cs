// Stands in for the AdColony Unity SDK (video zones on Android); no ad server. A zone's availability is reported
// through OnAdAvailabilityChange; after a video the zone loads its next ad by itself, as the SDK does.
using System;
using System.Collections.Generic;
using Stubs;

public static class AdColony {
  const string NAME = "AdColony";
  public static event Action<bool, string> OnAdAvailabilityChange;
  public static event Action<bool, string, int> OnV4VCResult;
  public static event Action OnVideoStarted;
  public static event Action<bool> OnVideoFinished;

  static string[] zones = new string[0];
  static readonly HashSet<string> available = new HashSet<string>();

  public static void Configure(string appVersion, string appId, params string[] zoneIds) {
    AdStandIn.record(NAME, $"configure {appId} {appVersion}");
    zones = zoneIds;
    foreach (var zone in zoneIds) load(zone);
  }

  static void load(string zone) =>
    AdStandIn.load(NAME, "video zone " + zone, () => setAvailable(zone, true), () => setAvailable(zone, false));

  static void setAvailable(string zone, bool yes) {
    if (yes) available.Add(zone); else available.Remove(zone);
    OnAdAvailabilityChange?.Invoke(yes, zone);
  }

  public static bool IsVideoAvailable() => zones.Length > 0 && available.Contains(zones[0]);

  public static void ShowVideoAd() {
    if (!IsVideoAvailable()) return;
    var zone = zones[0];
    available.Remove(zone);
    AdStandIn.later(() => OnAdAvailabilityChange?.Invoke(false, zone));
    AdStandIn.show(NAME, "video", () => OnVideoStarted?.Invoke(), () => {
      OnVideoFinished?.Invoke(true);
      load(zone);
    });
  }
}
