/*
 * A level-select button. init shows the level number, and onClick is built in Awake from the
 * object's UI clicks. setWorld styles the button from the world binding and shows either the
 * number or a lock, depending on whether the level can be played. It also switches the press and
 * sinusoid animations on or off to match.
 */
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Utils;

namespace Assets.Code {
  // Note: If you're trying to extend this class, there's a more general script called
  // LevelButtonAdvanced which enables star ranking.
  class LevelButton : MonoBehaviour {
    [SerializeField] Text label = null;
    [SerializeField] Image lockImage = null;
    [SerializeField] Image background = null;

    public IObservable<Unit> onClick;
    public void Awake() {
      onClick = gameObject.uiClick();
    }

    public void init(int number) {
      label.text = number.ToString();
    }

    public virtual void setWorld(WorldModel world, int level) {
      label.color = world.binding.LBTextColor;
      background.sprite = world.binding.levelButtonImage;
      // Uses the level-select lock icon when set, and falls back to the general lock icon.
      lockImage.sprite = world.binding.lockIconLevelSelect == null
        ? world.binding.lockIcon
        : world.binding.lockIconLevelSelect;

      var isActive = world.canPlayLevel(level);
      label.gameObject.SetActive(isActive);
      lockImage.gameObject.SetActive(!isActive);

      // Animations
      F.opt(gameObject.GetComponent<UIDownScale>()).each(c => c.enabled = isActive);
      F.opt(gameObject.GetComponent<SinusoidScale>()).each(c => {
        c.enabled = isActive;
        // Shift = ((level-1)%4/4 + integer (level-1)/4 / 6) * -0.3; level 1 gives 0, level 2 gives
        // -0.075, and level 5 gives about -0.05.
        c.setTimeShift(((level - 1) % 4 / 4f + (level - 1) / 4 / 6f) * - 0.3f);
      });

      // Locked buttons are drawn at alpha 150/256, about 0.59.
      background.color = isActive ? Color.white : Color.white.withAlpha(150/256f);
    }
  }
}
