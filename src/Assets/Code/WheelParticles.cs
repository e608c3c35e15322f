/*
 * Emits mud from a wheel while it touches any layer in layerMask. Collisions set doMud, and each
 * physics step applies it to the emission, sets the rate from the joint speed, and clears it.
 * Emission therefore stops one step after contact ends.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code {
   class WheelParticles : MonoBehaviour {
    public float emmisionRate = 1f;
    public HingeJoint2D wheelJoint;
    public ParticleSystem mudParticles;
    public LayerMask layerMask;
    bool doMud;

    // Use this for initialization
    public void Start() {
      wheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(onCollision);
    }

    void onCollision(Collision2D col) {
      // Shift binds tighter than &, so this tests the collider's layer bit in the mask.
      if ((1 << col.gameObject.layer & layerMask) == 0) return;
      doMud = true;
    }
	
    public void FixedUpdate() {
      mudParticles.enableEmission = doMud;
      // Example: a joint speed of -300 with rate 1 gives 300.
      mudParticles.emissionRate = Mathf.Abs(wheelJoint.jointSpeed) * emmisionRate;
      doMud = false;
    }
  }
}
