// Stand-in for Unity's GameObject: components, active state, layer, tag, scene membership, Find by name/path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tf;
		internal Scenes.Data sceneRef; // meaningful on roots
		bool active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			sceneRef = Scenes.building ?? Scenes.active;
			tf = new Transform();
			attach(tf);
			Engine.all.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return tf; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, but Unity rejects a layer outside 0 to 31 with a logged error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// The setter accepts any string, while Unity throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tf.parentTf == null || tf.parentTf.gameObject.activeInHierarchy); } }
		internal GameObject root { get { var t = tf; while (t.parentTf != null) t = t.parentTf; return t.gameObject; } }
		internal bool live { get { return !destroyed && root.sceneRef != null && !root.sceneRef.asset; } }

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Engine.refresh(this);
		}

		internal void attach(Component c) { c.go = this; comps.Add(c); }

		// Unity swaps the Transform for a RectTransform when one is required.
		internal void makeRect() {
			if (tf is RectTransform) return;
			var rt = new RectTransform();
			rt.go = this;
			rt.copyFrom(tf);
			rt.parentTf = tf.parentTf;
			if (rt.parentTf != null) rt.parentTf.children[rt.parentTf.children.IndexOf(tf)] = rt;
			rt.children.AddRange(tf.children);
			foreach (var ch in rt.children) ch.parentTf = rt;
			comps[comps.IndexOf(tf)] = rt;
			tf.destroyed = true;
			tf = rt;
		}

		public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (type == typeof(RectTransform)) { makeRect(); return tf; }
			if (type == typeof(Transform)) return tf;
			var c = (Component) Activator.CreateInstance(type, true);
			attach(c);
			Engine.sync(c);
			return c;
		}

		// Calls the method on every behaviour of this (active) object, as Unity's SendMessage does.
		public void SendMessage(string methodName, object value) {
			if (!activeInHierarchy) return;
			foreach (var c in comps.ToArray()) if (c is MonoBehaviour b && !b.destroyed) Engine.send(b, methodName, value);
		}

		public T GetComponent<T>() {
			foreach (var c in comps) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var l = new List<T>();
			foreach (var c in comps) if (c is T t) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) {
			foreach (var g in tree(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var l = new List<T>();
			foreach (var g in tree(includeInactive)) foreach (var c in g.comps) if (c is T t) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInParent<T>() {
			for (var t = tf; t != null; t = t.parentTf)
				if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		// Pre-order walk of this object and its descendants (inactive branches skipped unless asked for).
		internal List<GameObject> tree(bool includeInactive) {
			var l = new List<GameObject>();
			walk(this, includeInactive, l);
			return l;
		}
		static void walk(GameObject g, bool inactive, List<GameObject> l) {
			if (!inactive && !g.activeInHierarchy) return;
			l.Add(g);
			foreach (var ch in g.tf.children.ToArray()) walk(ch.gameObject, inactive, l);
		}

		// Find by name, or by path "A/B/C" (a leading '/' anchors it at a root); active objects only.
		public static GameObject Find(string name) {
			var parts = name.TrimStart('/').Split('/');
			foreach (var g in Engine.all.ToArray()) {
				if (!g.live || !g.activeInHierarchy) continue;
				var t = g.tf;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == parts[i]) { t = t.parentTf; i--; }
				if (i < 0 && (!name.StartsWith("/") || t == null)) return g;
			}
			return null;
		}
	}
}
