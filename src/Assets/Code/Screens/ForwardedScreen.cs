/*
 * Base for screens built for one world: the public init stores the world model and then calls the
 * overridable init, so subclasses can already read world there.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens
{
    public class ForwardedScreen : MonoBehaviour
    {
        protected Models.WorldModel world;

        protected virtual void init()
        {
        }

        public void init(Models.WorldModel world)
        {
            this.world = world;

            init();
        }

    }
}
