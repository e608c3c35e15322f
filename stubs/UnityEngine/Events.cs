// Stand-in for Unity's UnityEngine.Events: UnityEvent with listeners added in code, and UnityAction. Also the
// persistent calls a scene or prefab sets in the inspector (a method of an object with a bool argument, as the
// editor's UnityEventTools.AddBoolPersistentListener adds them): serialized, so a copy calls the copied object.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
		[SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void AddPersistentListener(Object target, string methodName, bool argument) {
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}
		public void Invoke() {
			foreach (var c in calls.ToArray()) c();
			foreach (var p in persistentCalls.ToArray())
				if (p.target) p.target.GetType().GetMethod(p.methodName, new[] { typeof(bool) }).Invoke(p.target, new object[] { p.argument });
		}
	}

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool argument;
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		[NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
