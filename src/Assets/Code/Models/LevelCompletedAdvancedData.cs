/*
 * Immutable trick data for one advanced-level run: flip counts and whether the run was perfect,
 * read by the achievement checks.
 */
namespace Assets.Code.Models
{
    public class LevelCompletedAdvancedData
    {
        public readonly int backflips;
        public readonly int frontflips;
        public readonly bool perfectRun;

        public LevelCompletedAdvancedData(int backflips, int frontflips, bool perfectRun)
        {
            this.backflips = backflips;
            this.frontflips = frontflips;
            this.perfectRun = perfectRun;
        }
    }
}
