/*
 * Provides the vehicle behaviour shared by the concrete car types. It wires collision and trigger
 * observables from its rigidbodies, gates player input and hands each physics step to the
 * overridable updatePhysicsInner. For the real player, wheel contacts are collected between steps
 * and published as the touched sprite, and onFixedUpdate fires after each step. init must run once
 * before driving, and it ends with a step that has no input.
 */
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using Assets.Code.Screens;
using Assets.Code.Utils;
using Object = UnityEngine.Object;

namespace Assets.Code {
    public class BaseCar : MonoBehaviour {
        [SerializeField] private Transform centerOfMass = null;
        public Rigidbody2D body;
        public Rigidbody2D leftWheel;
        public Rigidbody2D rightWheel;
        public float maxSpeed = 20;
        public CustomPlayUI customGameUIPrefab;

        public IObservable<Collider2D> finishTrigger;
        public IObservable<Collider2D> coinTrigger;
        public IObservable<Collision2D> collisions;
        private readonly Subject<Unit> _onFixedUpdate = new Subject<Unit>();
        /// <summary>
        /// Holds the sprite of the last surface a wheel touched since the previous step; it is
        /// cleared after each publish.
        /// </summary>
        private Option<Sprite> wheelTouchSprite;
        private bool controlsActive = true;
        private bool wheelPositionsLocked = false;
        private bool realPlayer;

        public CarSprites carSprites { get; private set; }
        public IObservable<Unit> onFixedUpdate => _onFixedUpdate;
        private RxRef<Option<Sprite>> _wheelTouch = new RxRef<Option<Sprite>>(F.none<Sprite>());
        public IRxVal<Option<Sprite>> wheelTouch => _wheelTouch;

        public bool lost { get; protected set; }
        public virtual bool disableCarAudio => false;

        public void updatePhysics(bool accelerate, bool goBack = false, float tilt = 0) {
            // With controls inactive, accelerate and reverse are forced false and tilt to 0, but
            // the physics step still runs.
            updatePhysicsInner(accelerate && controlsActive, goBack && controlsActive, controlsActive ? tilt : 0);
            if (realPlayer) {
                // Publishes none when no wheel touched anything during the step.
                _wheelTouch.value = wheelTouchSprite;
                wheelTouchSprite = F.none<Sprite>();
                _onFixedUpdate.push(Unit._);
            }
        }

        public virtual void updatePhysicsInner(bool accelerate, bool goBack, float tilt) {
        }

        void LateUpdate() {
            if (carSprites) {
                carSprites.lateUpdate(wheelPositionsLocked);
            }
        }

        public virtual void init(bool realPlayer = false) {
            this.realPlayer = realPlayer;
            // centerOfMass is a child transform, and its local position becomes the body's centre
            // of mass.
            body.centerOfMass = centerOfMass.localPosition;

            // Adds a new TriggerEnter2D to each non-kinematic rigidbody so that their trigger
            // streams can be merged below.
            var toCollisionTriggerObs =
                gameObject.GetComponentsInChildren<Rigidbody2D>()
                      .Where(rb => !rb.isKinematic)
                      .Select(b => b.gameObject.AddComponent<TriggerEnter2D>())
                      .Select(c => c.triggerEnter)
                      .ToArray();
            var rigidbodyTriggerObs = joinObs(toCollisionTriggerObs);

            // Coins are reported only while their object is active, so disabled coins are skipped.
            coinTrigger = rigidbodyTriggerObs
                .filter(c => c.gameObject.activeSelf && c.CompareTag("coin"));
            finishTrigger = rigidbodyTriggerObs
                .filter(c => c.CompareTag("finish"));


            var rbs = gameObject.GetComponentsInChildren<Rigidbody2D>().Where(rb => !rb.isKinematic);
            foreach (var rb in rbs) {
                rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            }

            if (carSprites && carSprites.particles) {
                var particles = carSprites.particles;

                particles.enableEmission = false;
                particles.gameObject.SetActive(false);
                // Has to be done at next frame, otherwise rigibody velocity != 0 and particle system starts
                // to spawn smoke at non 0 velocity.
                ASync.NextFrame(this, () => {
                    particles.gameObject.SetActive(true);
                    particles.enableEmission = true;
                    particles.Play();
                });
            }

            // For a non-player car this subject is never fed, so collisions stays silent.
            var collisions = new Subject<Collision2D>();
            this.collisions = collisions;
            if (realPlayer) {
                if (leftWheel) {
                    var collision2DObs = leftWheel.gameObject.EnsureComponent<Collision2DObs>();
                    collision2DObs.collisionEnter.subscribe(collisions.push);
                    collision2DObs.collisionEnterStay.subscribe(onWheelTouch);
                }
                if (rightWheel) {
                    var collision2DObs = rightWheel.gameObject.EnsureComponent<Collision2DObs>();
                    collision2DObs.collisionEnter.subscribe(collisions.push);
                    collision2DObs.collisionEnterStay.subscribe(onWheelTouch);
                }
                var bodyCollisionObs = body.gameObject.EnsureComponent<Collision2DObs>();
                bodyCollisionObs.collisionEnter.subscribe(collisions.push);
            }

            // An initial step with no input lets subclasses set up their starting state, such as a
            // wheel motor lock.
            updatePhysics(false);
        }

        private void onWheelTouch(Collision2D col) {
            if (!col.gameObject) return;
            var sr = col.gameObject.GetComponent<SpriteRenderer>();
            if (!sr) return;
            if (!sr.sprite) return;
            wheelTouchSprite = sr.sprite.some();
        }

        /// <summary>
        /// Folds the streams with join, starting from the first one; an empty array throws on
        /// observables[0].
        /// </summary>
        public static IObservable<A> joinObs<A>(IObservable<A>[] observables) {
            return observables
                .Skip(1)
                .Aggregate(observables[0], (IObservable<A> a, IObservable<A> enter) => a.join(enter));
        }

        public void addSprites(CarSprites carSpritesPrefab) {
            carSprites = Object.Instantiate(carSpritesPrefab);
            carSprites.init(this);
        }

        public void setControlsActive(bool active) {
            controlsActive = active;
        }

        public void lockWheelPositions(bool locked) {
            wheelPositionsLocked = locked;
        }

        public virtual void initCustomUI(CustomPlayUI customUI) {
        }

        public float getCurrentSpeedRatio() {
            // The result is clamped to 0–1. For example, 10 units/s with maxSpeed 20 gives 0.5,
            // and 30 gives 1.
            return Mathf.Clamp01(body.velocity.magnitude / this.maxSpeed);
        }
    }
}
