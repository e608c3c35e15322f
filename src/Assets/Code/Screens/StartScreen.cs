/*
 * Start screen whose more-games and rate buttons stay hidden until configuration arrives and
 * enables them through flags. A rate click records a button event and forces the RateUs prompt
 * past its delay and completed checks.
 */
using Assets.Code.Models;
using com.beltelor.ObroVia;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class StartScreen : Screen {
    public UIClickForwarder start;
    public Image startImage;

    [SerializeField] private UIClickForwarder moreGames = null;
    [SerializeField] private UIClickForwarder rate = null;
    
    private RateUs rateUs;

    protected override void init() {
      moreGames.gameObject.SetActive(false);
      rate.gameObject.SetActive(false);

      ObroVia.instance.configuration.onSuccess(cfg => {
        if (cfg.underlying.getBool("game.start-screen.more-games-enabled")) {
          moreGames.gameObject.SetActive(true);
          moreGames.onClick.subscribe(_ => openUrl(cfg.links.moreGames));
        }
        if (cfg.underlying.getBool("game.start-screen.rate-us-enabled")) {
          rate.gameObject.SetActive(true);
          rate.onClick.subscribe(_ => {
            Main.buttonEvent("rate star");
            rateUs.show(true);
          });
        }
      });
    }

    /// <summary>
    /// Opens the link and sends a "Link clicked" analytics event with the URL.
    /// </summary>
    private static void openUrl(string url) {
      Application.OpenURL(url);
      ObroVia.instance.analytics.Event("Link clicked", url);
    }

    /// <summary>
    /// Must be called before the rate button is clicked, since its handler uses this field.
    /// </summary>
    public void init(RateUs rateUs) {
      this.rateUs = rateUs;
    }
  }
}
