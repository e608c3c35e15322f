/*
 * Hosts a per-world child screen: for each selectedWorld value it destroys the previous instance,
 * instantiates the prefab from getScreen, parents it here, inits it with the same world source and
 * calls initScreen so the subclass can wire up currentScreen.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {

  public abstract class ScreenForwarder<T>: Screen where T: ForwardedScreen {
    protected T currentScreen;

    protected abstract T getScreen(WorldModel world);
    protected abstract void initScreen();
    protected abstract string screenName { get; }

    protected override void init() {
      // The base init has already set the name from the type, and this replaces it with
      // screenName.
      baseScreenName = screenName;

      selectedWorld.subscribe(w => {
        // Unity's bool check is false for both null and destroyed objects.
        if (currentScreen) {
          Object.Destroy(currentScreen.gameObject);
        }

        currentScreen = Object.Instantiate(getScreen(w));
        currentScreen.transform.SetParent(transform, false);
        currentScreen.init(selectedWorld.value);

        initScreen();
      });
    }
  }
}
