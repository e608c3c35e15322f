/*
 * Keeps one active screen and a stack of earlier ones. changeScreen hides and disables the current
 * screen, pushes it when allowed, activates the new one and reports a view. back and backTo pop
 * the stack, and refresh syncs the background and the back button after each change.
 */
using System.Collections.Generic;
using com.beltelor.ObroVia;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class ScreenController {
    private readonly ScreensBinding binding;
    public readonly RxRef<Screen> active;
    private readonly Stack<Screen> history = new Stack<Screen>();

    public readonly Subject<Unit> backClicked = new Subject<Unit>();

    public ScreenController(ScreensBinding binding) {
      this.binding = binding;

      // Starts on the loading screen, reports it and makes it active.
      active = new RxRef<Screen>(binding.loading);
      ObroVia.instance.analytics.AppView(active.value.analyticsScreenName);
      active.value.gameObject.SetActive(true);

      // Listeners on backClicked are notified before the screen changes.
      binding.backButton.onClick.subscribe(_ => {
        backClicked.push(F.unit);
        back();
      });

      refresh();

      // Runs update each frame to catch the Escape key.
      ASync.EveryFrame(update);
    }

    private bool update() {
      if (Input.GetKeyDown(KeyCode.Escape)) {
        // An open dialog gets the first chance to handle Escape; the screen goes back only when
        // handleBack returns false.
        if (!Dialog.handleBack()) {
          back();
        }
      }

      return true;
    }

    public void back() {
      if (history.Count > 0) {
        changeScreen(history.Pop(), false);
      }
    }

    /// <summary>
    /// Pops until the given screen is active or history is empty; when the screen is not in
    /// history, this ends on the oldest recorded screen.
    /// </summary>
    public void backTo(Screen screen) {
      while (history.Count > 0 && active.value != screen) {
        changeScreen(history.Pop(), false);
      }
    }

    public void changeScreen(Screen newScreen, bool recordHistory = true) {
      // Screens whose recordInHistory is false are never pushed, so back skips over them.
      if (recordHistory && active.value.recordInHistory) history.Push(active.value);
      active.value.gameObject.SetActive(false);
      active.value.disable();
      active.value = newScreen;
      ObroVia.instance.analytics.AppView(newScreen.analyticsScreenName);
      newScreen.gameObject.SetActive(true);
      refresh();
    }

    private void refresh() {
      binding.background.SetActive(active.value.useBackground);
      // The back button appears only when there is a screen to return to.
      binding.backButton.gameObject.SetActive(history.Count > 0);
    }
  }
}
