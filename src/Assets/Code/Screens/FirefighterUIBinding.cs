/*
 * Play overlay that keeps the default button and exposes monkey and water click forwarders;
 * setMonkeyActive fires the monkeyOn or monkeyOff events set in the inspector, but only when the
 * state changes.
 */
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Screens
{
    public class FirefighterUIBinding : CustomPlayUI
    {
        public UIClickForwarder monkey, water;
        public UnityEvent monkeyOn, monkeyOff;

        public override bool keepDefaultButton { get { return true; } }

        /// <summary>
        /// This starts as true, so a first setMonkeyActive(true) fires nothing and the first false
        /// fires monkeyOff.
        /// </summary>
        bool previousActive = true;

        public void setMonkeyActive(bool active)
        {
            if(active == previousActive) return;
            previousActive = active;

            if (active)
            {
                monkeyOn.Invoke();
            }
            else
            {
                monkeyOff.Invoke();
            }
        }

    }
}
