/*
 * Immutable result of one level run, with optional advanced trick data, that can test itself
 * against an achievement's type and threshold.
 */
using System;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Models
{
    public class LevelCompletedData
    {
        public readonly bool won;
        public readonly int coins;
        public readonly int achievementStars;
        public readonly int clickedGoTimes;
        public readonly float time;
        public readonly Option<LevelCompletedAdvancedData> advanced;

        public LevelCompletedData(bool won, int coins, int achievementStars, int clickedGoTimes, float time, Option<LevelCompletedAdvancedData> advanced)
        {
            this.won = won;
            this.coins = coins;
            this.achievementStars = achievementStars;
            this.clickedGoTimes = clickedGoTimes;
            this.time = time;
            this.advanced = advanced;
        }

        public bool checkAchievement(WorldBinding.Achievment achievement)
        {
            switch (achievement.type)
            {
                case WorldBinding.Type.TIME:
                    // The tiny tolerance lets a time equal to the target pass despite float
                    // rounding, so 12.0 against a limit of 12 succeeds.
                    return time + 0.000001 <= achievement.value;
                case WorldBinding.Type.STAR:
                    return achievementStars > 0;
                case WorldBinding.Type.BACKFLIPS:
                    // Flip checks read the advanced data directly, so they need advanced to hold a
                    // value; they pass when the count meets or beats the threshold.
                    return advanced.get.backflips >= achievement.value;
                case WorldBinding.Type.FRONTFLIPS:
                    return advanced.get.frontflips >= achievement.value;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
