/*
 * Models a fire whose hit points start at lifeTime and are worn down by the cannon. As hp falls,
 * the emission rate of each particle system on it or its children drops. At zero it raises
 * fireExtinguished, disables its trigger colliders, and swaps its looping sound for a one-shot
 * sound.
 */
using System.Linq;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Firefighters
{
    class FirefighterFire : MonoBehaviour
    {
        public UnityEvent fireExtinguished;
        public float lifeTime = 2;

        private float hp;
        private bool finished = false;
        private ParticleData[] particles;
        private ContinuousSoundPlayer sound;
        public SoundInfo extinguishedSound;

        internal void Awake()
        {
            // Records each particle system's starting constant rate so later rates can be scaled
            // from it.
            particles = GetComponentsInChildren<ParticleSystem>().Select(ps =>
            {
                var em = ps.emission;
                var rate = em.rate;
                var startRate = rate.constantMax;
                return new ParticleData(em, rate, startRate);
            }).ToArray();

            // The cannon only accepts colliders carrying this tag.
            gameObject.tag = "fire";
            hp = lifeTime;
        }

        internal void Start()
        {
            sound = GetComponent<ContinuousSoundPlayer>();
            if (sound) sound.play();
        }

        public void takeDamage(float ammount)
        {
            // Once out, further damage changes nothing, not even the particle rates.
            if (finished) return;
            
            hp -= ammount;
            if (hp <= 0)
            {
                finished = true;
                if (fireExtinguished != null)
                {
                    fireExtinguished.Invoke();
                }

                foreach (var collider in GetComponents<Collider2D>())
                {
                    if (collider.isTrigger) collider.enabled = false;
                }
                
                if (sound) sound.stop();
                if (extinguishedSound) extinguishedSound.play(1f);
            }

            for (var j = 0; j < particles.Length; j++)
            {
                var particle = particles[j];
                // Rate falls linearly from the start rate at full hp toward a tenth of it, then
                // drops to zero: with lifeTime 2, startRate 50 and hp 1 it is 27.5.
                var value = Mathf.Lerp(particle.startRate * 0.1f, particle.startRate, hp / lifeTime);
                if (hp <= 0) value = 0;

                particle.rate.constantMax = value;
                // MinMaxCurve is a struct, so the edited copy has to be assigned back to take
                // effect.
                particle.em.rate = particle.rate;
            }
        }

        class ParticleData
        {
            public ParticleSystem.EmissionModule em;
            public ParticleSystem.MinMaxCurve rate;
            public float startRate;

            public ParticleData(ParticleSystem.EmissionModule em, ParticleSystem.MinMaxCurve rate, float startRate)
            {
                this.em = em;
                this.rate = rate;
                this.startRate = startRate;
            }
        }
    }
}
