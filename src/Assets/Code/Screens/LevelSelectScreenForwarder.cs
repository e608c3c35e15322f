/*
 * Forwards the world's level select prefab and relays its level clicks through a subject owned by
 * the forwarder, so listeners subscribe once whichever screen instance is current.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens
{
    public class LevelSelectScreenForwarder : ScreenForwarder<LevelSelectScreen>
    {
        private readonly Subject<int> _levelClick = new Subject<int>();

        public Observable<int> levelClick { get { return _levelClick; } }

        protected override LevelSelectScreen getScreen(WorldModel world)
        {
            return world.binding.levelSelectScreenPrefab;
        }

        protected override void initScreen()
        {
            currentScreen.levelClick.subscribe(_levelClick.push);
        }

        protected override string screenName { get { return "Level Select"; } }
    }
}
