/*
 * Forwards the world-specific finish screen: it picks the world's finish prefab, relays the
 * screen's restart and next clicks through its own subjects, and passes refresh on to the current
 * screen. Because the forwarder owns the subjects, listeners subscribe to it instead of to one
 * screen instance. The screen is left out of history.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens
{
    public class LevelFinishedScreenForwardwer : ScreenForwarder<LevelFinishedScreen>
    {
        readonly Subject<Unit> _restartClick = new Subject<Unit>();
        readonly Subject<Unit> _nextClick = new Subject<Unit>();

        public IObservable<Unit> restartClick { get { return _restartClick; } }

        public IObservable<Unit> nextClick
        {
            get { return _nextClick; }
        }

        public override bool recordInHistory { get { return false; } }

        protected override LevelFinishedScreen getScreen(WorldModel world)
        {
            return world.binding.finishScreenPrefab;
        }

        protected override void initScreen()
        {
            // Runs for each created screen instance and feeds that instance's clicks into the
            // forwarder's subjects.
            currentScreen.nextClick.subscribe(_nextClick.push);
            currentScreen.restartClick.subscribe(_restartClick.push);

        }

        protected override string screenName { get { return "Level Finished"; } }

        public void refresh(LevelCompletedData data, Option<AdvancedLevelResult> advancedResult)
        {
            // A current screen must exist here; the forwarder only passes the data on.
            currentScreen.refresh(data, advancedResult);
        }
    }
}
