/*
 * Settings screen: init ties the labels and icons for sounds, music and controls to the three
 * Settings values, and each button flips its value, so the UI refreshes through those
 * subscriptions rather than in the click handlers. The restore-purchases button and the redeem row
 * start hidden, and the controls toggle shows only for an advanced world. OnEnable clears the
 * redeem field each time the screen is shown and shows the redeem row only when Main.batch is not
 * null.
 */
using Assets.Code.Models;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.Extensions;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class SettingsScreen : Screen {
    public UIClickForwarder sounds, music, restorePurchases, redeemCode, close, controls;
    public InputField redeemField;

    [SerializeField] private GameObject redeemCodeLine = null;
    
    [SerializeField] private Text soundsText = null, musicText = null, controlsText = null;
    [SerializeField] private Sprite sprSoundsOn = null, sprSoundsOff = null, sprMusicOn = null, sprMiusicOff = null;
    [SerializeField] private Image soundsIcon = null, musicIcon = null;

    public void init(bool advancedWorld) {
      Settings.soundsEnabled.subscribe(on => {
        soundsText.text = enabledText("Sounds", on);
        soundsIcon.sprite = on ? sprSoundsOn : sprSoundsOff;
      });
      Settings.musicEnabled.subscribe(on => {
        musicText.text = enabledText("Music", on);
        musicIcon.sprite = on ? sprMusicOn : sprMiusicOff;
      });
      Settings.accelerometerControls.subscribe(on => {
        controlsText.text = "Controls: " + (on ? "TILT" : "BUTTONS");
      });

      // Only flips the stored value; the label and icon change through the subscription above.
      sounds.onClick.subscribe(_ => Settings.soundsEnabled.value = !Settings.soundsEnabled.value);

      music.onClick.subscribe(_ => Settings.musicEnabled.value = !Settings.musicEnabled.value);

      controls.onClick.subscribe(_ => Settings.accelerometerControls.value = !Settings.accelerometerControls.value);

      restorePurchases.gameObject.SetActive(false);
      // Hidden here, but OnEnable shows it again whenever Main.batch is set.
      redeemCodeLine.gameObject.SetActive(false);

      if(!advancedWorld){
        controls.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// ("Music", false) returns "Music OFF".
    /// </summary>
    private static string enabledText(string text, bool enabled) {
      return text + " " + (enabled ? "ON" : "OFF");
    }

    void OnEnable() {
      redeemField.text = "";
      redeemCodeLine.gameObject.SetActive(Main.batch != null);
    }
  }
}
