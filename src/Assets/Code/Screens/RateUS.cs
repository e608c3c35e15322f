/*
 * Shows a rate-us prompt with a mascot and a corner dialog once total play time passes a delay
 * chosen by an A/B test, and only until the flow is marked completed. init loads the saved play
 * time and completed flag and waits for configuration, then cfgLoaded builds the corner dialogs
 * and wires their clicks. show puts the mascot in its small spot and animates the dialog in.
 * Button actions from the config lead to further dialogs from createDialog, which move the mascot
 * to its big spot, open the store link or post a form, and hide slides the mascot out before hide2
 * turns everything off. Each dialog's text, buttons and actions come from a config section picked
 * by that dialog's own A/B test, and clicks are reported to those tests.
 */
using System;
using Assets.Code.Utils;
using DG.Tweening;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.Extensions;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using static com.beltelor.LORVARELLib.Data.PrefValue;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Screens {
  public class RateUs : MonoBehaviour {
    public GameObject mascot;
    public Animator mascotAnimator;
    public Transform mascotPosSmall;
    public Transform mascotPosBig;
    public RectTransform dialogPosSmall;

    /// <summary>
    /// Set from a dialog's "mascot-trigger" and replayed by moveCarToBig once the mascot reaches
    /// its big spot, so the animation from the latest dialog plays after the slide; empty until
    /// such a dialog is created.
    /// </summary>
    private string lastTrigger = "";
    /// <summary>
    /// Overwritten by any created dialog variant that sets dialog-show-seconds; animateIn uses it
    /// as the pause before swapping to the second corner dialog.
    /// </summary>
    private float dialogShowSeconds = 0.6f; // Duration to show the first dialog

    /// <summary>
    /// Set by "show-corner-2" in a variant config; cfgLoaded checks it only after creating
    /// "corner", so the corner dialog's own config decides whether "corner-2" is built.
    /// </summary>
    private bool showCorner2;

    private string rateUrl;
    
    private Dialog dialog, dialog2;
    /// <summary>
    /// isActive is true from show until hide2; inited makes init run once; started turns true when
    /// configuration arrives, and show does nothing before that.
    /// </summary>
    private bool isActive, inited, started;
    private LORVARELConfig cfg;

    /// <summary>
    /// beginTime is the saved total at launch, so getTotalPlayTime is beginTime + Time.time; with
    /// 500 saved and 120 seconds into the session it returns 620.
    /// </summary>
    private Val<float> totalTime;
    private float beginTime;
    /// <summary>
    /// Parsed from the delay A/B test's variant name and compared with total play time in show.
    /// </summary>
    private float rateUsDelay;
    private Val<bool> completed;

    private ABTestWithGA rateUsDelayAB;

    // mascot animator triggers
    const string triggerTalk = "talk";
    const string triggerJump = "jump";
    const string triggerScaleUp = "scale";
    const string triggerEyes = "eyes";
    const string triggerSad = "sad";

    /// <summary>
    /// Calls init, which runs only once, then writes the running total back every 60 seconds so the
    /// next launch's beginTime continues from it.
    /// </summary>
    public void Start() {
      init();

      ASync.EveryXSeconds(60, () => {
        totalTime.write(getTotalPlayTime());
        return true;
      });
    }

    private float getTotalPlayTime() {
      return beginTime + Time.time;
    }

    /// <summary>
    /// Public and guarded so that show and hide can call it before Start has run.
    /// </summary>
    public void init() {
      if (inited) return;
      inited = true;

      totalTime = PrefValue.flt("total-time", 0f);
      completed = PrefValue.boolean("rate-us-completed", false);
      beginTime = totalTime.read;
      // The object is active only while the eyes timer is registered against it and is turned off
      // straight after, so the prompt stays hidden until show.
      gameObject.SetActive(true);
      ASync.EveryXSeconds(8, gameObject, () => {
        mascotAnimator.SetTrigger(triggerEyes);
        return true;
      });
      gameObject.SetActive(false);

      mascot.setLayerRecursively(Layer.UI);
      mascot.SetActive(false);

      ObroVia.instance.configuration.onSuccess(cfg => {
        this.cfg = cfg;

        // Any exception from cfgLoaded is logged here instead of leaving the callback.
        F.doTry(cfgLoaded).exception.each(Log.error);
      });
    }

    private void cfgLoaded() {
      started = true;

      rateUsDelayAB = ABTestWithGA.a("rate-us-delay", cfg.underlying.getSubConfig("game.rate-us-delay-ab"));
      // Variant names must parse as floats; a variant named "300" gives a delay of 300 seconds of
      // play.
      rateUsDelay = float.Parse(rateUsDelayAB.variant.name);

      dialog = createDialog("corner", instantiateSeparatly: true, closeOnAnyButton: false);
      if (showCorner2) {
        dialog2 = createDialog("corner-2", instantiateSeparatly: true, closeOnAnyButton: false);
      }

      makeStretched(dialog);
      if (dialog2 != null) makeStretched(dialog2);

      // The dialog shown last, the second one if present, decides the input: with neither button
      // active, a tap on the mascot or the small dialog area opens "question-1".
      var hdialog = dialog2 ?? dialog;
      var hasButtons = hdialog.button1.activeSelf || hdialog.button2.activeSelf;
      if (!hasButtons) {
        mascotPosSmall.gameObject.EnsureComponent<UIEventsHack>();
        dialogPosSmall.gameObject.EnsureComponent<UIEventsHack>();

        mascotPosSmall.gameObject.uiClick()
        .join(dialogPosSmall.gameObject.uiClick())
        .subscribe(_ => {
            // After moveCarToBig hides the small area, further taps no longer open the question.
            if (dialogPosSmall.gameObject.activeSelf) {
            	rateUsDelayAB.registerAcion("Dialog box click");
              showQuestion("question-1");
            }
          });
      }

      // Corner dialogs report raw button values to the delay test, in addition to the per-dialog
      // reporting inside createDialog.
      dialog.onButton.subscribe(b => { rateUsDelayAB.registerAcion(b.ToString()); });
      dialog.gameObject.SetActive(false);
      
      if (dialog2 != null) {
        dialog2.onButton.subscribe(b => { rateUsDelayAB.registerAcion(b.ToString()); });
        dialog2.gameObject.SetActive(false);
      }

      gameObject.SetActive(false);
    }

    /// <summary>
    /// Parents the dialog under dialogPosSmall with full-stretch anchors and zero size delta, so it
    /// fills that rect and scales with it in animateIn.
    /// </summary>
    private void makeStretched(Dialog dialog) {
      var rect = dialog.GetComponent<RectTransform>();
      rect.SetParent(dialogPosSmall, false);
      rect.anchorMin = Vector2.zero;
      rect.anchorMax = Vector2.one;
      rect.anchoredPosition = Vector2.zero;
      rect.sizeDelta = Vector2.zero;
    }

    /// <summary>
    /// Hides the small dialog area. If the mascot is not already under mascotPosBig, it slides 400
    /// units left in 0.5 s, is reparented with local values kept, slides back to local x 0, and
    /// then replays lastTrigger.
    /// </summary>
    private void moveCarToBig() {
      dialogPosSmall.gameObject.SetActive(false);
      if (mascot.transform.parent != mascotPosBig) {
        DOTween.Sequence()
        .Append(mascot.transform.DOLocalMoveX(-400, 0.5f))
        .AppendCallback(() => mascot.transform.SetParent(mascotPosBig, false))
        .Append(mascot.transform.DOLocalMoveX(0, 0.5f))
        .AppendCallback(() => mascotAnimator.SetTrigger(lastTrigger));
      }
    }

    /// <summary>
    /// Config action names are matched to these case-insensitively; any other string is treated as
    /// the name of a question dialog.
    /// </summary>
    enum ButtonAction {
      CLOSE, CLOSEFOREVER, FORM, RATE, SENDFORM
    }

    private void showQuestion(string name) {
      moveCarToBig();
      createDialog(name);
    }

    private void showForm() {
      moveCarToBig();
      createDialog("form", true);
    }

    /// <summary>
    /// Opens the stored rate link, then after 1 second marks the flow completed and shows the
    /// rating result.
    /// </summary>
    private void showStore() {
      moveCarToBig();
      Application.OpenURL(rateUrl);
      ASync.WithDelay(1f, showSentRating);
    }

    /// <summary>
    /// Marks completed first, then trims the text. Only non-empty text is posted, and only when
    /// "rate-us-form-url" is configured, as "[&lt;app name&gt;] &lt;text&gt;". The result dialog is
    /// shown whether or not the request succeeds.
    /// </summary>
    private void showSentForm(string text) {
      moveCarToBig();
      dialogCompleted();
      text = text.Trim();
      if (text.Length > 0) {
        cfg.underlying.optString("rate-us-form-url").each(s => {
          var form = new WWWForm();
          form.AddField("auth_key", "YOUR_AUTH_KEY");
          form.AddField("client_id", ObroVia.analyticsClientId);
          form.AddField("data", string.Format("[{0}] {1}", LORVARELSettings.appName, text));
          new WWW(s, form);
        });
      }

      createDialog("form-result", closeOnAnyButton: true);
    }

    private void showSentRating() {
      moveCarToBig();
      dialogCompleted();
      createDialog("rating-result", closeOnAnyButton: true);
    }

    /// <summary>
    /// The saved flag makes later show calls return early unless forceShow is set.
    /// </summary>
    private void dialogCompleted() {
      completed.write(true);
    }

    /// <summary>
    /// The A/B test named after the dialog, from "game.dialog-ab.&lt;name&gt;", picks a variant
    /// whose section under "game.dialog-variants" holds the settings. Only "text" is required and
    /// other keys fall back to defaults. Any exception is logged, the prompt is hidden and null is
    /// returned.
    /// </summary>
    private Dialog createDialog(string name, bool useInput = false, bool instantiateSeparatly = false, bool closeOnAnyButton = true) {
      try {
        var ab = ABTestWithGA.a(name, cfg.underlying.getSubConfig("game.dialog-ab." + name));
        var variantCfg = cfg.underlying.getSubConfig("game.dialog-variants." + ab.variant.name);

        var text = variantCfg.getString("text");
        var button1 = variantCfg.optString("button-1").getOrElse((string) null);
        var button2 = variantCfg.optString("button-2").getOrElse((string) null);

        // Defaults to 600 by 350 when the variant gives no size.
        var w = variantCfg.optFloat("width").getOrElse(600);
        var h = variantCfg.optFloat("height").getOrElse(350);

        var button1color = buttonColor(variantCfg.optString("button-1-color")).getOrElse(Dialog.ButtonColor.GREEN);
        var button2color = buttonColor(variantCfg.optString("button-2-color")).getOrElse(Dialog.ButtonColor.ORANGE);

        var isClosable = variantCfg.optBool("close").getOrElse(false);
        // Missing actions default to CLOSE.
        var button1action = buttonAction(variantCfg.optString("button-1-action")).getOrElse(F.left<ButtonAction, string>(ButtonAction.CLOSE));
        var button2action = buttonAction(variantCfg.optString("button-2-action")).getOrElse(F.left<ButtonAction, string>(ButtonAction.CLOSE));

        var dialog = Dialog.create(text,
          button1, button1color,
          button2, button2color,
          isClosable, instantiateSeparatly,
          useInput, w, h, closeOnAnyButton
        );

        variantCfg.optString("placeholder-text").each(s => dialog.placeHolder.text = s);

        // Corner dialogs leave the mascot animation alone; others store the trigger lowercased and
        // fire it right away.
        if (!instantiateSeparatly) {
          variantCfg.optString("mascot-trigger").each(s => {
            lastTrigger = s.ToLower();
            mascotAnimator.SetTrigger(lastTrigger);
          });
        }

        // These writes persist in fields beyond this dialog and affect later dialogs and shows.
        variantCfg.optFloat("dialog-show-seconds").each(f => dialogShowSeconds = f);
        variantCfg.optBool("show-corner-2").each(b => showCorner2 = b);
        // With hide-forever true, the flow is marked completed as soon as the dialog is built,
        // before any click.
        variantCfg.optBool("hide-forever").each(b => {
          if (b) dialogCompleted();
        });

        ab.registerView();
        // Left values run the matching action; Right strings go to showQuestion, so config can
        // chain dialogs, for example button-1-action "question-2" opening that dialog.
        Action<Either<ButtonAction, string>> doAction = e => {
          e.voidFold(a => {
              switch (a) {
                case ButtonAction.FORM:
                  showForm();
                  break;
                case ButtonAction.RATE:
                  showStore();
                  break;
                case ButtonAction.SENDFORM:
                  // Reads this dialog's input text at the moment of the click.
                  showSentForm(dialog.input.text);
                  break;
                case ButtonAction.CLOSEFOREVER:
                  dialogCompleted();
                  hide();
                  break;
                case ButtonAction.CLOSE:
                  hide();
                  break;
              }
            },
            showQuestion);
        };

        // Each click is recorded on this dialog's own test with the button label, for example
        // "Button 1 Yes".
        dialog.onButton.subscribe(b => {
          switch (b) {
            case Dialog.Button.CLOSE:
              ab.registerAcion("Close");
              hide();
              break;
            case Dialog.Button.BUTTON1:
              ab.registerAcion("Button 1 " + button1);
              doAction(button1action);
              break;
            case Dialog.Button.BUTTON2:
              ab.registerAcion("Button 2 " + button2);
              doAction(button2action);
              break;
          }
        });

        return dialog;
      }
      catch (Exception e) {
        Log.error(e);
        hide();
        return null;
      }
    }

    /// <summary>
    /// Parses case-insensitively, so "rate" gives Left RATE. A string that fails to parse, such as
    /// "question-2", gives Right with the string. Enum.Parse also accepts numeric strings, so "2"
    /// gives FORM.
    /// </summary>
    private Option<Either<ButtonAction, string>> buttonAction(Option<string> optString) {
      return optString.map(s => {
        try {
          return F.left<ButtonAction, string>((ButtonAction) Enum.Parse(typeof (ButtonAction), s, true));
        }
        catch (Exception) {
          return F.right<ButtonAction, string>(s);
        }
      });
    }

    /// <summary>
    /// Only the exact string "green" gives GREEN; any other value, including "Green", gives ORANGE.
    /// A missing key stays empty, so the caller's default applies.
    /// </summary>
    private Option<Dialog.ButtonColor> buttonColor(Option<string> optString) {
      return optString.map(s => {
        if (s == "green") return Dialog.ButtonColor.GREEN;
        else return Dialog.ButtonColor.ORANGE;
      });
    }

    /// <summary>
    /// Returns early when already active or before configuration has loaded. Unless forced, it also
    /// returns when play time is below the delay or the flow is completed. It needs a non-empty
    /// rate link. Errors are logged and the prompt is hidden.
    /// </summary>
    public void show(bool forceShow = false) {
      try {
        init();

        if (isActive || !started) return;

        if (!forceShow) {
          if (getTotalPlayTime() < rateUsDelay || completed.read) return;
        }

        if (string.IsNullOrEmpty(cfg.links.rate)) return;
        rateUrl = cfg.links.rate;

        gameObject.SetActive(true);
        rateUsDelayAB.registerView();
        isActive = true;

        // Zeroed before SetParent with worldPositionStays false, so the mascot lands at the origin
        // of mascotPosSmall.
        mascot.transform.localPosition = Vector3.zero;
        mascot.transform.SetParent(mascotPosSmall, false);
        mascot.SetActive(true);
        dialogPosSmall.gameObject.SetActive(true);
        dialog.gameObject.SetActive(true);
        // The second dialog starts hidden and animateIn swaps it in.
        if (dialog2 != null) dialog2.gameObject.SetActive(false);
        animateIn();
      }
      catch (Exception e) {
        Log.error(e);
        hide();
      }
    }

    /// <summary>
    /// The mascot slides in from local x -300, the dialog area bounces from scale 0 to 1 over 0.5
    /// s, and then a pause of dialogShowSeconds follows. With the 0.6 default, the swap to the
    /// second dialog comes after 1.4 s and then bounces in again.
    /// </summary>
    private void animateIn() {
      dialogPosSmall.transform.localScale = Vector3.zero;
      var seq = DOTween.Sequence()
          .Append(mascot.transform.DOLocalMoveX(-300, 0.3f).From())
          .Append(dialogPosSmall.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce))
          .AppendInterval(dialogShowSeconds);

      if (dialog2 != null) {
        seq.AppendCallback(
          () => {
            dialog.gameObject.SetActive(false);
            dialog2.gameObject.SetActive(true);

            dialogPosSmall.transform.localScale = Vector3.zero;

          });
        // The getter always returns zero, so this bounce starts from scale 0 whatever the current
        // scale is.
        seq.Append(
          DOTween.To(() => Vector3.zero, v => dialogPosSmall.transform.localScale = v, Vector3.one, 0.5f).SetEase(Ease.OutBounce));
      }
    }

    /// <summary>
    /// Does nothing when inactive. When the mascot is at the big spot, it slides 400 units left
    /// first and hide2 runs on completion; otherwise hide2 runs at once.
    /// </summary>
    public void hide() {
      try {
        init();

        if (!isActive) return;

        if (mascot.transform.parent == mascotPosBig) {
          mascot.transform.DOLocalMoveX(-400, 0.5f).OnComplete(hide2);
        }
        else {
          hide2();
        }
      }
      catch (Exception e) {
        Log.error(e);
      }
    }

    /// <summary>
    /// Clears isActive so that show can run again.
    /// </summary>
    private void hide2() {
      isActive = false;

      mascot.SetActive(false);
      dialog.gameObject.SetActive(false);
      if (dialog2 != null) dialog2.gameObject.SetActive(false);
      dialogPosSmall.gameObject.SetActive(false);
      gameObject.SetActive(false);
    }
  }
}
