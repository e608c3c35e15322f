// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): nothing Java
// runs here. A C# class marked [JavaClass("x.y.Z")] stands in for that Java class: objects reach its public
// instance members, classes its public static members, by name. Anything unregistered answers defaults.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class JavaClassAttribute : Attribute
	{
		public readonly string name;
		public JavaClassAttribute(string name) { this.name = name; }
	}

	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
		static readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
		internal Type type;        // the stand-in type (null: unregistered)
		internal object instance;  // null for a class

		internal static Type find(string className) {
			lock (classes) {
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
					if (a.IsDynamic || !scanned.Add(a)) continue;
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (var t in types)
						if (t != null && t.GetCustomAttribute<JavaClassAttribute>() is JavaClassAttribute j) classes[j.name] = t;
				}
				Type r;
				return className != null && classes.TryGetValue(className, out r) ? r : null;
			}
		}

		internal AndroidJavaObject(object instance) { this.instance = instance; type = instance?.GetType(); }
		public AndroidJavaObject(string className, params object[] args) {
			type = find(className);
			if (type == null || this is AndroidJavaClass) return;
			args = args ?? new object[0];
			foreach (var c in type.GetConstructors()) {
				var conv = convertAll(c.GetParameters(), args);
				if (conv == null) continue;
				try { instance = c.Invoke(conv); } catch (TargetInvocationException e) { Engine.log(e.InnerException); }
				return;
			}
		}

		/// <summary>
		/// A missing method or a mismatched argument list gives null here, and an exception thrown
		/// by the method is logged and swallowed; Unity throws an AndroidJavaException in these
		/// cases.
		/// </summary>
		object call(string name, object[] args, bool isStatic) {
			if (type == null || (!isStatic && instance == null)) return null;
			args = args ?? new object[0];
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (var m in type.GetMethods(flags)) {
				if (m.Name != name || m.ContainsGenericParameters) continue;
				var conv = convertAll(m.GetParameters(), args);
				if (conv == null) continue;
				try { return m.Invoke(isStatic ? null : instance, conv); } catch (TargetInvocationException e) { Engine.log(e.InnerException); return null; }
			}
			return null;
		}

		object get(string name, bool isStatic) {
			if (type == null || (!isStatic && instance == null)) return null;
			var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			var f = type.GetField(name, flags);
			if (f != null) return f.GetValue(isStatic ? null : instance);
			var p = type.GetProperty(name, flags);
			return p != null && p.CanRead ? p.GetValue(isStatic ? null : instance) : null;
		}

		public void Call(string methodName, params object[] args) { call(methodName, args, false); }
		public T Call<T>(string methodName, params object[] args) { return result<T>(call(methodName, args, false)); }
		public void CallStatic(string methodName, params object[] args) { call(methodName, args, true); }
		public T CallStatic<T>(string methodName, params object[] args) { return result<T>(call(methodName, args, true)); }
		public T Get<T>(string fieldName) { return result<T>(get(fieldName, false)); }
		public T GetStatic<T>(string fieldName) { return result<T>(get(fieldName, true)); }
		/// <summary>
		/// Does nothing in this stub; Unity's Dispose releases the object's Java reference.
		/// </summary>
		public void Dispose() { }

		internal static T result<T>(object r) {
			object v;
			return convert(r, typeof(T), out v) ? (T) v : default(T);
		}

		internal static object[] convertAll(ParameterInfo[] ps, object[] args) {
			if (ps.Length != args.Length) return null;
			var r = new object[args.Length];
			for (int i = 0; i < args.Length; i++) if (!convert(args[i], ps[i].ParameterType, out r[i])) return null;
			return r;
		}

		// C# values and Java-side wrappers into the type wanted: objects come wrapped, wrappers unwrap.
		internal static bool convert(object a, Type want, out object r) {
			r = null;
			if (a == null) return !want.IsValueType;
			if (want.IsInstanceOfType(a)) { r = a; return true; }
			if (want == typeof(AndroidJavaObject)) { r = new AndroidJavaObject(a); return true; }
			if (a is AndroidJavaObject j && !(a is AndroidJavaProxy) && j.instance != null) return convert(j.instance, want, out r);
			if ((want.IsPrimitive || want == typeof(string)) && a is IConvertible) {
				try { r = Convert.ChangeType(a, want); return true; } catch (Exception) { return false; }
			}
			return false;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public class AndroidJavaProxy
	{
		/// <summary>
		/// The interface name is ignored in this stub; Unity keeps it as the proxy's javaInterface.
		/// </summary>
		public AndroidJavaProxy(string javaInterface) { }

		// Reaches the C# method of that name on this proxy; a result comes back wrapped.
		public virtual AndroidJavaObject Invoke(string methodName, object[] args) {
			args = args ?? new object[0];
			foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (m.Name != methodName || m.DeclaringType == typeof(AndroidJavaProxy)) continue;
				var conv = AndroidJavaObject.convertAll(m.GetParameters(), args);
				if (conv == null) continue;
				try {
					var r = m.Invoke(this, conv);
					return r == null ? null : AndroidJavaObject.result<AndroidJavaObject>(r);
				} catch (TargetInvocationException e) { Engine.log(e.InnerException); return null; }
			}
			return null;
		}
	}
}
