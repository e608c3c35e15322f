/*
 * Inspector-editable table of target angles per TargetType for each joint. JointSetting also shows
 * the live joint angle read-only, or 0 when no joint is assigned.
 */
using System;
using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code.Advanced {
  [AdvancedInspector.AdvancedInspector(true)]
  public class BikerJointSettings : MonoBehaviour {
    public enum TargetType { NORMAL, FORWARD, BACK };

    [Serializable, AdvancedInspector.ExpandableAttribute]
    public class JointSetting {
      public JointMotorTarget joint;
      [AdvancedInspector.Collection(typeof(TargetType))]
      public float[] targets;

      [AdvancedInspector.Inspect, AdvancedInspector.ReadOnly]
      float current { get { return joint && joint.joint ? joint.joint.jointAngle : 0; } }
    }

    public JointSetting[] joints;

    public void setJointTarget(TargetType type) {
      foreach (var setting in joints) {
        // targets is indexed by the enum's int value (NORMAL 0, FORWARD 1, BACK 2), so each array
        // needs all three entries.
        setting.joint.targetAngle = setting.targets[(int) type];
      }
    }
  }
}
