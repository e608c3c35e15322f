/*
 * Drives a boat-like vehicle that pushes itself forward while upright. Each step it cuts or scales
 * forward drive near maxSpeed and applies motor force at the motor trigger only while that trigger
 * reports contact. It adds a separate rightward force when not spinning fast and keeps the motor
 * particles level. When it stays flipped without moving for cantMoveDelaySeconds, it tweens its
 * rotation back to upright.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Utils;
using UnityEngine;
using DG.Tweening;

namespace Assets.Code {
    class BoatCar : BaseCar {
        [SerializeField] private Trigger2DStay motorTrigger = null;
        [SerializeField] private float forceRight = 100;
        [SerializeField] private float motorForce = 100;
        [SerializeField] private bool smoothMaxSpeed = false;
        [SerializeField] private float smoothMaxSpeedWindow = 5;
        [SerializeField] private float rotationThreshold = 80;
        [SerializeField] private float cantMoveDelaySeconds = 4;
        [SerializeField] private float movingVelocityThreshold = 5;
        [SerializeField] private ParticleSystem motorParticles = null;
        [SerializeField] private Transform particlesParent = null;

        private bool flippedOver;
        private float lastMoveTime;
        /// <summary>
        /// Holds the last time the boat was upright, or the time a flip-back was last started.
        /// </summary>
        private float lastOK;

        public override void updatePhysicsInner(bool accelerate, bool backwards, float tilt) {
            var curVeloc = body.velocity.magnitude;
            if (body.velocity.x > 0 && curVeloc > maxSpeed) 
                accelerate = false;

            float speedRatio = 1;

            if (accelerate && smoothMaxSpeed) {
                float startingPoint = maxSpeed - smoothMaxSpeedWindow;
                if (curVeloc > startingPoint) {
                    // Drive fades linearly over the last smoothMaxSpeedWindow below maxSpeed. For
                    // example, maxSpeed 20 and window 5 start the fade at 15, and a speed of 17.5
                    // gives a ratio of 0.5.
                    speedRatio = Mathf.Lerp(1, 0, (curVeloc - startingPoint) / smoothMaxSpeedWindow);
                }
            }

            //check if it is flipped over
            var angle = body.transform.eulerAngles.z;
            flippedOver = !(angle < 90) && !(angle > 270);

            //add engine force
            if (accelerate && motorTrigger.triggerActive && !flippedOver) {
                Vector2 vector = motorTrigger.transform.TransformDirection(Vector3.right);
                vector.Normalize(); //be careful with TransformDirection, not sure if it normalizes
                body.AddForceAtPosition(vector * (motorForce * speedRatio), motorTrigger.transform.position);
                // Motor particles emit only on steps where the motor force is applied.
                motorParticles.enableEmission = true;
            }
            else {
                motorParticles.enableEmission = false;
            }

            // Detach particle system from flipping over.
            var particleEulers = particlesParent.eulerAngles;
            particleEulers.z = 0;
            particlesParent.eulerAngles = particleEulers;

            //check if need to add force right
            bool waitForLand = (Mathf.Abs(body.angularVelocity) > rotationThreshold);

            if (accelerate && !flippedOver && !waitForLand) {
                body.AddForce(new Vector2(forceRight * speedRatio, 0));
            }

            if (body.velocity.magnitude >= movingVelocityThreshold) {
                lastMoveTime = Time.time;
            }
            if (!flippedOver) {
                lastOK = Time.time;
            } else {
                // Waits until cantMoveDelaySeconds have passed since the later of being upright
                // and last moving, then tweens rotation from body.rotation % 360 to 0 over one
                // second. Resetting lastOK keeps the tween from restarting every step for another
                // full delay.
                if ((Time.time - Mathf.Max(lastOK, lastMoveTime)) > cantMoveDelaySeconds) {
                    lastOK = Time.time;
                    //flipped over and for many seconds hasn't moved - flip back again
                    DOTween.To(() => body.rotation % 360, f => body.MoveRotation(f), 0, 1);
                }
            }
        }

        public override void init(bool realPlayer = false) {
            // Set before base.init, because its initial step already compares the time against
            // lastOK.
            lastOK = Time.time;
            base.init(realPlayer);
        }
    }
}
