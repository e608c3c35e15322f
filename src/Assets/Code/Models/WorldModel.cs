/*
 * Tracks progress and unlock state for one world of LEVELS_PER_WORLD levels, using read/write
 * values keyed by the binding prefix or by per-level labels. The constructor creates those values,
 * then sets isUnlocked from a store purchase subscription or from the permanent flag, and restores
 * any timed unlock from a stored end date. Play passes through levelStarted and levelCompleted.
 * These advance the completed count and keep the best time, and in advanced worlds they merge star
 * results into a three-bit mask that getAchievements reads back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using com.beltelor.ObroVia;
using static com.beltelor.ObroVia.TLPIAB;
using static com.beltelor.LORVARELLib.Data.PrefValue;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models
{
    public class WorldModel
    {
        public readonly WorldBinding binding;

        private const int LEVELS_PER_WORLD = 12;

        public readonly RxRef<int> levelsCompleted;

        private readonly List<Val<int>> timesPlayed = new List<Val<int>>();

        /// <summary>
        /// Filled only for advanced worlds, so it is read only behind isAdvanced checks; each entry
        /// packs three star bits.
        /// </summary>
        private readonly List<Val<int>> achievements = new List<Val<int>>();

        private readonly List<Val<float>> bestTimes = new List<Val<float>>();

        private readonly Val<bool> permanentlyUnlocked;

        private readonly Val<string> unlockedEndDate;

        public bool isUnlocked { get; private set; }

        /// <summary>
        /// True while Time.time has not passed tempUnlockTime, the expiry set by unlockTimed; this
        /// is separate from isUnlocked.
        /// </summary>
        public bool isUnlockedTimed { get { return tempUnlockTime >= Time.time; } }

        // Time.time when purchase decays.
        public double tempUnlockTime { get; private set; }

        public readonly Option<SimplePurchase> purchaseInfo;

        public readonly Subject<Unit> anyLevelCompletedObs = new Subject<Unit>();

        public readonly bool isAdvanced;
        public readonly IOnLevelLoad[] onLoadCallbacks;

        public WorldModel(WorldBinding binding)
        {
            onLoadCallbacks = binding.GetComponents<IOnLevelLoad>();
            
            this.binding = binding;
            isAdvanced = binding.advancedMode;
            levelsCompleted = Val.integer("completed|" + binding.prefix, 0).toRxRef();
            permanentlyUnlocked = Val.boolean("permanent|" + binding.prefix, false);
            // The default is an early fixed date, so refreshTimed yields a negative duration and
            // no timed unlock is active.
            unlockedEndDate = Val.str("time|" + binding.prefix, serializeDate(new DateTime(2000, 1, 1)));

            for (int i = 0; i < LEVELS_PER_WORLD; i++)
            {
                var levelLabel = getLevelLabel(i + 1);
                timesPlayed.Add(Val.integer("times|" + levelLabel, 0));
                bestTimes.Add(Val.flt("best-time|" + levelLabel, -1));
                if (isAdvanced)
                {
                    achievements.Add(Val.integer("achievments|" + levelLabel, 0));
                }
            }

            isUnlocked = false;

            // Purchase info exists only when the binding has a non-empty Android SKU; a purchase
            // reported as true unlocks the world for this session and calls suicide on the ads
            // service.
            purchaseInfo = (binding.androidSKU != "").opt(() => TLPIAB.getPurchase(binding.androidSKU, true));
            purchaseInfo.each(p => p.purchadedVal.subscribe(purchased =>
                {
                    if(purchased){
                        unlockTemporary();
                        ObroVia.instance.ads.onSuccess(ads => ads.suicide());
                    }
                })
            );

            if (permanentlyUnlocked.read)
            {
                unlockTemporary();
            }

            refreshTimed();
        }

        /// <summary>
        /// Sets the flag in memory only; unlockPermanently also writes the stored flag so the
        /// constructor restores it.
        /// </summary>
        public void unlockTemporary()
        {
            isUnlocked = true;
        }

        public void unlockPermanently()
        {
            permanentlyUnlocked.write(true);
            unlockTemporary();
        }

        public void levelStarted(int level)
        {
            // level starts from 1
            var val = timesPlayed[level - 1];
            // Counts plays per level; levelCompleted reports this count when the level is first
            // completed.
            val.write(val.read + 1);
        }

        public Option<AdvancedLevelResult> levelCompleted(int level, LevelCompletedData data)
        {
            // Only a level beyond the highest completed one raises the count: replaying level 2
            // after finishing 5 leaves it at 5.
            if (level > levelsCompleted.value)
            {
                ObroVia.instance.analytics.Event("Level-v2", "Completed first time", getLevelLabel(level));
                ObroVia.instance.analytics.Event("Level-v2 Times till first completion", getLevelLabel(level),
                                                          timesPlayed[level - 1].read.ToString());
                levelsCompleted.value = level;
            }

            var levelIndex = level - 1;

            var timeRef = bestTimes[levelIndex];
            var oldTime = timeRef.read;
            // Keeps the lowest time: a stored 31.2 is replaced by 29.8 but not by 33.0, and the
            // initial -1 is always replaced.
            if (oldTime < 0 || data.time < oldTime)
            {
                timeRef.write(data.time);
            }

            if (isAdvanced)
            {
                var achievmentRef = achievements[levelIndex];
                var levelAchievements = binding.achievements[levelIndex];
                // Masks 1, 2 and 4 record whether each optional star was ever earned; a stored 5
                // means masks 1 and 4 are set.
                var prevAchievmentResults = new BitVector32(achievmentRef.read);

                var star1ResultPrev = prevAchievmentResults[1];
                var star2ExResultPrev = prevAchievmentResults[2];
                var star3ResultPrev = prevAchievmentResults[4];

                var star1Result = data.checkAchievement(levelAchievements.achievement1);
                var star2ExResult = data.checkAchievement(levelAchievements.achievement2);
                var star3Result = data.advanced.get.perfectRun;

                // OR-ing keeps stars once earned: with a stored 5 and achievement2 met now, the
                // written value becomes 7.
                prevAchievmentResults[1] = star1ResultPrev || star1Result;
                prevAchievmentResults[2] = star2ExResultPrev || star2ExResult;
                prevAchievmentResults[4] = star3ResultPrev || star3Result;
                achievmentRef.write(prevAchievmentResults.Data);

                // The first star is always GOT_NOW for a completion; the other three compare the
                // old bits with this run's two achievements and perfect run.
                return new AdvancedLevelResult(
                    AdvancedLevelResult.StarState.GOT_NOW,
                    AdvancedLevelResult.calcStarState(star1ResultPrev, star1Result), 
                    AdvancedLevelResult.calcStarState(star2ExResultPrev, star2ExResult), 
                    AdvancedLevelResult.calcStarState(star3ResultPrev, star3Result)
                ).some();
            }
            else
            {
                anyLevelCompletedObs.push(F.unit);
                return F.none<AdvancedLevelResult>();
            }
        }

        public Tpl<bool, bool, bool, bool> getAchievements(int level)
        {
            var isFinished = level <= levelsCompleted.value;

            var completed1 = false;
            var completed2 = false;
            var completed3 = false;
            
            if (isAdvanced)
            {
                var levelIndex = level - 1;
                var achieves = achievements[levelIndex];
                var results = new BitVector32(achieves.read);
                completed1 = results[1];
                completed2 = results[2];
                completed3 = results[4];
            }

            return F.t(isFinished, completed1, completed2, completed3);
        }

        public bool canPlayLevel(int level)
        {
            // Allows every completed level and the next one: with 3 completed, levels 1 to 4 can
            // be played.
            return level <= levelsCompleted.value + 1;
        }

        public string getLevelLabel(int level)
        {
            return binding.sceneName + " Level " + level;
        }

        /// <summary>
        /// Math.Max means a shorter new unlock never cuts an existing one short, and a negative
        /// value leaves the expiry in the past.
        /// </summary>
        public void unlockTimed(double seconds)
        {
            tempUnlockTime = Math.Max(tempUnlockTime, Time.time + seconds);
        }

        public void unlockTimed(DateTime date)
        {
            var existingDate = deserializeDate(unlockedEndDate.read);
            if (existingDate < date)
            {
                unlockedEndDate.write(serializeDate(date));
            }
            refreshTimed();
        }

        private void refreshTimed()
        {
            // Converts the stored end date to seconds from now: two hours ahead at Time.time 10
            // gives an expiry of 7210.
            unlockTimed(deserializeDate(unlockedEndDate.read).Subtract(DateTime.Now).TotalSeconds);
        }

        private string serializeDate(DateTime date)
        {
            // The stored date is the ToBinary long written as text, which deserializeDate parses
            // back; non-numeric text makes long.Parse throw.
            return date.ToBinary().ToString();
        }

        private DateTime deserializeDate(string s)
        {
            return DateTime.FromBinary(long.Parse(s));
        }
    }
}
