/*
 * triggerActive is true while any collider overlaps this trigger: from its OnTriggerEnter2D (or
 * OnTriggerStay2D) until its OnTriggerExit2D.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
    public class Trigger2DStay : MonoBehaviour {
        private readonly HashSet<Collider2D> inside = new HashSet<Collider2D>();

        public bool triggerActive => inside.Count > 0;

        internal void OnTriggerEnter2D(Collider2D other) { inside.Add(other); }

        internal void OnTriggerStay2D(Collider2D other) { inside.Add(other); }

        internal void OnTriggerExit2D(Collider2D other) { inside.Remove(other); }
    }
}
