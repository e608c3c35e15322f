/*
 * The game data choices beyond the plain worlds, set up as those games' scenes and prefabs would (blank placeholders
 * again): "advanced" (a motorbike with its own controls and achievement stars per level), "boat" (a boat on water),
 * "firefighter" (a fire engine with a water cannon and monkeys; fires in the levels) and "pony" (the pony customize
 * screen with a skeleton built in code; a pony as the car). And what every level scene holds besides the track:
 * water, mud, and one of each level component of Assets.Code.Utils on placeholders (under "Level/Props"), with the
 * car's functions that the level's events call, and grass and a tree in the wind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.Code;
using Assets.Code.Advanced;
using Assets.Code.Firefighters;
using Assets.Code.Pony;
using Assets.Code.Screens;
using Assets.Code.Sounds;
using Assets.Code.Spine;
using Assets.Code.Utils;
using DG.Tweening;
using DG.Tweening.Core;
using Destructible2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class GameScenes {
  static string game = "plain";
  static BaseCar rivalCar;
  static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

  // The game's own car, UI and world parts.
  static void variant(Main main) {
    var worlds = main.gameData.worlds;
    switch (game) {
      case "advanced":
        var bike = advancedCar();
        foreach (var w in worlds) {
          w.advancedMode = true;
          w.customCar = bike;
          w.achievements = new List<WorldBinding.LevelAchievments>();
          for (var n = 1; n <= levels; n++) {
            var a = new WorldBinding.LevelAchievments();
            a.achievement1.type = WorldBinding.Type.TIME;
            a.achievement1.value = 20 + 5 * n;
            a.achievement2.type = (WorldBinding.Type) (1 + (n - 1) % 3); // STAR, BACKFLIPS, FRONTFLIPS in turn
            a.achievement2.value = 1 + n / 7;
            w.achievements.Add(a);
          }
        }
        break;
      case "boat":
        var boat = (BaseCar) fill(EngineHost.prefab("Car").AddComponent<BoatCar>(), "leftWheel", "rightWheel");
        boat.body.gameObject.layer = 9;
        boat.body.gameObject.AddComponent<Collider2D>();
        boat.body.gameObject.AddComponent<WaterFloatSimple>();
        var motor = (Trigger2DStay) get(boat, "motorTrigger");
        motor.transform.SetParent(boat.body.transform, false);
        motor.transform.localPosition = new Vector3(-1.5f, -0.5f, 0);
        motor.gameObject.AddComponent<Collider2D>().isTrigger = true;
        foreach (var w in worlds) w.customCar = boat;
        break;
      case "firefighter":
        var truck = (FirefighterCar) car(typeof(FirefighterCar));
        cannon(truck.body.transform);
        put<PoliceLights>(truck.body.transform, "PoliceLights", 0, 1).policeLights = asset("Police lights", go => go.AddComponent<SpriteRenderer>());
        var monkey = fill(EngineHost.prefab("Monkey").AddComponent<FirefighterMonkey>(), "cannon");
        monkey.cannon = cannon(monkey.transform);
        monkey.body.gameObject.AddComponent<Collider2D>();
        truck.monkeys = new[] { monkey.gameObject };
        truck.mokeySpawnOffset = new Vector3(-2, 1, 0);
        var ui = fill(uiPrefab("FirefighterUI").AddComponent<FirefighterUIBinding>());
        ui.monkeyOn.AddPersistentListener(ui.monkey.gameObject, "SetActive", true);
        ui.monkeyOff.AddPersistentListener(ui.monkey.gameObject, "SetActive", false);
        truck.customGameUIPrefab = ui;
        foreach (var w in worlds) {
          w.customCar = truck;
          w.gameObject.AddComponent<FirefightersOnLoad>().extinguishedSound = new SoundInfo { clips = new[] { clip("Fire out") } };
        }
        break;
      case "pony":
        var skeleton = ponySkeleton(out var atlas);
        ((DataForGameTypePony) main.gameData).ponyScreenPrefab = ponyScreen(skeleton, atlas);
        var pony = (PonyCar) car(typeof(PonyCar));
        var animation = (SkeletonAnimation) get(pony, "ponyAnimation");
        animation.transform.SetParent(pony.body.transform, false);
        animation.skeletonDataAsset = skeleton;
        animation.loop = true;
        pony.runAnimation = "run";
        pony.idleAnimation = "idle";
        pony.jumpAnimation = "jump";
        var trail = put<PonyTrailSizer>(pony.body.transform, "Trail", -1);
        (trail.trail, trail.trailWidthRange, trail.maxMoveSpeed, trail.changeSpeed) = (trail.gameObject.AddComponent<TrailRenderer>(), new AdvancedInspector.RangeFloat(0.2f, 1), 10, 5);
        foreach (var w in worlds) w.customCar = pony;
        break;
    }
  }

  // The motorbike: a rider whose head must not hit anything for a perfect run, leaning with the tilt (a joint
  // motor), mud particles at the rear wheel, and its own controls.
  static BaseCar advancedCar() {
    var bike = (AdvancedCar) car(typeof(AdvancedCar), "jointSettings");
    set(bike, "isMotorcycle", true);
    var head = (Rigidbody2D) get(bike, "bikerHead");
    head.gameObject.layer = 14;
    head.gameObject.AddComponent<Collider2D>();
    var rider = put<JointMotorTarget>(bike.transform, "Rider", 0, 1);
    rider.joint = rider.GetComponent<HingeJoint2D>();
    rider.joint.connectedBody = bike.body;
    var settings = put<BikerJointSettings>(bike.transform, "JointSettings", 0);
    settings.joints = new[] { new BikerJointSettings.JointSetting { joint = rider, targets = new[] { 0f, 20, -20 } } };
    set(bike, "jointSettings", settings);
    var mud = put<WheelParticlesAdvanced>(bike.transform, "WheelParticles", 0);
    mud.wheelJoint = bike.leftWheel.GetComponent<HingeJoint2D>();
    mud.layerMask = 1 << 18;
    fill(mud);
    var ui = fill(uiPrefab("AdvancedUI").AddComponent<AdvancedCarUI>(), "backFlipAnim", "frontFlipAnim");
    ui.backFlipAnim = flipText(ui.backFlipText, "Back flip!");
    ui.frontFlipAnim = flipText(ui.frontFlipText, "Front flip!");
    ui.tiltIndicatorMaxOffset = 100;
    nest(ui, "keyControlsParent", "leftTilt", "rightTilt");
    nest(ui, "tiltControlsParent", "tiltBar", "tiltIndicator");
    bike.customGameUIPrefab = ui;
    return bike;
  }

  static DOTweenAnimation flipText(GameObject go, string label) {
    go.AddComponent<Text>().text = label;
    var a = go.AddComponent<DOTweenAnimation>();
    a.animationType = DOTweenAnimationType.Scale;
    a.endValueV3 = Vector3.one * 1.5f;
    a.duration = 0.5f;
    return a;
  }

  static FirefighterCannon cannon(Transform parent) {
    var c = fill(put<FirefighterCannon>(parent, "Cannon", 1, 1));
    c.sound.soundInfo = loop("Water jet");
    return c;
  }

  static AudioClip clip(string name) => new AudioClip { name = name, length = 1 };

  static ContinuousSoundInfo loop(string name) =>
    new ContinuousSoundInfo { loop = clip(name), curve = AnimationCurve.EaseInOut(0, 1, 1, 0) };

  // The pony's skeleton as an exported one would be: a slot (and in the default skin an attachment drawn from the
  // atlas) per body part and item; item slots are named "<category>_<n>".
  static SkeletonDataAsset ponySkeleton(out AtlasAsset atlas) {
    var page = new Spine.AtlasPage { name = "pony", rendererObject = blank<Material>("Pony") };
    var regions = new List<Spine.AtlasRegion>();
    var data = new Spine.SkeletonData { name = "Pony" };
    data.skins.Add(data.defaultSkin = new Spine.Skin("default"));
    foreach (var name in new[] { "kunas", "koja", "galva_1", "galva_2", "akis_1", "akis_2", "plaukai_1", "plaukai_2", "uodega_1",
               "uodega_2", "sparnas_1", "sparnas_2", "lipdukas_1", "accessory_1" }) {
      var slot = new Spine.SlotData(data.slots.Count, name) { attachmentName = name };
      data.slots.Add(slot);
      var region = new Spine.AtlasRegion { page = page, name = name, width = 64, height = 64, u2 = 1, v2 = 1 };
      regions.Add(region);
      data.defaultSkin.AddAttachment(slot.index, name, new Spine.RegionAttachment(name) { RendererObject = region });
    }
    atlas = new AtlasAsset { atlas = new Spine.Atlas(regions), name = "Pony atlas" };
    return new SkeletonDataAsset { skeletonData = data, name = "Pony skeleton" };
  }

  // Tabs of items, each in every colour: eyes, hair, tail, head, extras (a wing pair, a sticker, an accessory).
  static PonyCustomizeScreen ponyScreen(SkeletonDataAsset skeleton, AtlasAsset atlas) {
    var s = uiPrefab("PonyCustomize").AddComponent<PonyCustomizeScreen>();
    s.tabButtonPrefab = fill(uiPrefab("TabButton").AddComponent<PonyTabButton>());
    s.itemButtonPrefab = fill(uiPrefab("ItemButton").AddComponent<PonyItemButton>());
    set(s.itemButtonPrefab.atlasRenderer, "atlasAsset", atlas);
    s.colorTabData = new[] { Color.white, new Color(1, .6f, .8f), new Color(.6f, .5f, 1) }.Select(c =>
      new PonyCustomizeScreen.ColorTabData { colorLight = c, colorDark = Color.Lerp(c, new Color(0, 0, 0), .3f), material = blank<Material>("Pony tint") }).ToList();
    s.tabsData = new[] { "akis_1 akis_2", "plaukai_1 plaukai_2", "uodega_1 uodega_2", "galva_1 galva_2", "sparnas_1 lipdukas_1 accessory_1" }
      .Select(tab => new PonyCustomizeScreen.TabData {
        tabIcon = blank<Sprite>(tab.Split(' ')[0]),
        items = tab.Split(' ').Select(i => new PonyCustomizeScreen.ItemData {
          name = i, atlasRegion = i, additionalNames = i == "sparnas_1" ? new[] { "sparnas_2" } : new string[0]
        }).ToList()
      }).ToList();
    fill(s);
    s.ponyAnimation.skeletonDataAsset = skeleton;
    s.atlasAsset = atlas;
    return s;
  }

  // A placeholder child at (x, y, z) with a component of type T (its required ones too).
  static T put<T>(Transform parent, string name, float x, float y = 0, float z = 0) where T : Component {
    var go = child(parent, name);
    go.transform.localPosition = new Vector3(x, y, z);
    return go.GetComponent<T>() ?? go.AddComponent<T>();
  }

  // A placeholder that a body entering it as a trigger sets off.
  static T trigger<T>(Transform parent, string name, float x) where T : Component {
    var c = put<T>(parent, name, x, 1);
    c.gameObject.AddComponent<Collider2D>().isTrigger = true;
    return c;
  }

  // An asset the level scenes share, made once.
  static GameObject asset(string name, Action<GameObject> make = null) {
    if (!assets.TryGetValue(name, out var go) || !go) {
      assets[name] = go = EngineHost.prefab(name);
      make?.Invoke(go);
    }
    return go;
  }

  static (Transform, Transform, Transform) corners(Transform t) =>
    (put<Transform>(t, "Corner", 0), put<Transform>(t, "Forward", 10), put<Transform>(t, "Side", 0, 0, 5));

  static Ferr2D_Path line(Transform parent, string name, float z) {
    var path = put<Ferr2D_Path>(parent, name, 0, 0, z);
    path.pathVerts = new List<Vector2> { new Vector2(0, 0), new Vector2(10, 1), new Vector2(20, 0) };
    return path;
  }

  // What a level holds besides the track: water, mud, the game's own parts (the star of an achievement, fires) and
  // the level components.
  static void props(Transform level, int n) {
    var water = put<WaterMeshGenerator>(level, "Water", 20);
    water.gameObject.layer = 4;
    water.gameObject.AddComponent<Collider2D>().isTrigger = true;
    water.startPoint = put<Transform>(water.transform, "Start", 0);
    water.endPoint = put<Transform>(water.transform, "End", 10);
    water.startPoint2 = put<Transform>(water.transform, "Start2", 0, 0, 5);
    water.endPoint2 = put<Transform>(water.transform, "End2", 10, 0, 5);
    tagged(level, "Mud", "mud", new Vector3(12, 0, 0));
    if (game == "advanced") tagged(level, "Star", "coin", new Vector3(30, 4, 0)).AddComponent<AchievementStar>();
    if (game == "firefighter")
      foreach (var f in new[] { "Fire1", "Fire2" }) {
        var fire = trigger<FirefighterFire>(level, f, f == "Fire1" ? 20 : 35);
        put<ParticleSystem>(fire.transform, "Flames", 0);
        fire.gameObject.AddComponent<ContinuousSoundPlayer>().soundInfo = loop("Fire");
        var smoke = child(fire.transform, "Smoke");
        smoke.SetActive(false);
        (fire.fireExtinguished = new UnityEvent()).AddListener(() => smoke.SetActive(true));
      }

    var p = child(level, "Props").transform;
    var coin = asset("HillCoin", go => {
      go.tag = "coin";
      go.AddComponent<Collider2D>().isTrigger = true;
    });
    var bush = asset("Bush", go => go.AddComponent<SpriteRenderer>());
    // Generators: hills with coins, a hill terrain pair that moves ahead of the camera, a wavy mesh with bushes on
    // it, a bridge of planks, a wire between two posts.
    var hills = put<HillGeneratorSinus>(p, "Hills", 0);
    hills.scale = new Vector2(10, 2);
    hills.vars = new[] { new Vector3(1, 0.5f, 1), new Vector3(0.3f, 2, 2) };
    put<HillGeneratorDisplay>(p, "HillDisplay", 0).generator = hills;
    var terrain = put<HillTerrain>(p, "HillTerrain", 0, -10);
    terrain.generator = hills;
    terrain.size = 50;
    terrain.spacing = 5;
    terrain.terrain1 = put<Ferr2DT_PathTerrain>(terrain.transform, "Terrain1", 0);
    terrain.terrain2 = put<Ferr2DT_PathTerrain>(terrain.transform, "Terrain2", 0);
    var coins = put<HillCoins>(p, "HillCoins", 0);
    coins.generator = hills;
    coins.coinPrefab = coin;
    coins.interval = 40;
    coins.spacing = 5;
    coins.count = 2;
    coins.coinOffset = 3;
    var hill = put<HillGenerator>(p, "HillGenerator", 0);
    hill.vars = hills.vars;
    hill.size = 20;
    hill.coinPrefab = coin;
    hill.coinInterval = 10;
    hill.coinSpacing = 2;
    hill.coinCount = 2;
    hill.coinOffset = 3;
    var wavy = put<WavyMeshGenerator>(p, "Wavy", 0, -5);
    wavy.lines = new[] { line(wavy.transform, "Line1", 0), line(wavy.transform, "Line2", 5) };
    var onWavy = wavy.gameObject.AddComponent<PutRandomlyOnWavyMesh>();
    onWavy.prefabs = new[] { bush };
    onWavy.count = 3;
    var bridge = put<BridgeGenerator>(p, "Bridge", 40, 2);
    bridge.segments = 5;
    bridge.startPoint = put<Transform>(bridge.transform, "StartPoint", 0);
    bridge.endPoint = put<Transform>(bridge.transform, "EndPoint", 10);
    bridge.body = put<Rigidbody2D>(bridge.transform, "Plank", 0);
    var chain = put<ChainWires>(p, "Chain", 35, 0);
    chain.previousObject = put<Transform>(p, "Post", 30);
    chain.wires = new[] { new ChainWires.Data { wire = put<Transform>(chain.transform, "Wire", 0), position = Vector3.up, otherPosition = Vector3.up, scaleX = 1 } };
    // Moving with the camera or the car.
    put<Parallax>(p, "Parallax", 0, 5).parallaxFactor = 0.5f;
    put<FollowCamera>(p, "FollowCamera", 0, 10).x = true;
    var follow = put<FollowTarget>(p, "FollowTarget", 0, 3);
    follow.targetType = FollowTarget.TargetType.PLAYER_CAR;
    follow.x = true;
    // Placers.
    var scatter = put<PutRandomly>(p, "PutRandomly", 5);
    (scatter.prefabs, scatter.count) = (new[] { bush }, 3);
    (scatter.corner, scatter.forward, scatter.side) = corners(scatter.transform);
    var scatter3 = put<PutRandomly3D>(p, "PutRandomly3D", 5);
    (scatter3.prefabs, scatter3.count, scatter3.up) = (new[] { bush }, 3, put<Transform>(scatter3.transform, "Up", 0, 3));
    (scatter3.corner, scatter3.forward, scatter3.side) = corners(scatter3.transform);
    put<RandomPosition>(p, "RandomPosition", 0).end = new Vector3(10, 2, 0);
    set(put<RandomSprite>(p, "RandomSprite", 8), "choices", new[] { blank<Sprite>("Flower"), blank<Sprite>("Stone") });
    var tint = put<RandomSpriteColor>(p, "RandomSpriteColor", 9);
    (tint.from, tint.to) = (new Color(1, 0, 0), new Color(0, 0, 1));
    put<RaycastPut>(p, "RaycastPut", 10, 5);
    put<InstantiateOnAwake>(p, "InstantiateOnAwake", 11).toInstantiate = bush;
    // Set off by a collision: a crate that breaks (splinters, pieces, a push around), a rock that crumbles to smoke.
    var crate = put<DestroyOnCollision>(p, "Crate", 15, 1);
    crate.gameObject.tag = "crate";
    crate.gameObject.AddComponent<Rigidbody2D>();
    crate.gameObject.AddComponent<Collider2D>();
    crate.gameObject.AddComponent<SpriteRenderer>().sharedMaterial = blank<Material>("Crate");
    crate.particlesPrefab = asset("Splinters", go => put<ParticleSystem>(go.transform, "Particles", 0)).AddComponent<PooledParticles>();
    crate.particlesPrefab.particlesToEmit = 10;
    crate.instantiatePrefabOnDestoy = asset("Broken crate", go => go.AddComponent<SpriteRenderer>());
    (crate.explosionStrength, crate.explosionDistance, crate.delay) = (30, 5, 0.5f);
    var rock = put<DestroyOnCollisionWithGround>(p, "Rock", 17, 3);
    rock.gameObject.AddComponent<Rigidbody2D>();
    rock.gameObject.AddComponent<Collider2D>();
    var bumper = put<ForceOnCollision>(p, "Bumper", 30);
    bumper.gameObject.AddComponent<Collider2D>();
    // Set off by the car's body (or a wheel) passing: a barrel that explodes, a checkpoint's event, a switch that
    // stops the windmill, one that starts the lift, a jump, a spring, a fan pushing crates, a rival car that starts
    // driving by itself, a gate that opens, a booster.
    var barrel = trigger<DisableEnableGOOnTrigger>(p, "Barrel", 22);
    var blast = put<ExplosiveBarrel>(barrel.transform, "Explosion", 0);
    blast.renderer = barrel.gameObject.AddComponent<SpriteRenderer>();
    blast.particles = blast.gameObject.AddComponent<ParticleSystem>();
    blast.gameObject.SetActive(false);
    (barrel.go, barrel.enable) = (blast.gameObject, true);
    var checkpoint = trigger<AnalyticsOnTrigger>(p, "Checkpoint", 25);
    (checkpoint.action, checkpoint.label) = ("Checkpoint", "Level " + n);
    var windmill = put<RotateAnimation>(p, "Windmill", 26, 5);
    windmill.rotation = new Vector3(0, 0, 90);
    trigger<DisableEnableBehaviourOnTrigger>(p, "WindmillSwitch", 26).behaviour = windmill;
    var lift = put<MoveAnimation>(p, "Lift", 28);
    set(lift, "movement", Vector3.up);
    lift.enabled = false;
    trigger<EnableOnTrigger>(p, "LiftSwitch", 28).behaviour = lift;
    trigger<ForceOnTrigger>(p, "Jump", 31);
    trigger<ForceOnTriggerLayer>(p, "Spring", 32).layerMask = 1 << 8;
    trigger<ForceOnTriggerTag>(p, "Fan", 33).tag = "crate";
    if (!rivalCar) rivalCar = car();
    var rival = Object.Instantiate(rivalCar.gameObject);
    rival.name = "Rival";
    rival.transform.SetParent(p, false);
    rival.SetActive(false);
    var auto = rival.AddComponent<CarAutoPlay>();
    (auto.boat, auto.go) = (rival.GetComponent<BaseCar>(), true);
    (trigger<UnityEventOnTrigger>(p, "RivalStart", 34).onTrigger = new UnityEvent()).AddListener(() => rival.SetActive(true));
    var gate = child(p, "Gate");
    var gateSwitch = trigger<UnityEventOnTriggerLayer>(p, "GateSwitch", 36);
    gateSwitch.layerMask = 1 << 8;
    (gateSwitch.onTrigger = new UnityEvent()).AddListener(() => gate.SetActive(false));
    trigger<VelocityOnTrigger>(p, "Booster", 37).velocity = new Vector2(30, 0);
    // The car's functions, called by the level's events: the controls off (the wheels held) and on again.
    var functions = put<CarFunctions>(p, "CarFunctions", 0);
    foreach (var on in new[] { false, true }) {
      var controls = trigger<UnityEventOnTrigger>(p, on ? "ControlsOn" : "ControlsOff", on ? 39 : 38).onTrigger = new UnityEvent();
      controls.AddPersistentListener(functions, "setControlsActive", on);
      controls.AddPersistentListener(functions, "lockWheelPositions", !on);
    }
    // Moving by themselves: a saw, a cloud, a balloon, a ball kicked off, a waving flag, a drawbridge's motor, a
    // buoy in the water; and a destructible wall.
    set(put<Body2DMove>(p, "Saw", 40, 3), "rotationSpeed", 90f);
    put<BodyMoveAnimation>(p, "Cloud", 0, 15);
    set(put<ContinuousForce>(p, "Balloon", 42, 2), "movement", Vector2.up * 5);
    var ball = put<ForceOnEnable>(p, "Ball", 44, 1);
    set(ball, "movement", new Vector2(2, 5));
    ball.gameObject.AddComponent<MouseDrag>();
    var cloth = put<DOTweenAnimation>(put<DOTweenFixedUpdate>(p, "Flag", 46, 3).transform, "Cloth", 0);
    (cloth.animationType, cloth.endValueV3, cloth.loops, cloth.loopType) = (DOTweenAnimationType.LocalMove, Vector3.up, -1, LoopType.Yoyo);
    put<JointMotorTarget>(p, "Drawbridge", 48).targetAngle = 45;
    put<WaterFloatSimple>(p, "Buoy", 25);
    put<D2dSetLayer>(p, "Wall", 50);
    // Grass and a tree swaying in the wind.
    put<WindySpriteManager>(p, "Wind", 0);
    foreach (var type in new[] { WindySprite.Type.LINEAR, WindySprite.Type.CIRCULAR }) {
      var windy = put<WindySprite>(p, type == WindySprite.Type.LINEAR ? "Grass" : "Tree", 6);
      (windy.sprite, windy.type, windy.shift) = (blank<Sprite>(windy.name), type, (byte) (10 * (int) type));
    }
    if (game == "pony") butterfly(p);
  }

  // A Spine decoration of the pony game's levels: a butterfly in a random skin, its body tinted, its wings flapping
  // on a second track, animated only while seen.
  static void butterfly(Transform parent) {
    var data = new Spine.SkeletonData { name = "Butterfly" };
    var slot = new Spine.SlotData(0, "body") { attachmentName = "body" };
    data.slots.Add(slot);
    foreach (var skin in new[] { "default", "blue", "yellow" }) {
      var s = new Spine.Skin(skin);
      s.AddAttachment(0, "body", new Spine.RegionAttachment("body"));
      data.skins.Add(s);
    }
    data.defaultSkin = data.skins.Items[0];
    var animation = put<SkeletonAnimation>(parent, "Butterfly", 24, 4);
    animation.skeletonDataAsset = new SkeletonDataAsset { skeletonData = data, name = "Butterfly skeleton" };
    animation.AnimationName = "fly";
    animation.gameObject.AddComponent<MeshRenderer>();
    animation.gameObject.AddComponent<SpineRandomSkin>();
    animation.gameObject.AddComponent<SpineSlotColor>().targetSlot = "body";
    var wings = animation.gameObject.AddComponent<SpineAnimationSecondTrack>();
    (wings.animation, wings.animationName) = (animation, "flap");
    animation.gameObject.AddComponent<SpineAnimateOnlyVisible>();
  }
}
