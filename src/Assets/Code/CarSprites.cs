/*
 * Attaches a car's visual prefab to a physics car. init parents it to the car body, optionally
 * swaps the rider material, binds wheel sprites to the physics wheels, spawns cargo, starts custom
 * audio and raises onInitialize. After init, FixedUpdate keeps the cargo on the body pose, and
 * lateUpdate moves the wheel sprites and drives the animator from wheel spin. Without init,
 * rotateWheels sets up wheel sprites on demand and spins them.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code
{
    public class CarSprites : MonoBehaviour {
        public Transform body;
        public Transform leftWheel;
        public Transform rightWheel;
        public Rigidbody2D cargoPrefab;
        public Animator animator;
        public float animatorSpeedRatio;
        public Material customBikerMaterial;
        public CarAudio customAudio;

        [Tooltip("Particles that will be enabled on next frame")]
        public ParticleSystem particles;

        public UnityEngine.Events.UnityEvent onInitialize;

        private Rigidbody2D cargo;
        private BaseCar car;
        private bool hasWheels;
        private WheelSprite leftSprite, rightSprite;

        public float iconScaleFactor = 1;

        public void init(BaseCar car) {
            this.car = car;

            // Swaps the material on every SpriteRenderer found under the car at this point. This
            // object is parented to the body only afterwards.
            if (customBikerMaterial != null) {
                var renderers = car.GetComponentsInChildren<SpriteRenderer>();
                foreach (var renderer in renderers) {
                    renderer.sharedMaterial = customBikerMaterial;
                }
            }

            // Zero local position and rotation make the visuals follow the body exactly.
            transform.parent = car.body.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            // The physics car's wheels decide whether binding happens. When they exist, this
            // prefab's leftWheel and rightWheel fields must be set.
            hasWheels = car.leftWheel != null;
            if (hasWheels) {
                leftSprite = leftWheel.gameObject.EnsureComponent<WheelSprite>();
                rightSprite = rightWheel.gameObject.EnsureComponent<WheelSprite>();
                leftSprite.init(car.leftWheel, car);
                rightSprite.init(car.rightWheel, car);
            }

            if (cargoPrefab != null) {
                // The cargo is a separate, unparented object that starts at the body's pose.
                cargo = Instantiate(cargoPrefab, car.body.transform.position, car.body.transform.rotation);
            }

            if (customAudio) {
                customAudio.init(car);
            }
            onInitialize.Invoke();
        }

        void FixedUpdate() {
            if (cargo != null) {
                // Each physics step, the cargo is moved through the physics engine to the body's
                // pose rather than by setting its transform.
                cargo.MovePosition(car.body.position);
                cargo.MoveRotation(car.body.rotation);
            }
        }

        public void rotateWheels(float ammount) {
            if (animator) {
                // The menu animation always runs at speed 1.
                animator.SetFloat("speed", 1);
            }
            // leftSprite stays null until init or initMenu has run, so the first call sets up
            // wheel sprites lazily. With no wheels both stay null, and the calls below do nothing.
            if (leftSprite == null) initMenu();
            leftSprite?.rotateWheelsInMenu(ammount);
            rightSprite?.rotateWheelsInMenu(ammount);
        }

        private void initMenu() {
            hasWheels = leftWheel != null;
            if (hasWheels) {
                leftSprite = leftWheel.GetComponent<WheelSprite>();
                rightSprite = rightWheel.GetComponent<WheelSprite>();

                // WheelSprite is added only where none exists. initMenu never calls init on these
                // sprites, so only rotateWheelsInMenu is used on them.
                if (leftSprite == null) leftSprite = leftWheel.gameObject.AddComponent<WheelSprite>();
                if (rightSprite == null) rightSprite = rightWheel.gameObject.AddComponent<WheelSprite>();
            }
        }

        public void lateUpdate(bool wheelPositionsLocked) {
            // Skips everything before init.
            if (car == null) return;
            leftSprite?.onLateUpdate(wheelPositionsLocked);
            rightSprite?.onLateUpdate(wheelPositionsLocked);
            if (animator && hasWheels) {
                // Example: an angular velocity of 360 degrees per second with animatorSpeedRatio
                // 0.01 sets the animator speed to 3.6.
                float speed = car.leftWheel.angularVelocity;
                animator.SetFloat("speed", speed * animatorSpeedRatio);
            }
        }
    }
}
