/*
 * Pony variant of Car. Before the base physics step, it picks the jump, run or idle Spine
 * animation from recent wheel contact and forward speed. It also adds a corrective torque whenever
 * the body tilts outside the allowed range. init applies the saved pony skin before the base
 * initialization.
 */
using UnityEngine;
using Assets.Code.Pony;
using Assets.Code.Screens;

namespace Assets.Code {
  class PonyCar : Car {
    [SerializeField] float velocityAnimationScale = 1f;
    [SerializeField] float idleanimationMaxSpeed = 1f;

    [SerializeField] float minRotation = -45;
    [SerializeField] float maxrotation = 45;
    [SerializeField] float rotateBackForce = 50f;

    [Header("Pony stuff")]
    [SerializeField] SkeletonAnimation ponyAnimation;
    [SpineAnimation()] public string runAnimation;
    [SpineAnimation()] public string idleAnimation;
    [SpineAnimation()] public string jumpAnimation;
    
    public override bool disableCarAudio { get { return true; } }

    public override void updatePhysicsInner(bool accelerate, bool goBack, float tilt) {
      var forwardVelocity = calcForwardVelocity();
      // The pony counts as airborne after 0.06 s without a wheel contact.
      var isFlyingHigh = Time.time - lastWheelCollision > .06f;

      if (isFlyingHigh) {
        // Animate jump
        ponyAnimation.timeScale = 1;
        ponyAnimation.AnimationName = jumpAnimation;
      } else {
        // Animate run
        if(Mathf.Abs(forwardVelocity) > idleanimationMaxSpeed | accelerate){
            ponyAnimation.timeScale = forwardVelocity * velocityAnimationScale;
            ponyAnimation.AnimationName = runAnimation;
        }else{
            ponyAnimation.timeScale = 1;
            ponyAnimation.AnimationName = idleAnimation;
        }
      }
      // Disallow flipping
      var rotation = body.transform.localEulerAngles.z;
      // Maps 0..360 to -180..180; for example, 350 becomes -10.
      if (rotation > 180) rotation -= 360;
      if (rotation < minRotation || rotation > maxrotation) {
        var anglesVelocity = -rotateBackForce;
        // Example: rotation 60 > 45 gives torque -50 (clockwise), and rotation -60 gives +50.
        if (rotation < minRotation) anglesVelocity = -anglesVelocity;
        body.AddTorque(anglesVelocity);
      }
      
      base.updatePhysicsInner(accelerate, goBack, tilt);
    }

    public override void init(bool realPlayer = false)
    {
      var skin = PonyCustomizeScreen.ponySkin;
      skin.readPrefs();
      skin.apply(ponyAnimation);

      base.init(realPlayer);
    }
  }
}
