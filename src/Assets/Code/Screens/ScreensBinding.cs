/*
 * Holds the scene references to each screen, the back button and the background. init collects the
 * eleven fixed screens plus any extra ones into allScreens and turns them all off, so the
 * controller only needs to activate the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class ScreensBinding : MonoBehaviour {
    public StartScreen start;
    public CarSelectScreen carSelect;
    public LevelSelectScreenForwarder levelSelect;
    public WorldSelectScreen worldSelect;
    public WorldUnlockScreen worldUnlock;
    public NoAdsScreen noAds;
    public PlayScreen play;
    public LevelFinishedScreenForwardwer levelFinished;
    public LoadingScreen loading;
    public ParentalGateScreen parentalGate;
    public SettingsScreen settings;

    public UIClickForwarder backButton;
    public Image backButtonImage;

    public GameObject background;

    [NonSerialized]
    public Screen[] allScreens;

    public void init(List<Screen> additionalScreens) {
      var allScreensList = new List<Screen> {
        start, carSelect, levelSelect, worldSelect, worldUnlock, 
        noAds, play, levelFinished, loading, parentalGate, 
        settings 
      };
      // Extra screens go after the fixed ones; duplicates are not removed.
      allScreensList.AddRange(additionalScreens);

      allScreens = allScreensList.ToArray();

      foreach (var screen in allScreens) {
        screen.gameObject.SetActive(false);
      }
    }
  }
}
