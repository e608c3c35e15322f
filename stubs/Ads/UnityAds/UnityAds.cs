// Stands in for the Unity Ads SDK (UnityEngine.Advertisements: video placements); no ad server. A placement starts
// loading when first asked about and loads its next ad after each one shown; one whose id names it rewarded (as
// the dashboard's default "rewardedVideo") shows rewarded videos.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine.Advertisements {
  public enum ShowResult { Failed, Skipped, Finished }

  public class ShowOptions {
    public Action<ShowResult> resultCallback;
  }

  public static class Advertisement {
    const string NAME = "UnityAds";
    static readonly Dictionary<string, bool> placements = new Dictionary<string, bool>(); // loaded?
    public static bool isInitialized { get; private set; }

    public static void Initialize(string gameId, bool testMode = false) {
      AdStandIn.record(NAME, $"initialize {gameId} test={testMode}");
      AdStandIn.later(() => isInitialized = true);
    }

    public static bool IsReady(string placementId) {
      if (!isInitialized) return false;
      if (!placements.TryGetValue(placementId, out var loaded)) load(placementId);
      return loaded;
    }

    static void load(string placementId) {
      placements[placementId] = false;
      AdStandIn.load(NAME, "placement " + placementId, () => placements[placementId] = true, () => placements.Remove(placementId));
    }

    public static void Show(string placementId, ShowOptions options = null) {
      if (!IsReady(placementId)) {
        AdStandIn.later(() => options?.resultCallback?.Invoke(ShowResult.Failed));
        return;
      }
      placements[placementId] = false;
      AdStandIn.show(NAME, placementId.ToLowerInvariant().Contains("rewarded") ? "rewarded video" : "video", null, () => {
        options?.resultCallback?.Invoke(ShowResult.Finished);
        load(placementId);
      });
    }
  }
}
