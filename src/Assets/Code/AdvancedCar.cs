/*
 * Drives a jointed car or motorcycle on each physics step and tracks stunts. Collision
 * subscriptions set up in init zero per-part frame counters. updatePhysicsInner, reached through
 * BaseCar.updatePhysics, reads those counters to decide whether the vehicle is airborne or on one
 * wheel, then increments them at the end of the step. The same step sets the wheel hinge motors,
 * applies tilt torque, marks the run lost when the vehicle stays flipped and still, counts flips
 * from the body angle and writes a status readout to the bound UI. initCustomUI has to run before
 * init, because init ends in a physics step that writes to that UI.
 */
using System;
using System.Linq;
using Assets.Code.Advanced;
using Assets.Code.Screens;
using Assets.Code.Utils;
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code {
    public class AdvancedCar : BaseCar {
        [SerializeField] private float wheelSpeed = 1500;
        [SerializeField] private float wheelForce = 50;

        /// <summary>
        /// Holds only the joints whose motor was enabled when init ran, because every step
        /// afterwards rewrites their useMotor flag.
        /// </summary>
        private HingeJoint2D[] hingeJoints;
        private Rigidbody2D[] wheels;

        /// <summary>
        /// For a real player on a motorcycle, this is fed with the force values that
        /// MotorcycleCollision2DForce reports on every rigidbody of the vehicle.
        /// </summary>
        [NonSerialized] public Subject<float> collisionForcesWithTerrain = new Subject<float>();
        [SerializeField] private float cantMoveDelaySeconds = 4;
        [SerializeField] private float movingVelocityThreshold = 3;
        [SerializeField] private bool isMotorcycle = false;
        [SerializeField] private bool disableMotorOnHighSpeed = false;
        [SerializeField] private float tiltStrength = 1;
        [SerializeField] private float maxTiltSpeed = 1;

        /// <summary>
        /// Counts physics steps since any wheel last touched something. Collision callbacks zero it
        /// and the end of each step increments it, so 0 means there was contact during the current
        /// step.
        /// </summary>
        [NonSerialized] public int framesSinceWheelCollision;
        /// <summary>
        /// Counts physics steps since the biker's head hit something outside the vehicle's own
        /// body, wheel and cage layers.
        /// </summary>
        [NonSerialized] public int framesSinceHeadCollision;

        private bool flippedOver;
        private float lastMoveTime;
        /// <summary>
        /// When set, the wheel motors hold the wheels at zero speed until the first accelerate or
        /// reverse input.
        /// </summary>
        [SerializeField] private bool breakAtStart;

        //used for getting flips
        //-1 - ground
        //0 - lower half of circle
        //1 - right
        //2 - upper half of circle
        //3 - left
        private int previousQuadrant = -1;
        private bool backflipStarted = false;
        private bool frontflipStarted = false;
        private bool previousInAir = false;
        public int backflips { get; private set; }
        public int frontflips { get; private set; }
        private enum WheelieState {
            NONE,
            FRONT,
            BACK
        }
        private WheelieState previousWheelie = WheelieState.NONE;

        [SerializeField] private Rigidbody2D bikerHead;
        [SerializeField] private BikerJointSettings jointSettings;
        /// <summary>
        /// Pushes (true, 1) for each completed back flip and (false, 1) for each front flip.
        /// </summary>
        public Subject<Tpl<bool, int>> flipPerformed = new Subject<Tpl<bool, int>>();

        /// <summary>
        /// Starts true and goes false on the first head collision outside the vehicle's own layers;
        /// nothing here sets it back.
        /// </summary>
        public readonly RxRef<bool> perfectRun = new RxRef<bool>(true);

        private AdvancedCarUI uiBinding;
        private int framesSinceWheelLeftCollision;
        private int framesSinceWheelRightCollision;
        private float airStart;
        /// <summary>
        /// Grows by one per grounded step, or by four when the head also collided within the last
        /// two steps; it is reset to zero while airborne.
        /// </summary>
        private int framesOnGround;
        private float wheelieStart;
        private bool startedDriving;

        public override void updatePhysicsInner(bool accelerate, bool goBack, float tilt) {
            var curVeloc = body.velocity.magnitude;
            // Forward drive stops once the vehicle moves rightward faster than maxSpeed; reversing
            // is not limited here.
            if (body.velocity.x > 0 && curVeloc > maxSpeed)
                accelerate = false;

            float speedRatio = 1;
            var speedRatioConstant = 1;
            var ws = -wheelSpeed * speedRatio * speedRatioConstant;
            // Accelerating keeps ws at -wheelSpeed, so with the default the motors get +1500.
            // Reverse alone gives -1500, and no input gives 0 with the motors switched off.
            if (!accelerate && goBack) ws = -ws;
            if (!accelerate && !goBack) ws = 0;

            bool useMotor = accelerate || goBack;

            // startedDriving latches true and is never cleared here, so the start lock lasts only
            // until the first input.
            if (useMotor || !breakAtStart) {
                startedDriving = true;
            }

            if (startedDriving) {
                if (tilt > 0) {
                    // Torque is added only while the spin in the requested direction is below
                    // maxTiltSpeed. Zero tilt falls through to the else branch and adds no torque.
                    if (body.angularVelocity < maxTiltSpeed) {
                        body.AddTorque(tilt * tiltStrength);
                    }
                }
                else {
                    if (body.angularVelocity > -maxTiltSpeed) {
                        body.AddTorque(tilt * tiltStrength);
                    }
                }

                if (jointSettings) {
                    // Tilt beyond ±0.3 leans the biker back or forward; inside that band the pose
                    // returns to normal.
                    if (tilt > 0.3f) {
                        jointSettings.setJointTarget(BikerJointSettings.TargetType.BACK);
                    } else if (tilt < -0.3f) {
                        jointSettings.setJointTarget(BikerJointSettings.TargetType.FORWARD);
                    } else {
                        jointSettings.setJointTarget(BikerJointSettings.TargetType.NORMAL);
                    }
                }
            }

            bool lockMotorOnStart = !startedDriving;

            foreach (var hingeJoint in hingeJoints) {
                var jointMotor = hingeJoint.motor;
                jointMotor.motorSpeed = -ws;
                jointMotor.maxMotorTorque = wheelForce;
                var actualUseMotor = useMotor;
                // Lets a wheel freewheel when it already turns faster than the target motor speed,
                // rather than having the motor hold it down to that speed.
                if (disableMotorOnHighSpeed && hingeJoint.jointSpeed > -ws) {
                    actualUseMotor = false;
                }
                // Before driving starts, the motor is forced on at zero speed, which holds the
                // wheels still like a brake.
                if (lockMotorOnStart) {
                    actualUseMotor = true;
                    jointMotor.motorSpeed = 0;
                }
                // JointMotor2D is a struct, so the modified copy must be assigned back before it
                // takes effect.
                hingeJoint.motor = jointMotor;
                hingeJoint.useMotor = actualUseMotor;
            }

            var angle = body.transform.eulerAngles.z;

            if (!isMotorcycle) {
                // eulerAngles.z lies in 0–360. The car counts as flipped for angles from 90 to 270
                // inclusive, and the motorcycle from 100 to 240.
                flippedOver = !(angle < 90) && !(angle > 270);
            }
            else {
                flippedOver = !(angle < 100) && !(angle > 240);
            }

            if (body.velocity.magnitude >= movingVelocityThreshold) {
                lastMoveTime = Time.time;
            }
            
            // Takes the later of the estimated last wheel contact and the last time speed reached
            // movingVelocityThreshold. Example: wheels free for 300 steps of 0.02 s (6 s ago) and
            // last moving 5 s ago gives 5 s, which is over the default 4 s, so the run is lost.
            if (flippedOver && Time.time - Math.Max(Time.time - framesSinceWheelCollision * Time.fixedDeltaTime, lastMoveTime) > cantMoveDelaySeconds) {
                //won't be able to move
                this.lost = true;
            }

            // Airborne means no wheel contact for at least 3 steps and no head contact for at
            // least 2.
            bool inAir = framesSinceWheelCollision >= 3 && framesSinceHeadCollision >= 2;

            //calculate quadrant
            int quadrant = 0;
            // Each quadrant spans 90 degrees centred on 0, 90, 180 and 270; angles of 315 and
            // above fall back to quadrant 0.
            if (angle < 45) {
                quadrant = 0;
            } else if (angle < 135) {
                quadrant = 1;
            } else if (angle < 225) {
                quadrant = 2;
            } else if (angle < 315) {
                quadrant = 3;
            }

            if (inAir) {
                framesOnGround = 0;
            }
            else {
                framesOnGround++;
                if (framesSinceHeadCollision <= 2) {
                    framesOnGround += 3;
                }
            }
            if (inAir) {
                if (!previousInAir) {
                    airStart = Time.time;
                }
                //check quadrant enter
                if (quadrant == 1) {
                    backflipStarted = true;
                }
                if (quadrant == 3) {
                    frontflipStarted = true;
                }
                if (quadrant == 0) {
                    if (previousQuadrant == 3 && backflipStarted) {
                        backflips ++;
                        flipPerformed.push(F.t(true, 1));
                    }
                    if (previousQuadrant == 1 && frontflipStarted) {
                        frontflips ++;
                        flipPerformed.push(F.t(false, 1));
                    }
                    backflipStarted = false;
                    frontflipStarted = false;
                }
            }

            var inWheelieLeft = framesSinceWheelLeftCollision <= 3;
            var inWheelieRight = framesSinceWheelRightCollision <= 3;

            var wheelie = WheelieState.NONE;
            // Exactly one wheel must have touched within the last 3 steps: left only gives BACK
            // and right only gives FRONT; both or neither leaves NONE.
            if (inWheelieLeft ^ inWheelieRight) {
                //only one of them is considered to be on the ground
                if (inWheelieLeft) {//back wheelie
                    wheelie = WheelieState.BACK;
                } else if (inWheelieRight) {//front wheelie
                    wheelie = WheelieState.FRONT;
                }

                // The timer restarts only on the step a wheelie begins, so it measures how long
                // the current one has lasted.
                if (previousWheelie == WheelieState.NONE) {
                    wheelieStart = Time.time;
                }
            }
            
            previousInAir = inAir;
            previousQuadrant = quadrant;
            previousWheelie = wheelie;
            
            // After more than 20 grounded steps, flip tracking is cleared, overriding the quadrant
            // just stored, so a partial rotation before landing cannot complete a flip later.
            if (!inAir && framesOnGround > 20) {
                previousQuadrant = -1;
                backflipStarted = false;
                frontflipStarted = false;
            }

            uiBinding.text.text = string.Format("In air: {0}\n", inAir) +
                                  string.Format("Back Flips: {0}\n", backflips) +
                                  string.Format("Front Flips: {0}\n", frontflips);
            uiBinding.text.text += string.Format("Back Flip started {0}\n", backflipStarted);
            uiBinding.text.text += string.Format("Front Flip started {0}\n", frontflipStarted);
            uiBinding.text.text += string.Format("Frames on ground {0}\n", framesOnGround);
            // Air time and wheelie time are shown only once they exceed half a second.
            if (inAir && Time.time - airStart> 0.5f)
                uiBinding.text.text += string.Format("Air time: {0}\n", Time.time - airStart);
            if (wheelie != WheelieState.NONE && Time.time - wheelieStart> 0.5f) {
                var wheeliename = wheelie == WheelieState.FRONT? "Front Wheelie" : "Wheelie";
                uiBinding.text.text += string.Format("{0}: {1}\n", wheeliename, Time.time - wheelieStart);
            }
            uiBinding.setTilt(tilt);

            // These are incremented after the readout, so contacts reported by callbacks before
            // the next step reset them to 0.
            framesSinceWheelLeftCollision ++;
            framesSinceWheelRightCollision ++;
            framesSinceWheelCollision ++;
            framesSinceHeadCollision ++;
        }

        public override void init(bool realPlayer = false) {
            // Hinge joints are filtered by useMotor before any step runs, since updatePhysicsInner
            // switches that flag later.
            hingeJoints = gameObject.GetComponentsInChildren<HingeJoint2D>().Where(c => c.useMotor).ToArray();
            
            var allRigidbodies = gameObject.GetComponentsInChildren<Rigidbody2D>();
            wheels = allRigidbodies.Where(b => b.gameObject.layer == Layer.WHEEL || b.gameObject.layer == Layer.ENEMY_WHEEL).ToArray();
            // Any collision enter or stay on a wheel-layer rigidbody, including enemy wheels,
            // resets framesSinceWheelCollision.
            var wheelsObs = joinObs(wheels.Select(b => b.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay).ToArray());
            if (isMotorcycle) {
                if (realPlayer) {
                    foreach (var b in allRigidbodies) {
                        b.gameObject.EnsureComponent<MotorcycleCollision2DForce>().collisionForce
                            .subscribe(collisionForcesWithTerrain.push);
                    }
                    if (bikerHead) {
                        bikerHead.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
                            .subscribe(c => {
                                // Collisions whose object has been destroyed are ignored, and the
                                // vehicle's own body, wheel and cage layers do not count as a head
                                // hit.
                                if (!c.gameObject) return;
                                switch (c.gameObject.layer) {
                                    case Layer.BODY:
                                    case Layer.WHEEL:
                                    case Layer.BIKER_CAGE:
                                        break;
                                    default:
                                        framesSinceHeadCollision = 0;
                                        perfectRun.value = false;
                                        break;
                                }
                            });
                    }
                }
            }

            wheelsObs.subscribe(_ => framesSinceWheelCollision = 0);
            leftWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(_ => framesSinceWheelLeftCollision = 0);
            rightWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(_ => framesSinceWheelRightCollision = 0);

            // Called last, because base.init runs one physics step, and that step needs
            // hingeJoints and the UI binding already in place.
            base.init(realPlayer);
        }

        public override void initCustomUI(CustomPlayUI customUI) {
            uiBinding = customUI.GetComponent<AdvancedCarUI>();
            uiBinding.init(this);
        }
    }
}
