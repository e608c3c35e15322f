/*
 * Runs one level of driving: init finds the scene's "Level" and its start position, spawns the
 * car, and wires coin, finish, collision and surface-sound subscriptions. FixedUpdate merges
 * touch, keyboard, joystick and custom-UI controls into car physics, engine pitch and impact
 * shake, while Update moves the camera after the car and checks for falling out of the level. lose
 * and finish both end the run once, guarded by state, and levelEnded publishes coins, stars, go
 * presses and elapsed time on finished. disable loads the "Empty" scene to drop everything the
 * level created.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Advanced;
using Assets.Code.Models;
using Assets.Code.GamePlugins;
using com.beltelor.ObroVia;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine.UI;

using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens {
  public class PlayScreen : Screen {
    /// <summary>
    /// Assigned in init, so it refers to the most recently initialized play screen.
    /// </summary>
    public static PlayScreen instance;
    [SerializeField] private GameObject defaultUIParent;
    [SerializeField] private Image goButtonImage;
    public Camera camera;
    [NonSerialized] public BaseCar car;
    [SerializeField] private float cameraShakeMagnitude = 0.2f;
    [SerializeField] private float cameraShakeThreshold = 10f;
    private PlayState state;
    private int coins;
    private int achievementStars;
    private const float MIN_CAMERA_Y = 4;
    private const float DEATH_Y = -20;

    private float finishDelaySeconds;
  
    public Audio coinAudio;
    [SerializeField] private AudioSource carDriveAudio;
    [SerializeField] private AudioClip defaultCarAudio;

    [SerializeField] private UIDownUp leftButton;
    [SerializeField] private UIDownUp rightButton;
    float lastMoveTime;

    private float shakeSeconds;
    private Vector2 prevVelocity;
  
    private float startTime;
  
    private bool prevGoForward;
    int clickedGoTimes;

    GameObject levelGO;
    Level level;

    bool initialized;
  
    bool toggledGoButton;
    /// <summary>
    /// Counts down once per physics step; impact shake is allowed only after it goes negative.
    /// </summary>
    int pauseShake;
    bool advancedMode;
    CustomPlayUI customUI;

    Dictionary<int, SoundInfo> collisionSounds;

    private readonly Subject<LevelCompletedData> _finished = new Subject<LevelCompletedData>();

    /// <summary>
    /// Maps a sound's instance id to how many plays of it started within the last 0.2 seconds,
    /// capping overlapping hit sounds.
    /// </summary>
    Dictionary<int, int> activeCollisionSounds = new Dictionary<int, int>();

    public Subject<Unit> onShake;

    public override bool useBackground => false;
    public override bool recordInHistory => false;
    public Observable<LevelCompletedData> finished => _finished;

    protected override void init() {
      instance = this;
      camera.transparencySortMode = TransparencySortMode.Orthographic;
      // Positions and optionally scales the go button from remote configuration; any failure is
      // logged as a warning and the prefab layout is kept.
      ObroVia.instance.configuration.onSuccess(config =>
        doTry(() => {
          var playButtonPos =
            config.underlying.getSubConfig("game.play-button-pos-new");
          var rightTop = F.t(playButtonPos.getFloat("right"),
            playButtonPos.getFloat("top"));
          var rt = goButtonImage.GetComponent<RectTransform>();
          // The configured fractions are multiplied by -900, so right 0.1 and top 0.2 give an
          // anchored position of (-90, -180).
          rt.anchoredPosition = new Vector2(-900 * rightTop._1, -900 * rightTop._2);
          playButtonPos.optFloat("scale").each(s => {
            rt.localScale = Vector3.one * s;
            opt(goButtonImage.GetComponent<SinusoidScale>()).each(c => {
              // Scaling the pulse range as well keeps the button's pulse centered on the
              // configured scale.
              c.from *= s;
              c.to *= s;
            });
          });
        }).exception.each(Log.warn)
      );
    }

    bool goForwardTouching() {
      // In the basic layout without custom UI either button drives forward; otherwise the left
      // button means reverse and only the right one drives.
      if (!advancedMode && !customUI) return leftButton.isDown || rightButton.isDown;
      return rightButton.isDown;
    }

    bool goBackTouching() { return leftButton.isDown; }

    internal void FixedUpdate() {
      if (!initialized) return;
      bool goForward = goForwardTouching();
      goForward |= Input.GetKey(KeyCode.JoystickButton0);
      goForward |= Input.GetKey(KeyCode.RightArrow);
      goForward |= Input.GetKey(KeyCode.Space);
      // The condition is true in the editor, in debug builds and in the Windows player, where the
      // A key toggles a permanent go input.
      if (!(!Application.isEditor && !Debug.isDebugBuild) || 
          Application.platform == RuntimePlatform.WindowsPlayer) {
        goForward |= toggledGoButton;
      }

      bool goBack = false;
      float tilt = 0;
      // A custom UI that does not keep the default button replaces every earlier input, keyboard
      // included.
      if (customUI && !customUI.keepDefaultButton) {
        var input = customUI.fixedUpdateControls();
        goForward = input.forward;
        goBack = input.back;
        tilt = input.tilt;
      }
      tilt = Mathf.Clamp(tilt, -1, 1);

      car.updatePhysics(goForward, goBack, tilt);

      // clickedGoTimes counts each press of go, not each step held, so holding go for many steps
      // adds one.
      if (prevGoForward != goForward) {
        prevGoForward = goForward;
        if (goForward) {
          clickedGoTimes++;
        }
      }

      if (car.carSprites && car.carSprites.customAudio) {
        car.carSprites.customAudio.fixedUpdate(goForward);
      } else {
        var speed = car.body.velocity.magnitude;
        // Pitch rises with speed only while accelerating: at speed 10 with go held it is 0.8 + 0.5
        // = 1.3, otherwise it stays 0.8.
        carDriveAudio.pitch = 0.8f + (goForward ? speed*0.05f : 0);
      }

      var velocity = car.body.velocity;
      // A velocity change larger than the threshold within one physics step counts as an impact
      // and triggers half a second of camera shake.
      if (pauseShake < 0 && (prevVelocity - velocity).magnitude > cameraShakeThreshold) {
        shakeSeconds = 0.5f;
        onShake.push(default(Unit));
        if (world.carShakeSound) {
          world.carShakeSound.play(1);
        }
      }
      pauseShake--;
      prevVelocity = velocity;
    }

    internal void Update() {
      if (!(!Application.isEditor && !Debug.isDebugBuild) || 
          Application.platform == RuntimePlatform.WindowsPlayer) {
        // Debug controls: A toggles the go input, and holding S runs time at 5x, or 10x with left
        // shift held.
        if (Input.GetKeyDown(KeyCode.A)) toggledGoButton = !toggledGoButton;
        if (Input.GetKeyDown(KeyCode.S)) {
          Time.timeScale = 5 + (Input.GetKey(KeyCode.LeftShift) ? 5 : 0);
        }
        if (Input.GetKeyUp(KeyCode.S)) { Time.timeScale = 1; }
      }

      // Update camera
      var carPos = car.body.transform.position;
      // Faster driving lowers z by cameraSpeedZoom per unit of speed, which moves the camera
      // further from the scene.
      var cameraZ = world.initialCameraZoom - world.cameraSpeedZoom*
        car.body.velocity.magnitude;
      Vector3 cameraPosition = new Vector3(carPos.x, carPos.y, cameraZ);
      // Keeps the camera at least 4 units above the level's bottom line, so it does not follow the
      // car down into a fall.
      if (cameraPosition.y < MIN_CAMERA_Y + level.bottomLineZ) cameraPosition.y = MIN_CAMERA_Y + level.bottomLineZ;
      cameraPosition.x += 7.0f;
      cameraPosition.y += world.cameraY;

      // Camera Shake Effect.
      if (shakeSeconds > 0) {
        shakeSeconds -= Time.deltaTime;
        cameraPosition += UnityEngine.Random.onUnitSphere*cameraShakeMagnitude;
      }

      var position = this.camera.transform.position;
      // Lerping by deltaTime times a speed makes the camera close a fraction of the gap each
      // frame, trailing the car smoothly; zoom uses its own rate.
      this.camera.transform.position = new Vector3(
        Mathf.Lerp(position.x, cameraPosition.x, Time.deltaTime*world.cameraMoveChangeSpeed),
        Mathf.Lerp(position.y, cameraPosition.y, Time.deltaTime*world.cameraMoveChangeSpeed),
        Mathf.Lerp(position.z, cameraPosition.z, Time.deltaTime*world.cameraZoomChangeSpeed)
      );

      // Dropping 20 units below the bottom line, or the car flagging itself lost, ends the run;
      // lose ignores repeat calls.
      if(carPos.y < DEATH_Y + level.bottomLineZ) lose();
      if(car.lost) {
        lose();
      }
    }

    public PlayScreen init(BaseCar carPrefab, CarSprites carSprites,
      WorldBinding world, string label) {
      // initialized is set back to false if the level objects are missing, which keeps FixedUpdate
      // from driving a car that was never created.
      initialized = false;
      nameSuffix = label;
      this.world = world;
      advancedMode = world.advancedMode;
      initialized = true;

      levelGO = GameObject.Find("Level");

      var startPos = GameObject.Find("Level/Start Position");
		
      if (levelGO == null || startPos == null) {
        Log.error($"Can't initialize level. [scene name={SceneManager.GetActiveScene().name}]" +
                  $"[levelGO={levelGO}][startPos={startPos}]");
        initialized = false;
        return this;
      }
      level = levelGO.GetComponent<Level>();
      // Levels that do not use the finish delay wait 0.5 seconds before the win is reported.
      finishDelaySeconds = level.useFinishDelay ? level.finishDelaySeconds : 0.5f;
        
      // Starting values
      onShake = new Subject<Unit>();
      prevGoForward = false;
      clickedGoTimes = 0;
      goButtonImage.sprite = world.playIcon;
      coins = 0;
      achievementStars = 0;
      toggledGoButton = false;
      startTime = Time.time;
          
      state = PlayState.PLAYING;
      
      // Init car object.
      car = Instantiate(carPrefab);
      // Spawns at the start marker's x and y but at the world's configured car depth.
      car.transform.position = startPos.transform.position.with3(z: some(world.carZ));
      
      if (carSprites) {
				car.addSprites(carSprites);
			}

      defaultUIParent.SetActive(true);
      if (car.customGameUIPrefab) {
        customUI = Instantiate(car.customGameUIPrefab);
        customUI.transform.SetParent(transform, false);
        car.initCustomUI(customUI);
        // The default controls stay visible only if the custom UI asks to keep them.
        defaultUIParent.SetActive(customUI.keepDefaultButton);
      }
      
      car.init(realPlayer: true);

      startPos.SetActive(false);

      camera.transform.position = 
        startPos.transform.position.with3(z: some(world.initialCameraZoom));

      car.finishTrigger.subscribe(_ => finish());
      car.coinTrigger.subscribe(c => {
        c.gameObject.SetActive(false);
        // Achievement stars and coins share the coin trigger; only coins play a sound, preferring
        // the world's custom coin sound.
        if (c.gameObject.GetComponent<AchievementStar>() != null)
          achievementStars++;
        else {
          coins++;
          var sound = world.customCoinSound;
          if (sound) {
            sound.play(1);
          }
          else {
            AudioPlayer.play(coinAudio);
          }
        }
      });
		
      prevVelocity = Vector2.zero;

      collisionSounds = new Dictionary<int, SoundInfo>();
      // Hit sounds are keyed by the sprite's instance id, matched in carCollision against the
      // sprite of whatever the car hits.
      foreach (var data in world.hitSoundData) {
        var iid = data.sprite.GetInstanceID();
        collisionSounds[iid] = data.sound;
      }

      car.collisions.subscribe(carCollision);
		
      {
        var driveSounds = new Dictionary<int, ContinuousSoundPlayer>();
        
        foreach (var data in world.driveSoundData) {
          var iid = data.sprite.GetInstanceID();
          var sp = car.body.gameObject.AddComponent<ContinuousSoundPlayer>();
          sp.init(data.sound);
          driveSounds[iid] = sp;
        }

        Option<ContinuousSoundPlayer> prevSound = none<ContinuousSoundPlayer>();
        // Each wheel-contact change stops the previous surface sound and starts the one for the
        // newly touched sprite, if any, at a volume set by the speed ratio.
        car.wheelTouch.subscribe(opt => {
          prevSound.each(sp => sp.stop());
          prevSound = opt.flatMap(spr =>
            driveSounds.get(spr.GetInstanceID()).tap(sp =>
              sp.playWithVolume(car.getCurrentSpeedRatio()))
          );
        });

        // Keeps the active surface sound's volume in step with speed on every physics step.
        car.onFixedUpdate.subscribe(_ => {
          if (prevSound.isSome) {
            prevSound.get.setVolume(car.getCurrentSpeedRatio());
          }
        });
      }
      
      // The built-in engine loop is muted when the car disables it or supplies its own audio, and
      // otherwise plays only with sounds enabled.
      if (car.disableCarAudio || 
          carSprites && carSprites.customAudio) {
        carDriveAudio.Stop();
      } else if(Settings.soundsEnabled.value) {
        carDriveAudio.Play();
      }

      var finishGo = GameObject.Find("Level/Finish");
      if (finishGo != null) {
        // Sets the finish object's local z to 0.1 while keeping its x and y.
        finishGo.transform.localPosition =
          finishGo.transform.localPosition.with3(z: some(0.1f));
      }

      {
        // Force interpolation for smoother rendering.
        var bodies = UnityEngine.Object.FindObjectsOfType<Rigidbody2D>();
        foreach( Rigidbody2D r in bodies ) {
          r.interpolation = RigidbodyInterpolation2D.Interpolate;
        }
      }

      // Every game plugin on the world object is initialized after the car and level are ready, so
      // plugins can use them.
      foreach (BaseGamePlugin p in world.gameObject.GetComponents<BaseGamePlugin>()) {
        p.init(world, this);
      }

      return this;
    }

    public override void disable() {
      if (customUI) Destroy(customUI.gameObject);
      // When disabling PlayScreen load empty scene to remove all things related.
      SceneManager.LoadScene("Empty");
    }

    private void lose() {
      // Only a run still in play can be lost, so a fall during the finish delay does not override
      // the win.
      if (state != PlayState.PLAYING) return;
      state = PlayState.LOST;

      levelEnded(false);
    }

    private void finish() {
      if (state != PlayState.PLAYING) return;
      // The intermediate FINISHED state blocks further lose or finish calls until the delayed win
      // is reported.
      state = PlayState.FINISHED;
      if (world.finishSound) {
        // The finish sound is kept across scene loads so leaving the screen does not cut it off.
        DontDestroyOnLoad(world.finishSound.play(1).gameObject);
      }
      ASync.WithDelay(finishDelaySeconds, this, () => {
        state = PlayState.WON;
        levelEnded(true);
      });
    }

    void levelEnded(bool won) {
      carDriveAudio.Stop();

      // Advanced-car statistics are attached only when the car is an AdvancedCar; otherwise that
      // part is empty.
      _finished.push(new LevelCompletedData(won, coins, achievementStars, 
        clickedGoTimes, Time.time - startTime,
        opt(car as AdvancedCar).map(adv => new LevelCompletedAdvancedData(
          adv.backflips, adv.frontflips, adv.perfectRun.value))));
    }

    private enum PlayState {
      PLAYING, FINISHED, LOST, WON
    }

    /// <summary>
    /// Set to 5, the counter blocks shake for the next six physics steps, since shake needs it
    /// below zero and it drops by one each step.
    /// </summary>
    public void gotForce() {
      // Pause shaking for a few physics steps. So force box push animation could be played properly.
      pauseShake = 5;
    }

    public bool shakeIsPaused() { return this.pauseShake >= 0; }

    void carCollision(Collision2D col) {
      if (!col.gameObject) return;
      var sr = col.gameObject.GetComponent<SpriteRenderer>();
      if (!sr) return;
      if (!sr.sprite) return;
      float intensity = col.relativeVelocity.magnitude;
      // Bouncy surfaces soften the hit: a relative speed of 6 on a material with bounciness 0.5
      // gives intensity 4.
      var bounciness = col.collider.sharedMaterial ? 
        col.collider.sharedMaterial.bounciness : 0;
      intensity /= 1+bounciness;
      if (intensity < 2) return;
      var spriteId = sr.sprite.GetInstanceID();
      if (collisionSounds.TryGetValue(spriteId, out var sound)) {
        int count = 0;
        int soundId = sound.GetInstanceID();
        activeCollisionSounds.TryGetValue(soundId, out count);
        // Soft hits under 8 play only when no copy of that sound started in the last 0.2 seconds
        // and are scaled down, intensity 4 giving half volume; harder hits allow up to four
        // overlapping copies at full volume.
        if (intensity < 8 ? count < 1 : count < 4) {
          count++;
          var snd = sound.play(1);
          if (intensity < 8) snd.volume *= intensity / 8;
          activeCollisionSounds[soundId] = count;
          ASync.WithDelay(0.2f, () => {
            activeCollisionSounds[soundId]--;
          });
        }
      }
    }

    private WorldBinding world;

    /// <summary>
    /// Bundles one physics step of control input: forward, back and a tilt value.
    /// </summary>
    public struct CarInput {
      public readonly bool forward;
      public readonly bool back;
      public readonly float tilt;

      public CarInput(bool forward, bool back, float tilt) {
        this.forward = forward;
        this.back = back;
        this.tilt = tilt;
      }
    }
  }
}
