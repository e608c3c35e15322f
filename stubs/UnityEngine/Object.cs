// Stand-in for Unity's UnityEngine.Object: identity, Unity's null semantics, Instantiate (deep clone with
// references remapped into the clone), Destroy (deferred), DontDestroyOnLoad, FindObject(s)OfType; and the
// serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal static int newId() { return System.Threading.Interlocked.Increment(ref lastId); }
		internal int id = newId();
		internal bool destroyed;
		string _name;

		public string name {
			get { return this is Component c ? c.gameObject.name : _name ?? ""; }
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object) o; }
		/// <summary>
		/// Gives the short type name, as "Player (Enemy)", where Unity gives the
		/// namespace-qualified one, as "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool isNull(Object o) { return (object) o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = isNull(a), bn = isNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T) Cloner.clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T) Cloner.clone(original, t => { t.position = position; t.rotation = rotation; });
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if ((object) obj != null) Engine.destroyLater(obj, t); }
		public static void DestroyImmediate(Object obj) { if ((object) obj != null) Engine.destroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// The root of the object's hierarchy is moved to the kept scene without any message,
			// where Unity logs a warning for an object that is not itself a root.
			if (go != null) go.transform.root.gameObject.sceneRef = Scenes.ddol;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (var o in Engine.findAll(typeof(T))) return (T) o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object {
			var l = new List<T>();
			foreach (var o in Engine.findAll(typeof(T))) l.Add((T) o);
			return l.ToArray();
		}
	}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, HideAndDontSave = 61 }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	public sealed class ExecuteInEditMode : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public class CreateAssetMenuAttribute : Attribute { }

	// Unity's Instantiate: the GameObject hierarchy is rebuilt, each component made by its own constructor (field
	// initializers run fresh), then its serialized fields copied; references into the original hierarchy are
	// remapped to the clone.
	static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		internal static Object clone(Object original, Action<Transform> place) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				// an asset: its copy constructor if it has one (Material), else a field-by-field copy
				var t = original.GetType();
				var cc = t.GetConstructor(new[] { t });
				var copy = cc != null ? (Object) cc.Invoke(new object[] { original }) : (Object) RuntimeHelpers.GetUninitializedObject(t);
				if (cc == null) foreach (var f in allFields(t)) f.SetValue(copy, f.GetValue(original));
				copy.id = Object.newId(); copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			using (Engine.suspend()) {
				root = cloneTree(src, null, map);
				root.name = src.name + "(Clone)";
				if (src.tf.parentTf != null) { root.tf.position = src.tf.position; root.tf.rotation = src.tf.rotation; }
				foreach (var kv in map)
					if (kv.Key is Component c && !(c is Transform)) copyFields(c, kv.Value, map);
				place?.Invoke(root.transform);
			}
			Engine.refresh(root);
			return map[original];
		}

		static GameObject cloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name);
			go.layer = src.layer; go.tag = src.tag; go.hideFlags = src.hideFlags;
			go.SetActive(src.activeSelf);
			map[src] = go;
			if (src.transform is RectTransform) go.makeRect();
			go.transform.copyFrom(src.transform);
			map[src.transform] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (var c in src.comps) {
				if (c is Transform) continue;
				var n = (Component) Activator.CreateInstance(c.GetType(), true);
				go.attach(n);
				if (c is Behaviour b) ((Behaviour) n).enabledField = b.enabled;
				map[c] = n;
			}
			foreach (var ch in src.transform.children.ToArray()) cloneTree(ch.gameObject, go.transform, map);
			return go;
		}

		internal static List<FieldInfo> fields(Type t) {
			lock (fieldCache) {
				if (fieldCache.TryGetValue(t, out var l)) return l;
				l = new List<FieldInfo>();
				for (var ty = t; ty != null && ty != typeof(Object) && ty != typeof(Component) && ty != typeof(MonoBehaviour); ty = ty.BaseType)
					foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
						if (serializable(f.FieldType, 0)) l.Add(f);
					}
				return fieldCache[t] = l;
			}
		}

		static List<FieldInfo> allFields(Type t) {
			var l = new List<FieldInfo>();
			for (; t != null; t = t.BaseType) l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return l;
		}

		static bool serializable(Type t, int depth) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (depth > 0 && t.IsArray) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && serializable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && serializable(t.GetGenericArguments()[0], depth + 1);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		internal static void copyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0) {
			foreach (var f in fields(from.GetType())) f.SetValue(to, copyValue(f.GetValue(from), map, depth));
		}

		static object copyValue(object v, Dictionary<Object, Object> map, int depth) {
			// A null field of a serializable class type stays null in the clone, whereas Unity's
			// serializer gives such a field a new default instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
			if (v is Array a) {
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(copyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList list && t.IsGenericType) {
				var nl = (IList) Activator.CreateInstance(t);
				foreach (var e in list) nl.Add(copyValue(e, map, depth));
				return nl;
			}
			// Nested plain-class values deeper than eight levels are cut to null here, while
			// Unity's serializer goes on to ten levels.
			if (depth > 7) return null;
			object n;
			try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
			copyFields(v, n, map, depth + 1);
			return n;
		}
	}
}
