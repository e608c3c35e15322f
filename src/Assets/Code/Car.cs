/*
 * Drives a 2D physics vehicle on each physics step from the accelerate input. It scales a target
 * wheel speed by optional smoothing factors and writes it into the motors of the wheel and hinge
 * joints gathered in init. It then pushes the body forward and sets lost when the car is flipped
 * and has been idle too long. init must run before updatePhysicsInner, because it fills the joint
 * and wheel arrays and subscribes the collision streams that keep lastWheelCollision,
 * lastWheelLeftCollision and doMud current; each step reads those values and clears doMud after
 * use.
 */
using System;
using System.Linq;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using Assets.Code.Screens;
using System.Xml.Serialization;
using Assets.Code.Utils;

namespace Assets.Code {
  class Car : BaseCar {
    /// <summary>
    /// Wheel joints that had their motor enabled when init ran; they receive the negated wheel
    /// speed.
    /// </summary>
    WheelJoint2D[] wheelJoints;
    HingeJoint2D[] hingeJoints;
    SliderJoint2D[] sliders;
    Rigidbody2D[] wheels;
    /// <summary>
    /// Set in init to the last motorised hinge whose lowercased object name contains "left"; its
    /// contacts drive front-wheel tracking and mud.
    /// </summary>
    HingeJoint2D leftWheelJoint;
    
    [NonSerialized]
    public float lastWheelCollision;
    /// <summary>
    /// Only updated when lowerSpeedWhenFrontWheelNotTouching was on at init.
    /// </summary>
    float lastWheelLeftCollision;
    bool flippedOver;
    float lastMoveTime;
    /// <summary>
    /// Set by a terrain contact on the left wheel, then consumed and cleared at the end of each
    /// motorcycle step.
    /// </summary>
    bool doMud;
    ParticleSystem mudParticles;
    
    /// <summary>
    /// The accelerate value from the previous step; when it is unchanged and no per-step option is
    /// on, the motors are not rewritten.
    /// </summary>
    bool lastState = true;
    public float wheelSpeed = 1500;
    public float wheelForce = 50f;
    public float forceRight = 100f;
    public float rotationForce = 0f;
    bool smoothMaxSpeedOn { get { return smoothMaxSpeed; } }
    [SerializeField] bool smoothMaxSpeed = false;
    [AdvancedInspector.Inspect("smoothMaxSpeedOn")]
    [SerializeField] float smoothMaxSpeedWindow = 5f;
    /// <summary>
    /// Republishes the forces reported by MotorcycleCollision2DForce components; wired only for
    /// real-player motorcycles.
    /// </summary>
    [NonSerialized] public Subject<float> collisionForcesWithTerrain = new Subject<float>();
     
    [SerializeField] float cantMoveDelaySeconds = 4;
    /// <summary>
    /// Speed at or above which the car counts as moving and lastMoveTime is refreshed.
    /// </summary>
    [SerializeField] float movingVelocityThreshold = 3;
    [SerializeField] bool isMotorcycle = false;

    // Speedup
    [SerializeField] bool smoothSpeedup = false;
    bool smoothSpeedupOn { get { return smoothSpeedup; } }
    [AdvancedInspector.Inspect("smoothSpeedupOn")]
    [SerializeField] float smoothSpeedupThreshold = 0;
    [AdvancedInspector.Inspect("smoothSpeedupOn")]
    [SerializeField] float smoothSpeedupRatio = .1f;

    // Motor flaws
    [SerializeField] bool disableMotorOnHighSpeed = false;
    [SerializeField] bool lowerSpeedWhenFrontWheelNotTouching = false;
    bool lowerSpeedOn { get { return lowerSpeedWhenFrontWheelNotTouching; } }    
    [AdvancedInspector.Inspect("lowerSpeedOn")]
    [SerializeField] float lowerSpeedDelay = .1f;
    [AdvancedInspector.Inspect("lowerSpeedOn")]
    [SerializeField] float lowerSpeedAngularVelocityThreshold = 20;
    [AdvancedInspector.Inspect("lowerSpeedOn")]
    [SerializeField] float lowerSpeedRatio = .5f;

    // Common
    [Header("Stop when button is released")]
    [SerializeField] bool brakeWhenReleased = false;
    bool brakeWhenReleasedOn { get { return brakeWhenReleased; } }    
    [SerializeField, AdvancedInspector.Inspect("brakeWhenReleasedOn")] float brakeWheelForce = 50f;

    /// <summary>
    /// Runs once per physics step; the motor, force and lost checks below all use the velocities
    /// sampled here at the start.
    /// </summary>
    public override void updatePhysicsInner(bool accelerate, bool goBack, float tilt) {
      var velocityMagnitude = body.velocity.magnitude;
      var forwardVelocity = calcForwardVelocity();
      var angularVelocity = body.angularVelocity;
      // Braking replaces acceleration only when the button is up and brakeWhenReleased is set.
      var doBrake = !accelerate && brakeWhenReleased;

      // Prevent from falling back if goes backwards with vertical flip
      if (body.velocity.x > 0 && velocityMagnitude > maxSpeed)
        accelerate = false;

      // speedMultiply scales both the motor speed and the forward push, while the front-wheel
      // factor scales only the motor speed.
      var speedMultiply = 1f;
      var speedMultiplyWhenMissingFrontWheel = 1f;
      if (accelerate && smoothMaxSpeed) {
        var upTo = maxSpeed - smoothMaxSpeedWindow;
        if (velocityMagnitude > upTo) {
          // Example: maxSpeed 20 and window 5 give upTo 15; at speed 17.5 the factor is
          // Lerp(1,0,0.5)=0.5, and at 20 or above it is clamped to 0.
          speedMultiply = Mathf.Lerp(1f, 0, (velocityMagnitude - upTo) / smoothMaxSpeedWindow);
        }
      }

      if (accelerate && smoothSpeedup) {
        if (forwardVelocity < smoothSpeedupThreshold) {
          // Example: threshold 10, ratio 0.1, forward velocity 5 give Lerp(0.1,1,0.5)=0.55;
          // negative forward velocity clamps to 0.1. Min keeps the lower of this and the max-speed
          // factor.
          speedMultiply = Math.Min(speedMultiply,
            Mathf.Lerp(smoothSpeedupRatio, 1, forwardVelocity/smoothSpeedupThreshold));
        }
      }

      // Messed up wheel motors. When vertically flipped, the less the front wheel
      // touches the ground, the slower the wheels spin.
      if (lowerSpeedWhenFrontWheelNotTouching) {
        // The front wheel counts as airborne when it has had no contact for lowerSpeedDelay and
        // the body spins counterclockwise faster than the threshold.
        if (Time.time - lastWheelLeftCollision > lowerSpeedDelay &&
            angularVelocity > lowerSpeedAngularVelocityThreshold) {
          speedMultiplyWhenMissingFrontWheel = Math.Min(speedMultiplyWhenMissingFrontWheel, lowerSpeedRatio);
        }
      }

      // Joint motors take a negative speed to drive forward; zero when not accelerating.
      var _wheelSpeed = accelerate ? -wheelSpeed * speedMultiply * speedMultiplyWhenMissingFrontWheel : 0;
      var _wheelForce = wheelForce;
      var speedUp = accelerate;
      // Braking holds the wheels at zero speed with brakeWheelForce torque, and the motor must
      // stay enabled for that hold to act.
      if (doBrake) {
        _wheelSpeed = 0;
        _wheelForce = brakeWheelForce;
        speedUp = true;
      }

      // Apply physical force
      if (!(lastState == accelerate && !smoothMaxSpeed && !smoothSpeedup && !disableMotorOnHighSpeed) || brakeWhenReleased) {
        for (int i = 0; i < wheelJoints.Length; i++) {
          var wheelJoint = wheelJoints[i];
          var motor = wheelJoint.motor;
          motor.motorSpeed = _wheelSpeed;
          motor.maxMotorTorque = _wheelForce;
          wheelJoint.motor = motor;

          bool speedItUp = speedUp;
          // Example: a target of -1500 with jointSpeed -1600 means the wheel already spins faster
          // forward than the target, so the motor is switched off rather than braking it.
          if (!doBrake && disableMotorOnHighSpeed && wheelJoint.jointSpeed < _wheelSpeed) {
             speedItUp = false;
          }
          wheelJoint.useMotor = speedItUp;
        }

        for (int i = 0; i < hingeJoints.Length; i++) {
          var hingeJoint = hingeJoints[i];
          var motor = hingeJoint.motor;
          // Hinge motors use the opposite sign, so the cutoff check below is mirrored.
          motor.motorSpeed = -_wheelSpeed;
          motor.maxMotorTorque = _wheelForce;
          hingeJoint.motor = motor;

          var speedItUp = speedUp;
          if (!doBrake && disableMotorOnHighSpeed && hingeJoint.jointSpeed > -_wheelSpeed) {
             speedItUp = false;
          }
          hingeJoint.useMotor = speedItUp;
        }
      }

      // Slider motors are switched off on every step after their speed is set from the current
      // translation.
      for (int i = 0; i < sliders.Length; i++) {
        var slider = sliders[i];
        var motor = slider.motor;
        motor.maxMotorTorque = 100f;
        motor.motorSpeed = slider.jointTranslation * 100;
        slider.motor = motor;
        slider.useMotor = false;
      }
      var rotation = body.transform.eulerAngles.z;
      if (!isMotorcycle) {
        // eulerAngles.z is in 0..360; a car counts as upright below 90 or above 270, so for
        // example 120 is flipped. Motorcycles use the wider limits of 100 and 240.
        flippedOver = !(rotation < 90 || rotation > 270);
      } else {
        flippedOver = !(rotation < 100 || rotation > 240);
      }

      if (accelerate) {
        if (!flippedOver) {
          // The forward push applies only while upright and ignores the front-wheel factor.
          body.AddForce(new Vector2(forceRight * speedMultiply, 0));
          // Torque is added only when its sign differs from the current spin, including when the
          // car is not spinning, because Math.Sign(0) is 0.
          if (!Mathf.Approximately(rotationForce, 0) &&
              Math.Sign(rotationForce) != Math.Sign(angularVelocity)) {
            body.AddTorque(rotationForce);
          }
        }
      }

      if (body.velocity.magnitude >= movingVelocityThreshold) {
        lastMoveTime = Time.time;
      }

      // Example: with a delay of 4, last wheel contact at 10, last move at 12 and time 16.5, the
      // car is flipped and idle for 4.5 > 4, so it is lost.
      if (flippedOver && Time.time - Math.Max(lastWheelCollision, lastMoveTime) > cantMoveDelaySeconds) {
        lost = true;
      }

      if (isMotorcycle && mudParticles != null) {
        // Emission follows the left wheel contact from the collision callbacks; the rate is joint
        // speed / 5, so 500 gives 100.
        mudParticles.enableEmission = doMud;
        mudParticles.emissionRate = Mathf.Abs(leftWheelJoint.jointSpeed) / 5;
        doMud = false;
      }
      lastState = accelerate;
    }

    /// <summary>
    /// Velocity component along the body's local right axis; negative when the car rolls backwards
    /// relative to its facing.
    /// </summary>
    protected float calcForwardVelocity() {
      return Vector3.Dot(body.transform.right.normalized, body.velocity);
    }

    /// <summary>
    /// Collects the motorised joints and wheel bodies, subscribes the collision streams, and seeds
    /// the timestamps before handing over to the base init.
    /// </summary>
    public override void init(bool realPlayer = false) {
      // Find components
      wheelJoints = (
        from c in gameObject.GetComponentsInChildren<WheelJoint2D>()
        where c.useMotor
        select c
      ).ToArray();
      // Hinges qualify only with an enabled motor and an object name containing lowercase "wheel";
      // the match is case-sensitive.
      hingeJoints = (
        from c in gameObject.GetComponentsInChildren<HingeJoint2D>()
        where c.useMotor && c.gameObject.name.Contains("wheel")
        select c
      ).ToArray();
      // The loop leaves the last "left" match in leftWheelJoint; names containing "right" are
      // matched but not stored.
      foreach (var hingeJoint in hingeJoints) {
        var name = hingeJoint.gameObject.name.ToLower();
        if (name.Contains("left")) {
          leftWheelJoint = hingeJoint;
        } else if (name.Contains("right")) {
        }
      }
      sliders = (
        from c in gameObject.GetComponentsInChildren<SliderJoint2D>()
        where c.useMotor
        select c
      ).ToArray();
      var rigids = gameObject.GetComponentsInChildren<Rigidbody2D>();
      // Only rigidbodies on the wheel or enemy-wheel layers feed the lastWheelCollision timestamp.
      wheels = rigids.Where(b => 
        b.gameObject.layer == Layer.WHEEL || b.gameObject.layer == Layer.ENEMY_WHEEL
      ).ToArray();

      // Keep track of last wheel collision, so if wheels are no longer rotating
      // and player didn't make it for a while, he is reset instead of waiting for
      // the turtle death.
      var collisions = joinObs(
        wheels.Select(b => b.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay).ToArray()
      );
      if (lowerSpeedWhenFrontWheelNotTouching) {
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(
          _ => lastWheelLeftCollision = Time.time
        );
      }

      if (isMotorcycle) {
        mudParticles = gameObject.getComponentInChildren<ParticleSystem>(true);
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(c => {
          // Only terrain-layer contacts turn on mud emission.
          if (c.gameObject.layer == Layer.TERRAIN) doMud = true;
        });

        // For the real player, every rigidbody in the car reports collision forces into
        // collisionForcesWithTerrain.
        if (realPlayer) {
          foreach (var rigid in rigids) {
            var collider = rigid.gameObject.EnsureComponent<MotorcycleCollision2DForce>();
            collider.collisionForce.subscribe(collisionForcesWithTerrain.push);
          }
        }
      }

      // Seeding with the current time gives a freshly spawned car the full cantMoveDelaySeconds
      // before it can be lost; otherwise a car that spawns flipped and still could be lost on its
      // first step once that much game time had passed.
      lastWheelCollision = Time.time;
      collisions.subscribe(_ => lastWheelCollision = Time.time);

      // Base init runs last, after the joints and subscriptions are in place.
      base.init(realPlayer);
    }
  }
}
