/*
 * Republishes 2D collision callbacks as observables: collisionEnter carries only entries, while
 * collisionEnterStay carries entries and every stay callback.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
    class Collision2DObs : MonoBehaviour {
        public IObservable<Collision2D> collisionEnterStay =>
            _collisionEnterStay ?? (_collisionEnterStay = new Subject<Collision2D>());

        public IObservable<Collision2D> collisionEnter =>
            _collisionEnter ?? (_collisionEnter = new Subject<Collision2D>());
        
        /// <summary>
        /// Created on first access to the matching property, so nothing is pushed until something
        /// asks for the stream.
        /// </summary>
        private Subject<Collision2D> _collisionEnterStay;
        private Subject<Collision2D> _collisionEnter;

        internal void OnCollisionEnter2D(Collision2D collision) {
            _collisionEnter?.push(collision);
            _collisionEnterStay?.push(collision);
        }

        internal void OnCollisionStay2D(Collision2D collision) {
            _collisionEnterStay?.push(collision);
        }
    }
}
