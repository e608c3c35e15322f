/*
 * Adds stars to the finish screen: stars earned before show at once, stars earned in this run
 * appear one after another 0.4 seconds apart, and nothing changes when there is no advanced
 * result.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens
{
    public class LevelFinishedScreenAdvanced : LevelFinishedScreen
    {
        public GameObject star1, star2, star3, specialStar;
        public override void refresh(LevelCompletedData data, Option<AdvancedLevelResult> advancedResult)
        {
            base.refresh(data, advancedResult);

            advancedResult.each(ar =>
            {
                doStarStuff(ar.star1, star1, 1);
                doStarStuff(ar.star2, star2, 2);
                doStarStuff(ar.star3, star3, 3);
                doStarStuff(ar.specialStar, specialStar, 4);
            });
        }

        void doStarStuff(AdvancedLevelResult.StarState starState, GameObject go, int number)
        {
            // Only GOT_BEFORE shows right away; GOT_NOW stays hidden until its delay ends, and
            // other states stay hidden.
            go.SetActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);

            if (starState == AdvancedLevelResult.StarState.GOT_NOW)
            {
                // The delay grows with the star number: star 3 appears after 1.2 seconds and the
                // special star after 1.6 seconds.
                ASync.WithDelay(number*0.4f, () =>
                {
                    // This Unity object check skips the star if it was destroyed during the wait.
                    if (go)
                    {
                        go.SetActive(true);

                    }
                });
            }

        }
    }
}
