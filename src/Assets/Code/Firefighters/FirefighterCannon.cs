/*
 * Aims a water cannon at colliders tagged "fire" that touch the triggers on a given rigidbody's
 * object, and damages the current one while the cannon is on. init must run first. It stores the
 * body, subscribes to that object's trigger-enter and trigger-exit streams through filter, and
 * switches the cannon off. Until init runs, FixedUpdate does nothing. Entered colliders go into a
 * list, refreshColliders picks the target from it, and FixedUpdate drops dead targets, turns
 * toward the live one and damages it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Firefighters
{
    class FirefighterCannon: MonoBehaviour
    {
        public ParticleSystem waterParticles;

        public ContinuousSoundPlayer sound;

        public bool hasTarget { get; private set; }

        public Collider2D activeTarget { get; private set; }

        public bool cannonEnabled { get; private set; }

        private Rigidbody2D body;
        /// <summary>
        /// Fire colliders still inside the body's triggers, in order of entry; the first one
        /// becomes the target whenever a new target is needed.
        /// </summary>
        private List<Collider2D> activeColliders;
        private ParticleSystem.EmissionModule emmision;

        /// <summary>
        /// Uses a ContinuousSoundPlayer on this same object when none was assigned.
        /// </summary>
        internal void Start()
        {
            if (!sound)
            {
                sound = GetComponent<ContinuousSoundPlayer>();
            }
        }

        public void init(Rigidbody2D body)
        {
            this.body = body;
            if (waterParticles)
            {
                emmision = waterParticles.emission;
            }
            
            activeColliders = new List<Collider2D>();
            body.gameObject.EnsureComponent<TriggerEnter2D>()
                .triggerEnter
                .filter(filter)
                .subscribe(c =>
                {
                    activeColliders.Add(c);
                    refreshColliders();
                });

            body.gameObject.EnsureComponent<TriggerExit2D>()
                .triggerExit
                .filter(filter)
                .subscribe(c =>
                {
                    if (activeColliders.Contains(c))
                    {
                        activeColliders.Remove(c);
                        refreshColliders();
                    }
                });
            
            enableCannon(false);
        }

        private void refreshColliders()
        {
            // Keeps the current target while it is still listed; otherwise takes the
            // earliest-entered collider left, or clears hasTarget when the list is empty.
            if (activeTarget == null || !activeColliders.Contains(activeTarget))
            {
                if (activeColliders.Contains(activeTarget))
                {
                    activeColliders.Remove(activeTarget);
                }
                
                activeTarget = null;
                hasTarget = false;
                if (activeColliders.Count > 0)
                {
                    activeTarget = activeColliders.First();
                    hasTarget = true;
                }
            }
            
        }

        private bool filter(Collider2D collider)
        {
            return collider.CompareTag("fire");
        }

        public void enableCannon(bool enable)
        {
            if (waterParticles)
            {
                emmision.enabled = enable;
            }

            cannonEnabled = enable;
            
            if (sound)
            {
                if (enable) sound.play();
                else sound.stop();
            }
        }

        internal void FixedUpdate()
        {
            if (!body) return;

            var angle = body.transform.rotation.eulerAngles.z + 10;
            if (hasTarget)
            {
                // A destroyed target compares as null, and FirefighterFire disables its trigger
                // colliders when it goes out, so either way the target is dropped and another is
                // picked.
                if (!activeTarget || !activeTarget.enabled)
                {
                    if (activeColliders.Contains(activeTarget))
                    {
                        activeColliders.Remove(activeTarget);
                    }
                    
                    activeTarget = null;
                    hasTarget = false;
                    refreshColliders();
                }
                if (activeTarget)
                {
                    var diff = activeTarget.transform.position - transform.position;
                    // Raising the aim by a fifth of the distance points above the fire: a diff of
                    // (10, 0) becomes (10, 2), about 11.3 degrees.
                    diff.y += diff.magnitude * 0.2f;
                    angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                    if (cannonEnabled)
                    {
                        // Damage is seconds of spraying, so a fire with lifeTime 2 goes out after
                        // two seconds on target.
                        activeTarget.GetComponent<FirefighterFire>().takeDamage(Time.fixedDeltaTime);
                    }

                }
            }


            // Eases toward the wanted angle. With a 0.02 s step the factor is 0.2, so each step
            // closes a fifth of the remaining turn. With no target, the wanted angle is the body's
            // rotation plus 10 degrees.
            transform.rotation = Quaternion.Slerp(transform.rotation, 
                Quaternion.Euler(0, 0, angle), Time.fixedDeltaTime * 10);
        }
    }
}
