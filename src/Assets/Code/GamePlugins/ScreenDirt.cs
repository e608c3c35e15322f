/*
 * Spawns a random dirt prefab when the player's car splashes. If the play screen's car is a Car,
 * the splash streams of all its WaterFloatSimple children are joined. Only values equal to 2 are
 * kept, those pass through onceEvery(1f), and each one left instantiates a prefab.
 */
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.GamePlugins
{
    public class ScreenDirt : BaseGamePlugin
    {
        public GameObject[] dirtPrefabs;
        public float forceThreshold = 1f;

        public override void init(WorldBinding world, PlayScreen playScreen)
        {
            // The as cast yields null when the car is not a Car.
            F.opt(playScreen.car as Car).each(car =>
            {
                BaseCar.joinObs(car.GetComponentsInChildren<WaterFloatSimple>()
                        .Select(c => c.splash)
                        .ToArray())
                    .filter(t => t == 2)
                    .onceEvery(1f)
                    .subscribe(_ => spawn());
            });
        }

        private void spawn()
        {
            var prefab = dirtPrefabs.random();
            prefab.each(go =>
            {
                Instantiate(go);
            });
        }
    }
}
