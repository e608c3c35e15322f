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
                Vector2 pos = new Vector2(-anchor.x, -anchor.y);
                for (int i = 1; i <= segments; i++) {
                var seg = body;
                    if (i != segments) seg = Object.Instantiate(body);

                    if (i == 1) {
                        var d1 = seg.gameObject.AddComponent<HingeJoint2D>();
                        d1.autoConfigureConnectedAnchor = false;
                        d1.anchor      = pos;
                        d1.connectedAnchor      = startPoint.position;
                    } else {
                        var d2 = seg.gameObject.AddComponent<HingeJoint2D>();
                        d2.autoConfigureConnectedAnchor = false;
                        d2.connectedBody   = last;
                        d2.anchor      = pos;
                        d2.connectedAnchor      = anchor;
                    }
                    
                    if (i == segments) {
                        var d3 = seg.gameObject.AddComponent<HingeJoint2D>();
                        d3.autoConfigureConnectedAnchor = false;
                        d3.anchor      = anchor;
                        d3.connectedAnchor      = endPoint.position;
                    }
                    seg.transform.SetParent(body.transform.parent, false);
                    last = seg;
                }
            }
        }
    }
}
