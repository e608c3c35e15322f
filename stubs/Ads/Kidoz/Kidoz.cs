// Stands in for the Kidoz Unity SDK (KidozSDK.Kidoz: feed view and panel on Android, with its static events); no
// ad server. Calls answer a status, 0 for success; with Kidoz in ADS_NO_FILL the views cannot be created.
using System;
using Stubs;
using UnityEngine;

namespace KidozSDK {
  public class Kidoz : MonoBehaviour {
    const string NAME = "Kidoz";
    public enum PANEL_TYPE { BOTTOM, TOP, LEFT, RIGHT, VIDEO, CROSS_PROMO, OFFERWALL, HANDLE_ONLY }
    public enum HANDLE_POSITION { START, CENTER, END, BOTTOM_RIGHT, TOP_RIGHT, TOP_LEFT }
    const int OK = 0, NOT_INITIALIZED = 1, NO_CONTENT = 2, NO_VIEW = 3;

    public static event Action<string> viewOpened, viewClosed, feedReady, panelExpand, panelCollapse, panelReady,
      bannerReady, bannerShow, bannerHide, bannerContentLoaded, bannerContentLoadFailed;

    public string PublisherID, SecurityToken;
    static bool initialized, hasFeed, hasPanel;

    public void init() {
      AdStandIn.record(NAME, $"init {PublisherID}");
      initialized = true;
    }

    public static int createFeedView() => create("feed view", ref hasFeed, () => feedReady?.Invoke(""));

    public static int showFeedView() {
      if (!hasFeed) return NO_VIEW;
      AdStandIn.show(NAME, "feed view", () => viewOpened?.Invoke(""), () => viewClosed?.Invoke(""));
      return OK;
    }

    public static int addPanelToView(PANEL_TYPE type, HANDLE_POSITION position) =>
      create($"panel {type} {position}", ref hasPanel, () => panelReady?.Invoke(""));

    public static int changePanelVisibility(bool visible) {
      if (!hasPanel) return NO_VIEW;
      if (visible) AdStandIn.showView(NAME, "panel"); else AdStandIn.hideView(NAME, "panel");
      return OK;
    }

    public static void expandPanelView() {
      AdStandIn.record(NAME, "expand panel");
      AdStandIn.later(() => panelExpand?.Invoke(""));
    }

    public static void collapsePanelView() {
      AdStandIn.record(NAME, "collapse panel");
      AdStandIn.later(() => panelCollapse?.Invoke(""));
    }

    static int create(string what, ref bool created, Action ready) {
      AdStandIn.record(NAME, "create " + what);
      if (!initialized) return NOT_INITIALIZED;
      if (AdStandIn.noFill(NAME)) return NO_CONTENT;
      created = true;
      AdStandIn.later(ready);
      return OK;
    }
  }
}
