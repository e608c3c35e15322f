// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tf; } }
		/// <summary>
		/// In this stub, CompareTag with a tag that is not defined just returns false, while Unity
		/// logs an error for such a tag.
		/// </summary>
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		public bool enabled {
			get { return enabledField; }
			set { if (enabledField == value) return; enabledField = value; Engine.sync(this); }
		}
		public bool isActiveAndEnabled { get { return enabledField && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// message state: Awake sent, OnEnable sent (and no OnDisable since), Start sent
		internal bool awoken, on, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.start(this, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
	}

	public class ScriptableObject : Object { }
}
