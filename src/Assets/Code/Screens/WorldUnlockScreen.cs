/*
 * Screen offering ways to unlock a world; its buttons start hidden and its price texts start
 * empty. The watch-ads button appears when the supplied value says an incentivized ad is
 * available, and an ad that was watched is reported through watchedIncentivized. In the editor and
 * the Windows player the watch button is shown and a click reports success at once, without an ad.
 */
using com.beltelor.ObroVia;
using static com.beltelor.ObroVia.TLPIAB;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class WorldUnlockScreen : Screen
    {
        public Subject<Unit> watchedIncentivized = new Subject<Unit>();

        public UIClickForwarder watchAds;
        public UIClickForwarder buyPack;
        public UIClickForwarder buyAll;

        public Text packPrice;
        public Text allPrice;

        private bool hasAd;

        protected override void init()
        {
            watchAds.gameObject.SetActive(false);
            buyPack.gameObject.SetActive(false);
            buyAll.gameObject.SetActive(false);
            allPrice.text = "";
            packPrice.text = "";

            watchAds.onClick.subscribe(
                _ =>
                {
                    if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        watchedIncentivized.push(F.unit);
                        return;
                    }
                    
                    // Shows an ad only when the last availability value was true, and reports it
                    // only when the ad result says it was watched.
                    if (hasAd)
                    {
                        ObroVia.instance.ads.onSuccess(
                            ads =>
                            ads.showIncentivized()
                               .each(f => f.onSuccess(watched => {if (watched) watchedIncentivized.push(F.unit);}))
                           );
                    }
                }
            );
        }

        public void init(IRxVal<bool> currentIncentivized)
        {
            currentIncentivized.subscribe(
                hasInc =>
                {
                    watchAds.gameObject.SetActive(hasInc || (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer));
                    hasAd = hasInc;
                }
            );
        }

        internal void OnEnable()
        {
            // Fills the pack price only when the selected world has purchase info and its details
            // have arrived.
            selectedWorld.value.purchaseInfo.each(p => p.details.value.each(d => packPrice.text = d.Price));
        }

        /// <summary>
        /// True when any of the three unlock buttons is visible.
        /// </summary>
        public bool hasActiveButtons()
        {
            return watchAds.gameObject.activeSelf || buyPack.gameObject.activeSelf || buyAll.gameObject.activeSelf;
        }
    }
}
