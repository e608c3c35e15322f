/*
 * On awake, hides the button image and disables its click forwarder; the logo sprites are only
 * held here.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Components;
using UnityEngine.UI;

namespace Assets.Code
{
  public class GiftizButton : MonoBehaviour
  {
    public UIClickForwarder button;
    public Image image;
    public Sprite logoNaked;
    public Sprite logoBadge;
    public Sprite logoWarning;

    void Awake()
    {
      image.enabled = false;
      button.enabled = false;
    }
  }

}
