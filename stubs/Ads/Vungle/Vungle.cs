// Stands in for the Vungle Unity SDK (one video ad at a time, plain or incentivized); no ad server. Availability is
// reported through adPlayableEvent; after each ad the next one loads by itself.
using System;
using Stubs;

public class AdFinishedEventArgs {
  public bool IsCompletedView;
}

public static class Vungle {
  const string NAME = "Vungle";
  public static event Action<bool> adPlayableEvent;
  public static event Action onAdStartedEvent;
  public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
  static bool available;

  public static void init(string appId) {
    AdStandIn.record(NAME, "init " + appId);
    load();
  }

  static void load() => AdStandIn.load(NAME, "video", () => setAvailable(true), () => setAvailable(false));

  static void setAvailable(bool yes) {
    available = yes;
    adPlayableEvent?.Invoke(yes);
  }

  public static bool isAdvertAvailable() => available;

  public static void playAd(bool incentivized = false) {
    if (!available) return;
    available = false;
    AdStandIn.later(() => adPlayableEvent?.Invoke(false));
    AdStandIn.show(NAME, incentivized ? "rewarded video" : "video", () => onAdStartedEvent?.Invoke(), () => {
      onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = true });
      load();
    });
  }
}
