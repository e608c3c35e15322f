/*
 * Base for per-car play overlays: says whether the default button is kept and supplies input for
 * each fixed update, which defaults to no gas, no brake and zero tilt.
 */
using UnityEngine;

namespace Assets.Code.Screens
{
    public abstract class CustomPlayUI : MonoBehaviour
    {
        public abstract bool keepDefaultButton { get; }
        public virtual PlayScreen.CarInput fixedUpdateControls()
        {
            return new PlayScreen.CarInput(false, false, 0);
        }
    }
}
