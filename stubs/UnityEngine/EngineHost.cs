// Stand-in for Unity's player loop, build settings, input and screen: what the host drives.
// API: registerScene(string, Action), loadScene(string), registerResource(string, Object), prefab(string),
// frame(float), post(Action), keyDown/keyUp(KeyCode), acceleration, pointerDown/pointerUp/click(GameObject)
// (these return whether a handler was reached), triggerEnter/triggerStay/triggerExit/collisionEnter/
// collisionStay/collisionExit(GameObject, GameObject), look(), look(GameObject), openedUrls, played, reset().
// collisionExit ends what Rigidbody2D.IsTouchingLayers sees.
// Also for the host: Application.identifier (the package name) and Screen.width/height/dpi are settable;
// Camera.main is the enabled camera tagged "MainCamera"; Sprite.Create makes a sprite's quad.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly List<string> openedUrls = new List<string>();
		public static readonly List<string> played = new List<string>();
		public static Vector3 acceleration;
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

		public static void registerScene(string name, Action build) {
			Scenes.builders.RemoveAll(b => b.Key == name);
			Scenes.builders.Add(new KeyValuePair<string, Action>(name, build));
		}
		public static void loadScene(string name) { Scenes.load(name, false); }
		public static void registerResource(string path, Object asset) { Resources.registry[path] = asset; }

		// A GameObject that is an asset: no messages, not found; Instantiate gives live clones.
		public static GameObject prefab(string name) {
			var go = new GameObject(name);
			go.sceneRef = Scenes.assets;
			return go;
		}

		public static void post(Action a) { posted.Enqueue(a); }

		public static void frame(float dt) {
			Time.frameCount++;
			Time.unscaled += dt;
			Time.dt = dt * Time.timeScale; Time.scaledTime += Time.dt;
			Input.beginFrame();
			for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--)
				try { a(); } catch (Exception e) { Engine.log(e); }
			Scenes.runRequests();
			Engine.runStarts();
			// Unlike Unity, which caps how much time one frame hands to fixed steps with
			// Time.maximumDeltaTime, this loop has no cap: frame(1) with a fixedDeltaTime of 0.02
			// runs 50 FixedUpdate passes.
			while (Time.fixedTimeNow + Time.fixedDeltaTime <= Time.scaledTime + 1e-5f) {
				Time.fixedTimeNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				Engine.runStarts();
				Engine.broadcast("FixedUpdate");
				Coroutines.step(Coroutines.Phase.Fixed);
				Time.inFixed = false;
			}
			Engine.runStarts();
			Engine.broadcast("Update");
			Coroutines.step(Coroutines.Phase.Frame);
			Engine.broadcast("LateUpdate");
			// Unity sends OnWillRenderObject once for each camera that will render the object.
			// Here it goes once per frame to every active object with an enabled Renderer,
			// whatever the cameras see.
			foreach (var g in Engine.all.ToArray()) {
				if (!g.live || !g.activeInHierarchy) continue;
				var r = g.GetComponent<Renderer>();
				if (r != null && r.enabled) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b && b.on) Engine.send(b, "OnWillRenderObject");
			}
			Engine.destroyDue();
		}

		public static void keyDown(KeyCode key) { lock (Input.pending) Input.pending.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		public static void keyUp(KeyCode key) { lock (Input.pending) Input.pending.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

		// The pointer event goes to the nearest object (itself or a parent) with an active handler, like the EventSystem.
		static bool pointer<T>(GameObject go, Action<T, PointerEventData> call) where T : class {
			// The caller names the target and no raycast is made, so overlapping UI, raycastTarget
			// and blocking play no part here, unlike the EventSystem.
			if (!go || !go.activeInHierarchy) return false;
			for (var t = go.transform; t != null; t = t.parent) {
				var hs = new List<T>();
				foreach (var c in t.gameObject.comps) if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) hs.Add(h);
				if (hs.Count == 0) continue;
				// Unity fills position, button and press data in this event. Here they keep their
				// defaults.
				var e = new PointerEventData(EventSystem.current);
				foreach (var h in hs) try { call(h, e); } catch (Exception ex) { Engine.log(ex); }
				return true;
			}
			return false;
		}
		public static bool pointerDown(GameObject go) { return pointer<IPointerDownHandler>(go, (h, e) => h.OnPointerDown(e)); }
		public static bool pointerUp(GameObject go) { return pointer<IPointerUpHandler>(go, (h, e) => h.OnPointerUp(e)); }
		public static bool click(GameObject go) {
			bool reached = pointerDown(go);
			reached |= pointerUp(go);
			reached |= pointer<IPointerClickHandler>(go, (h, e) => h.OnPointerClick(e));
			if (go && go.activeInHierarchy && (go.GetComponent<Collider2D>() != null || go.GetComponent<Collider>() != null)) {
				// Only OnMouseDown is sent. Unity would also send OnMouseUp and OnMouseUpAsButton
				// on release, and it finds the object by a camera raycast.
				foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour b && b.on) Engine.send(b, "OnMouseDown");
				reached = true;
			}
			return reached;
		}

		public static void triggerEnter(GameObject a, GameObject b) { contact(a, b, "OnTriggerEnter2D", false); }
		public static void triggerStay(GameObject a, GameObject b) { contact(a, b, "OnTriggerStay2D", false); }
		public static void triggerExit(GameObject a, GameObject b) { contact(a, b, "OnTriggerExit2D", false); }
		public static void collisionEnter(GameObject a, GameObject b) { contact(a, b, "OnCollisionEnter2D", true); }
		public static void collisionStay(GameObject a, GameObject b) { contact(a, b, "OnCollisionStay2D", true); }
		public static void collisionExit(GameObject a, GameObject b) { contact(a, b, "OnCollisionExit2D", true); }

		static void contact(GameObject a, GameObject b, string message, bool collision) {
			// The host's call alone makes the contact, with no rigidbody check. Unity only reports
			// contacts where one side has a Rigidbody2D, and it gives real contact points instead
			// of one at the midpoint of the two positions.
			if (!a || !b || !a.activeInHierarchy || !b.activeInHierarchy) return;
			deliver(a, b, message, collision);
			deliver(b, a, message, collision);
		}

		// To the behaviours of the collider's object and of its rigidbody's object, as in Unity.
		static void deliver(GameObject self, GameObject other, string message, bool collision) {
			var mine = self.GetComponent<Collider2D>();
			var theirs = other.GetComponent<Collider2D>();
			var myBody = self.GetComponentInParent<Rigidbody2D>();
			var theirBody = other.GetComponentInParent<Rigidbody2D>();
			object arg = theirs;
			if (collision) {
				if (myBody) { if (message == "OnCollisionExit2D") myBody.touching.Remove(other); else myBody.touching.Add(other); }
				Vector2 p = self.transform.position, q = other.transform.position;
				arg = new Collision2D {
					gameObject = other, collider = theirs, rigidbody = theirBody,
					relativeVelocity = (theirBody ? theirBody.velocity : Vector2.zero) - (myBody ? myBody.velocity : Vector2.zero),
					contacts = new[] { new ContactPoint2D { point = (p + q) / 2, normal = (p - q).normalized } },
				};
			}
			var targets = new List<GameObject> { self };
			if (myBody && myBody.gameObject != self) targets.Add(myBody.gameObject);
			foreach (var t in targets)
				foreach (var c in t.comps.ToArray()) if (c is MonoBehaviour m && m.awoken && !m.destroyed) Engine.send(m, message, arg);
		}

		// The screen as text: the active objects of the loaded scenes, indented, with their components
		// (disabled ones marked "-") and the texts of active UI Text and InputField.
		public static string look() {
			var s = new StringBuilder();
			var scenes = new List<Scenes.Data>(Scenes.loaded) { Scenes.ddol };
			foreach (var sc in scenes) {
				var roots = Engine.all.FindAll(g => g.live && g.activeSelf && g.tf.parentTf == null && g.sceneRef == sc);
				if (roots.Count == 0) continue;
				s.Append("scene ").Append(sc.name).Append('\n');
				foreach (var g in roots) tree(g, 1, s);
			}
			return s.ToString();
		}

		static void tree(GameObject g, int depth, StringBuilder s) {
			s.Append(' ', depth * 2).Append(g.name);
			var names = new List<string>();
			foreach (var c in g.comps) if (!(c is Transform)) names.Add((c is Behaviour b && !b.enabled ? "-" : "") + c.GetType().Name);
			if (names.Count > 0) s.Append(" [").Append(string.Join(", ", names)).Append(']');
			foreach (var c in g.comps) {
				if (c is UI.Text t && t.enabled) s.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
				if (c is UI.InputField f && f.enabled) s.Append(" input \"").Append(f.text.Replace("\n", "\\n")).Append('"');
			}
			s.Append('\n');
			foreach (var ch in g.tf.children) if (ch.gameObject.activeSelf) tree(ch.gameObject, depth + 1, s);
		}

		// One object: state, transform, and each component's public/serialized fields (and whether an AudioSource plays).
		public static string look(GameObject go) {
			if (!go) return "null\n";
			var t = go.transform;
			var s = new StringBuilder();
			s.Append(go.name).Append(go.activeInHierarchy ? " active" : " inactive").Append(" tag=").Append(go.tag).Append(" layer=").Append(go.layer)
				.Append(" position=").Append(t.position).Append(" rotation=").Append(t.eulerAngles).Append(" scale=").Append(t.localScale).Append('\n');
			foreach (var c in go.comps) {
				if (c is Transform && !(c is RectTransform)) continue;
				s.Append("  ").Append(c.GetType().Name);
				if (c is Behaviour b && !b.enabled) s.Append(" (disabled)");
				s.Append(':');
				if (c is RectTransform rt) s.Append(" anchoredPosition=").Append(rt.anchoredPosition).Append(" sizeDelta=").Append(rt.sizeDelta).Append(" rect=").Append(rt.rect);
				if (c is AudioSource a) s.Append(" isPlaying=").Append(a.isPlaying);
				foreach (var f in Cloner.fields(c.GetType())) {
					var n = f.Name;
					if (n.StartsWith("<")) n = n.Substring(1, n.IndexOf('>') - 1);
					s.Append(' ').Append(n).Append('=').Append(show(f.GetValue(c)));
				}
				s.Append('\n');
			}
			return s.ToString();
		}

		static string show(object v) {
			if (v is Mesh mesh) return mesh ? "(" + mesh.vertexCount + " vertices, " + mesh.triangles.Length / 3 + " triangles)" : "null";
			if (v is Object o) return o ? o.name : "null";
			if (v == null) return "null";
			if (v is string str) return "\"" + str + "\"";
			if (v is float f) return Mathf.f1(f);
			if (v is IList l) {
				var parts = new List<string>();
				foreach (var e in l) { if (parts.Count == 8) { parts.Add("..."); break; } parts.Add(show(e)); }
				return "[" + string.Join(", ", parts) + "]";
			}
			return v.ToString();
		}

		// Tests: destroy everything and forget scenes, resources, time, input, records and loaded PlayerPrefs.
		public static void reset() {
			Coroutines.reset();
			Engine.reset();
			Scenes.reset();
			Resources.registry.Clear();
			Time.reset();
			Input.reset();
			PlayerPrefs.reset();
			while (posted.TryDequeue(out _)) { }
			lock (openedUrls) openedUrls.Clear();
			lock (played) played.Clear();
			acceleration = Vector3.zero;
			EventSystem.current = null;
		}
	}
}
