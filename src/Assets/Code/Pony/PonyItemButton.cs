/*
 * Unity button showing one pony customization item as a tinted Spine atlas icon, with overlays for
 * the equipped state and for free or premium locks, plus an optional sparkle effect.
 */
using Assets.Code.Screens;
using Assets.Code.Spine;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Pony
{
    public class PonyItemButton : MonoBehaviour
    {
        public SpineAtlasRenderer atlasRenderer;

        public GameObject equippedImage;
        public GameObject getFreeImage;
        public GameObject getPremiumImage;
        public ParticleSystem sparkles;

        public enum LockType
        {
            UNLOCKED,
            GET_FREE,
            GET_PREMIUM
        }
        
        private PonyCustomizeScreen.ItemWithColor _item;
        public PonyCustomizeScreen.ItemWithColor item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                // Clearing the item blanks the icon and hides both lock overlays; setting an item
                // updates only the icon, so callers set the lock type separately.
                if (_item == null)
                {
                    atlasRenderer.setAtlasRegion(string.Empty);
                    setLockType(LockType.UNLOCKED);
                }
                else
                {
                    atlasRenderer.setAtlasRegion(_item.item.atlasRegion);
                    atlasRenderer.set2Colors(_item.colorData.colorDark, _item.colorData.colorLight);
                    atlasRenderer.setMaterialPrototype(_item.colorData.material);
                    // Icon scale is 20 times the item's iconScale, so 1.5 gives a uniform scale of
                    // 30.
                    atlasRenderer.transform.localScale = Vector3.one * 20 * _item.item.iconScale;
                }
            }
        }
        
        public void setEquipped(bool equiped)
        {
            equippedImage.SetActive(equiped);
        }

        /// <summary>
        /// UNLOCKED hides both lock images; each other value shows only its own image.
        /// </summary>
        public void setLockType(LockType lockType)
        {
            getFreeImage.SetActive(lockType == LockType.GET_FREE);
            getPremiumImage.SetActive(lockType == LockType.GET_PREMIUM);
        }

        public void sparkle()
        {
            // The Unity null check lets a button without a particle system skip the effect.
            if (sparkles) sparkles.Play();
        }
    }
}
