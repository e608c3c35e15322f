// Stand-in for Unity's native object and message machinery: the list of live GameObjects, the lifecycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy) and other messages called by reflection at any access level,
// and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int suspended;

		// While suspended (an Instantiate being assembled), components get no messages; refresh afterwards.
		internal static IDisposable suspend() { suspended++; return new Resume(); }
		sealed class Resume : IDisposable { public void Dispose() { suspended--; } }

		// The most derived declaration of a message, any access level.
		static MethodInfo method(Type t, string name) {
			lock (methods) {
				MethodInfo m;
				if (methods.TryGetValue((t, name), out m)) return m;
				for (var ty = t; m == null && ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
					foreach (var c in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (c.Name == name && c.GetParameters().Length <= 1 && !c.IsAbstract) { m = c; break; }
				return methods[(t, name)] = m;
			}
		}
		internal static bool has(MonoBehaviour b, string name) { return method(b.GetType(), name) != null; }

		// Calls the message; an IEnumerator it returns runs as a coroutine. Exceptions are logged, as Unity does.
		internal static void send(MonoBehaviour b, string name, object arg = null) {
			var m = method(b.GetType(), name);
			if (m == null) return;
			try {
				var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e) b.StartCoroutine(e);
			} catch (TargetInvocationException e) {
				log(e.InnerException);
			} catch (ArgumentException e) {
				log(e);
			}
		}
		internal static void log(Exception e) { Debug.LogException(e); }

		static bool held(GameObject go) { return suspended > 0 || go.root.sceneRef == Scenes.building; }

		// Brings a behaviour's messages in line with its state: Awake on first activation, OnEnable/OnDisable as
		// "enabled and active in hierarchy" changes. Deactivation stops its coroutines.
		internal static void sync(Component c) {
			var b = c as MonoBehaviour;
			if (b == null || b.destroyed || held(b.go)) return;
			if (!b.go.live || !b.go.activeInHierarchy) {
				if (b.on) { b.on = false; send(b, "OnDisable"); }
				Coroutines.stop(b);
				return;
			}
			if (!b.awoken) {
				b.awoken = true;
				send(b, "Awake");
				if (b.destroyed || !b.go.activeInHierarchy) return;
			}
			if (b.enabled != b.on) { b.on = b.enabled; send(b, b.on ? "OnEnable" : "OnDisable"); }
		}

		internal static void refresh(GameObject go) {
			if (go.destroyed || held(go)) return;
			foreach (var g in go.tree(true)) foreach (var c in g.comps.ToArray()) sync(c);
		}

		internal static void refreshAll() { foreach (var g in all.ToArray()) if (g.live) foreach (var c in g.comps.ToArray()) sync(c); }

		// Behaviours of live, active objects, in creation order.
		internal static List<MonoBehaviour> behaviours() {
			var l = new List<MonoBehaviour>();
			foreach (var g in all.ToArray())
				if (g.live && g.activeInHierarchy) foreach (var c in g.comps) if (c is MonoBehaviour b && b.awoken) l.Add(b);
			return l;
		}

		internal static void runStarts() {
			foreach (var b in behaviours())
				if (b.on && !b.started && !b.destroyed) { b.started = true; send(b, "Start"); }
		}

		internal static void broadcast(string name) {
			foreach (var b in behaviours()) if (b.on && b.started && !b.destroyed && b.go.activeInHierarchy) send(b, name);
		}

		// Components (or GameObjects) of the type on live, active objects.
		internal static IEnumerable<Object> findAll(Type t) {
			foreach (var g in all.ToArray()) {
				if (!g.live || !g.activeInHierarchy) continue;
				if (t.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.comps.ToArray()) if (t.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void destroyLater(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void destroyDue() {
			var due = doomed.FindAll(d => d.Value <= Time.time);
			doomed.RemoveAll(d => d.Value <= Time.time);
			foreach (var d in due) destroyNow(d.Key);
			all.RemoveAll(g => g.destroyed);
		}

		internal static void destroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				var tree = go.tree(true);
				foreach (var g in tree) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b && b.on) { b.on = false; send(b, "OnDisable"); }
				foreach (var g in tree) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b) { Coroutines.stop(b); if (b.awoken) send(b, "OnDestroy"); }
				go.tf.parentTf?.children.Remove(go.tf);
				foreach (var g in tree) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
			} else if (o is Component c) {
				if (c is Transform) { Console.Error.WriteLine("Can't destroy Transform component of " + c.name); return; }
				if (c is MonoBehaviour b) {
					if (b.on) { b.on = false; send(b, "OnDisable"); }
					Coroutines.stop(b);
					if (b.awoken) send(b, "OnDestroy");
				}
				c.go.comps.Remove(c);
				c.destroyed = true;
			} else o.destroyed = true;
		}

		internal static void reset() {
			foreach (var g in all.ToArray()) if (g.tf.parentTf == null) destroyNow(g);
			all.Clear();
			doomed.Clear();
		}
	}
}
