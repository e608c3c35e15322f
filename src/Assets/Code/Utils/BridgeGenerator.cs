/*
 * Builds a hanging chain of hinged segments at Start from one Rigidbody2D template. It makes
 * segments minus one copies of body, links each to the previous one with a HingeJoint2D, pins the
 * first to startPoint and the last to endPoint in world space, and uses body itself as the last
 * segment. All segments end up under body's parent.
 */
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils {
    public class BridgeGenerator : MonoBehaviour {
        public Vector2 anchor = new Vector2(1,0);
        public int segments;
        public Transform startPoint;
        public Transform endPoint;
        public Rigidbody2D body;

        internal void Start() {
            if (body == null) {
                if (Log.isInfo) Log.info("Body not assigned to bridge: " + name);
            }
            else {
                Rigidbody2D last = null;
                // Each segment hinges at -anchor on itself and at +anchor on the previous segment,
                // so with anchor (1,0) segments join end to end.
                Vector2 pos = new Vector2(-anchor.x, -anchor.y);
                for (int i = 1; i <= segments; i++) {
                var seg = body;
                    // Copies are taken while the template still has no joints, because body
                    // receives its own joints only when i reaches segments, so no copy inherits
                    // them.
                    if (i != segments) seg = Object.Instantiate(body);

                    if (i == 1) {
                        var startJoint = seg.gameObject.AddComponent<HingeJoint2D>();
                        startJoint.autoConfigureConnectedAnchor = false;
                        startJoint.anchor      = pos;
                        // With no connected body, connectedAnchor is a world point, here the start
                        // transform's position.
                        startJoint.connectedAnchor      = startPoint.position;
                    } else {
                        var joint = seg.gameObject.AddComponent<HingeJoint2D>();
                        joint.autoConfigureConnectedAnchor = false;
                        joint.connectedBody   = last;
                        joint.anchor      = pos;
                        joint.connectedAnchor      = anchor;
                    }
                    
                    if (i == segments) {
                        var endJoint = seg.gameObject.AddComponent<HingeJoint2D>();
                        endJoint.autoConfigureConnectedAnchor = false;
                        endJoint.anchor      = anchor;
                        endJoint.connectedAnchor      = endPoint.position;
                    }
                    seg.transform.SetParent(body.transform.parent, false);
                    last = seg;
                }
            }
        }
    }
}
