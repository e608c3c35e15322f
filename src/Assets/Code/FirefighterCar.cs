/*
 * Adds firefighter controls to the car. initCustomUI ties pressing and releasing the water button
 * to turning the cannon on and off. It ties the monkey button to spawning a random monkey prefab
 * near the car, allowed only when the cannon has an active target and the spawn cooldown has
 * passed. Update mirrors the cannon's target state onto the monkey button, so initCustomUI must
 * run before the first Update.
 */
using Assets.Code.Firefighters;
using Assets.Code.Models;
using Assets.Code.Screens;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  class FirefighterCar : Car {
    [Group("Firefighter stuff", 1)]
    public GameObject[] monkeys;

    [Group("Firefighter stuff")]
    public float monkeySpawnDelay = 1.0f;
    
    /// <summary>
    /// Starting at -1 lets the first click pass the cooldown, since Time.time &gt;= 0.
    /// </summary>
    private float lasmSpawnTime = -1.0f;

    [Group("Firefighter stuff")]
    public Vector3 mokeySpawnOffset;

    private FirefighterUIBinding uiBinding;
    private FirefighterCannon cannon;
    
    public override void initCustomUI(CustomPlayUI customUI) {
      uiBinding = customUI.GetComponent<FirefighterUIBinding>();
      var button = uiBinding.water.gameObject.EnsureComponent<UIDownUpForwarder>();

      cannon = GetComponentInChildren<FirefighterCannon>();
      cannon.init(body);

      button.onUp.subscribe(_ => {
        cannon.enableCannon(false);
      });

      button.onDown.subscribe(_ => {
        cannon.enableCannon(true);
      });

      uiBinding.monkey.onClick.subscribe(_ => {
        if (cannon.activeTarget)
        {
          // Example: with a delay of 1 and the last spawn at 3.2, the next spawn is allowed from
          // 4.2.
          if (Time.time >= lasmSpawnTime + monkeySpawnDelay)
          {
            lasmSpawnTime = Time.time;
            Vector3 spawnPos = body.transform.position + mokeySpawnOffset;
            Object.Instantiate(monkeys.random().get, spawnPos, Quaternion.identity);
          }
        }
      });
    }

    internal void Update()
    {
      uiBinding.setMonkeyActive(cannon.activeTarget);
    }
  }
}
