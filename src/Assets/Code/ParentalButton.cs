/*
 * A numbered button. init shows the number and stores it, and onClick (built in Awake) emits the
 * stored number on each UI click. The number is read at click time, so init may run after Awake.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class ParentalButton : MonoBehaviour {
    [SerializeField] Text label;

    int number;
    public IObservable<int> onClick;

    public void Awake() {
      onClick = gameObject.uiClick().map(_ => number);
    }

    public void init(int number) {
      label.text = number.ToString();
      this.number = number;
    }
  }
}
