/*
 * Screen that holds a raw image and is left out of screen history.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class LoadingScreen : Screen
    {
        public RawImage image;

        public override bool recordInHistory
        {
            get
            {
                return false;
            }
        }
    }
}
