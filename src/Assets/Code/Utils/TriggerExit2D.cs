/*
 * Forwards the engine's OnTriggerExit2D messages of this object to triggerExit subscribers.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
    public class TriggerExit2D : MonoBehaviour {
        public IObservable<Collider2D> triggerExit => _triggerExit ?? (_triggerExit = new Subject<Collider2D>());

        private Subject<Collider2D> _triggerExit;

        internal void OnTriggerExit2D(Collider2D other) {
            _triggerExit?.push(other);
        }
    }
}
