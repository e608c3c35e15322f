/*
 * Widens a trail as its object moves faster. Each LateUpdate measures speed from the last
 * position, maps speed over maxMoveSpeed onto the width range (half of maxMoveSpeed gives the
 * midpoint), and eases the width toward that target at changeSpeed. Enabling or disabling resets
 * the width to the minimum.
 */
using UnityEngine;

namespace Assets.Code.Pony
{
    public class PonyTrailSizer : MonoBehaviour
    {
        public TrailRenderer trail;
        public AdvancedInspector.RangeFloat trailWidthRange;

        public float maxMoveSpeed;
        public float changeSpeed;
        
        private Vector3 lastPos;

        public void OnEnable()
        {
            lastPos = transform.position;
            trail.startWidth = trailWidthRange.min;
        }

        public void OnDisable()
        {
            trail.startWidth = trailWidthRange.min;
        }

        public void LateUpdate()
        {
            var pos = transform.position;
            var speed = (pos - lastPos).magnitude / Time.deltaTime;
            lastPos = pos;

            var oldWidth = trail.startWidth;
            trail.startWidth = trail.endWidth = Mathf.Lerp(oldWidth, Mathf.Lerp(trailWidthRange.min, trailWidthRange.max, speed / maxMoveSpeed), Time.deltaTime * changeSpeed); 
        }
    }
}
