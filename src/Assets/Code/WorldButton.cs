/*
 * Drives one world tile on a world-select screen. setIndex gives the tile its own stencil value
 * and car material, setWorld styles it from the world's binding and picks locked or unlocked mode,
 * and tick refreshes the countdown. Unlocked tiles bob with a looping yoyo tween. Locked tiles run
 * a car loop in Update: a random car drives from carStartPos to carEndPos, is destroyed, and the
 * next one follows after a delay. setIndex should run before the first car spawns so cars get the
 * per-tile material copy.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class WorldButton : MonoBehaviour {

    [SerializeField] Text label;
    [SerializeField] Text unlockLabel;
    [SerializeField] Image background;
    [SerializeField] Image lockImage;
    [SerializeField] GameObject effects;
    [SerializeField] RectTransform innerElement;
    [SerializeField] GameObject timer;
    [SerializeField] Image clockBack;
    [SerializeField] Text timeText;
    [SerializeField] Renderer mask;

    [SerializeField] Transform carStartPos, carEndPos;
    [SerializeField] float carAnimationDuration, carAnimationDelay;
    [SerializeField] float carScale = 15;
    [SerializeField] Material carMaterial;

    public IObservable<Unit> onClick;

    Tweener tween;

    WorldModel world;
    bool activeTimer;
    int index;
    /// <summary>
    /// Car loop state: -1 means no loop (unlocked), 0 spawns a car this frame, 1 moves the car
    /// until nextStateTime, and 2 waits until nextStateTime.
    /// </summary>
    int animationState;
    CarSprites car;
    /// <summary>
    /// Absolute Time.time at which state 1 or 2 ends; in state 1, nextStateTime minus moveDuration
    /// gives the start time of the drive.
    /// </summary>
    float nextStateTime;
    float moveDuration;

    public void Awake() {
      onClick = background.uiClick();
      // Moves the inner element to local Y 50 over one second and back, repeating forever. It is
      // created paused, so locked tiles stay still until setWorld plays it.
      tween = innerElement.DOLocalMoveY(50, 1, false)
                          .SetLoops(-1, LoopType.Yoyo)
                          .Pause();
    }

    public void setIndex(int index) {
      this.index = index;
      // The mask and the car material both get the index as _Stencil, so tiles with different
      // indices use different stencil values.
      mask.material.SetInt("_Stencil", index);
      // Copies the serialized material so changing _Stencil leaves the shared asset alone; calling
      // setIndex again copies the previous copy.
      this.carMaterial = new Material(carMaterial);
      this.carMaterial.SetInt("_Stencil", index);
    }

    public void setWorld(WorldModel world) {
      // Removes a car left over from an earlier car loop before the mode is chosen again.
      if (car != null) Destroy(car.gameObject);

      this.world = world;

      var binding = world.binding;

      label.color = binding.worldTextColor;
      F.opt(label.GetComponent<Shadow>()).each(o => o.effectColor = binding.worldTextOutline);
      unlockLabel.color = binding.worldTextColor;
      F.opt(unlockLabel.GetComponent<Shadow>()).each(o => o.effectColor = binding.worldTextOutline);

      label.text = binding.label;

      background.sprite = binding.worldButton;

      // A world counts as unlocked for display whether the unlock is permanent or temporary.
      var unlocked = world.isUnlocked || world.isUnlockedTimed;

      // The countdown shows only while a temporary unlock is active and no permanent unlock
      // exists.
      activeTimer = world.isUnlockedTimed && !world.isUnlocked;
      
      effects.SetActive(!unlocked);

      clockBack.color = binding.levelButtonColor;
      timeText.color = binding.worldTextColor;
      F.opt(timeText.GetComponent<Shadow>()).each(o => o.effectColor = binding.worldTextOutline);
      timer.SetActive(activeTimer);
      if (activeTimer) {
        tickTimer();
      }
      
      unlockLabel.gameObject.SetActive(!unlocked);

      if (unlocked) {
        lockImage.sprite = binding.worldSelectPlayIcon;
        background.color = UnityEngine.Color.white;
        // Starting at a random point in the tween keeps several unlocked tiles from bobbing in
        // step.
        tween.Goto(UnityEngine.Random.value);
        tween.Play();
        animationState = -1;
      } else {
        lockImage.sprite = binding.lockIcon;

        foreach (var image in effects.GetComponentsInChildren<Image>(true)) {
          image.color = binding.lockColor;
        }

        // Returns the element to its start position and keeps the tween paused, so a tile that
        // becomes locked stops bobbing.
        tween.Rewind(true);
        tween.Pause();
        animationState = 2;
        // Odd indices start their first car half a cycle later. For example, with delay 2 and
        // duration 4, index 3 waits 1*6/2 = 3 s, while even indices start on the next frame.
        nextStateTime = UnityEngine.Time.time + index % 2 * (carAnimationDelay + carAnimationDuration) / 2;
      }
    }

    void tickTimer() {
      // Remaining seconds, rounded up; for example, 0.3 s left reads 0:01.
      var s = Mathf.CeilToInt((float) (world.tempUnlockTime - UnityEngine.Time.time));

      var secs = s % 60;
      s /= 60;

      var mins = s % 60;
      s /= 60;

      var hours = s % 24;
      s /= 24;

      var days = s;

      string str;
      // Only the largest unit is shown from one hour up. 3725 s gives secs 5, mins 2 and hours 1
      // and reads "1 h", while 90 s reads "1:30".
      if (days > 0) {
        str = days + " d";
      } else if (hours > 0) {
        str = hours + " h";
      } else {
        str = string.Format("{0}:{1:D2}", mins, secs);
      }

      timeText.text = str;
    }

    public void tick() {
      // Nothing is updated without a world or once the world is permanently unlocked.
      if (world == null) return;
      if (world.isUnlocked) return;
      // Here isUnlocked is false, so a mismatch means the temporary unlock started or ended, and
      // the whole tile is rebuilt in the other mode.
      if (activeTimer != world.isUnlockedTimed) setWorld(world);
      if (!activeTimer) return;
      tickTimer();
    }

    void Update() {
      // Unlocked tiles and tiles with no world skip the car loop.
      if (animationState == -1 || world == null) return;
      if (animationState == 0) {
        // Spawns a random car from the world's list, parents it next to the mask, scales it up,
        // moves it to the UI layer and gives all its sprites this tile's stencil material.
        car = Instantiate(world.binding.cars.random().get);
        car.transform.SetParent(mask.transform.parent);

        car.transform.position = carStartPos.position;
        car.transform.localScale = UnityEngine.Vector3.one * carScale;
        car.gameObject.setLayerRecursively(Layer.UI);
        var sprs = car.GetComponentsInChildren<SpriteRenderer>();
        foreach (var spr in sprs) {
          spr.sharedMaterial = carMaterial;
        }

        moveDuration = carAnimationDuration;

        nextStateTime = UnityEngine.Time.time + moveDuration;
        animationState = 1;
      } else if (animationState == 1) {
        var startTime = nextStateTime - moveDuration;
        // Fraction of the drive elapsed. It can go slightly past 1 on the last frame, and
        // Vector3.Lerp clamps it.
        var timeRatio = (UnityEngine.Time.time - startTime) / moveDuration;

        car.transform.position = UnityEngine.Vector3.Lerp(carStartPos.position, carEndPos.position, timeRatio);
        // The turn per frame scales with 1/moveDuration, so one full drive turns the wheels by
        // about -700 for any duration; for example, 2 s gives -350 per second.
        car.rotateWheels(UnityEngine.Time.deltaTime * -700/moveDuration);

        // After the drive the car is destroyed, and state 2 waits carAnimationDelay before state 0
        // spawns the next one.
        if (UnityEngine.Time.time > nextStateTime) {
          Destroy(car.gameObject);
          animationState = 2;
          nextStateTime = UnityEngine.Time.time + carAnimationDelay;
        }
      } else if (animationState == 2) {
        if (UnityEngine.Time.time > nextStateTime) {
          animationState = 0;
        }
      }
    }
  }
}
