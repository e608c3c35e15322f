/*
 * Like WheelParticles, but also moves the emitter to the latest contact point and turns it to
 * follow the contact normal. It picks a forward or backward local pose from the wheel's spin
 * direction. Collisions store the first contact and set doMud; FixedUpdate consumes and clears it.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code {
  class WheelParticlesAdvanced : MonoBehaviour {
    public float emmisionRate = 1f;
    public float speedRate = 1f;

    public HingeJoint2D wheelJoint;
    public ParticleSystem mudParticles;
    public LayerMask layerMask;
    public Vector3 rotationForward;
    public Vector3 rotationBack;
    public Vector3 posForward;
    public Vector3 posBack;
    public Transform particlesParent;
    public Transform particlesInner;
    private ParticleSystem.EmissionModule emission;

    bool doMud;
    ContactPoint2D contact;

    // Use this for initialization
    public void Start() {
      wheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(onCollision);
      // The emission module is cached so FixedUpdate can toggle it and set its rate.
      emission = mudParticles.emission;
    }

    void onCollision(Collision2D col) {
      if ((1 << col.gameObject.layer & layerMask) == 0) return;
      // Only the first contact point is kept, and a later collision in the same step overwrites
      // it.
      contact = col.contacts[0];
      doMud = true;
    }
	
    public void FixedUpdate() {
      // Enable / disable
      emission.enabled = doMud;

      // Without contact, the emitter is only switched off and its placement is left unchanged.
      if (!doMud) {
        return;
      }

      // Dynamically change velocity and emission
      float speed = wheelJoint.jointSpeed;
      emission.rate = new ParticleSystem.MinMaxCurve(Mathf.Abs(speed) * emmisionRate);
      mudParticles.startSpeed = Mathf.Abs(speed) * speedRate;

      // Adjust position after parent wheel
      particlesParent.position = new Vector3(contact.point.x, contact.point.y, transform.position.z);
      // Subtracting 90 points the emitter's local up along the normal; for example, normal (0,1)
      // gives 90-90 = 0.
      particlesParent.rotation = Quaternion.Euler(0, 0, (Mathf.Atan2(contact.normal.y, contact.normal.x) * Mathf.Rad2Deg) - 90);
      // Adjust particles rotation and position depending if tire going forward or backward
      particlesInner.localEulerAngles = speed > 0 ? rotationForward : rotationBack;
      particlesInner.localPosition = speed > 0 ? posForward : posBack;

      doMud = false;
    }
  }
}
