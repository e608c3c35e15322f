/*
 * Re-publishes Unity's OnMouseDown message as a Unit event on onMouseDown, so other code can
 * subscribe to clicks on this object's collider.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Vendor.LORVARELLib.Components.Forwarders
{
    public class OnMouseDownForwarder : MonoBehaviour
    {
        public IObservable<Unit> onMouseDown { get { return _onMouseDown; } }
        private readonly Subject<Unit> _onMouseDown = new Subject<Unit>();

        void OnMouseDown() {
            _onMouseDown.push(F.unit);
        }
    }
}
