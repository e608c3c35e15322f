/*
 * On level load, gives each FirefighterFire found in the scene this shared extinguish sound unless
 * it already has one.
 */
using Assets.Code.Models;
using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code.Firefighters
{
    public class FirefightersOnLoad : MonoBehaviour, IOnLevelLoad
    {
        public SoundInfo extinguishedSound; 
        
        public void run()
        {
            var fires = FindObjectsOfType<FirefighterFire>();
            foreach (var fire in fires)
            {
                if (!fire.extinguishedSound)
                {
                    fire.extinguishedSound = extinguishedSound;
                }
            }
        }
    }
}
