/*
 * Hides the image at Awake and then shows it only while gameHandled reports ready. A click reports
 * a button event and calls show, but only while the image is visible; clicks on a hidden button do
 * nothing.
 */
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class OfferwallButton : MonoBehaviour {
    public Image image;
    public UIClickForwarder button;

    void Awake() { image.enabled = false; }

    public void init(GameHandledOfferwallFns gameHandled) {
      gameHandled.isReady.subscribe(ready => image.enabled = ready);
      button.onClick.subscribe(_ => {
        if (!image.enabled) return;
        Main.buttonEvent("Offerwall-click-fixed");
        gameHandled.show();
      });
    }
  }
}
