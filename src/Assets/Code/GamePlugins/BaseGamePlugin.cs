/*
 * Base for gameplay plugins, each set up with the world and play screen.
 */
using Assets.Code.Models;
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code.GamePlugins
{
    public abstract class BaseGamePlugin : MonoBehaviour
    {
        public abstract void init(WorldBinding world, PlayScreen playScreen);
    }
}
