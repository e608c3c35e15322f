/*
 * Forwards the engine's OnTriggerEnter2D messages of this object to triggerEnter subscribers.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
    public class TriggerEnter2D : MonoBehaviour {
        public IObservable<Collider2D> triggerEnter => _triggerEnter ?? (_triggerEnter = new Subject<Collider2D>());

        private Subject<Collider2D> _triggerEnter;

        internal void OnTriggerEnter2D(Collider2D other) {
            _triggerEnter?.push(other);
        }
    }
}
