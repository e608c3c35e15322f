/*
 * Exposes the Inspector-assigned spinner Image of this overlay as read-only.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ObroViaBlockUI : MonoBehaviour {
  [SerializeField] Image _spinner;
  public Image spinner { get { return _spinner; } }
}
