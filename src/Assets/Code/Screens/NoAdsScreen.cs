/*
 * Ad-removal purchase screen; init hides the buy-all button and clears both price labels, which
 * leaves buyAds visible with an empty price.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class NoAdsScreen : Screen
    {
        public UIClickForwarder buyAds;
        public UIClickForwarder buyAll;

        public Text adsPrice;
        public Text allPrice;
        public Text unlockAllText;

        protected override void init()
        {
            buyAll.gameObject.SetActive(false);
            allPrice.text = "";
            adsPrice.text = "";
        }
    }
}
