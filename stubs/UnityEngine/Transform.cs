// Stand-in for Unity's Transform and RectTransform: parent/children, local and world position/rotation/scale,
// and RectTransform's anchors and sizes as data (no layout pass).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTf;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		internal virtual void copyFrom(Transform o) { lp = o.lp; lr = o.lr; ls = o.ls; }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return parentTf == null ? lp : parentTf.TransformPoint(lp); }
			set { lp = parentTf == null ? value : parentTf.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentTf == null ? lr : parentTf.rotation * lr; }
			set { lr = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTf == null ? ls : Vector3.Scale(parentTf.lossyScale, ls); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Matrix4x4 worldToLocalMatrix {
			get {
				var m = Matrix4x4.Scale(new Vector3(1 / ls.x, 1 / ls.y, 1 / ls.z)) * Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(lr), Vector3.one) * Matrix4x4.TRS(-lp, Quaternion.identity, Vector3.one);
				return parentTf == null ? m : m * parentTf.worldToLocalMatrix;
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			var w = lr * Vector3.Scale(ls, p) + lp;
			return parentTf == null ? w : parentTf.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTf != null) p = parentTf.InverseTransformPoint(p);
			var l = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(l.x / ls.x, l.y / ls.y, l.z / ls.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(t) : t; }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space relativeTo) {
			if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(euler);
			else rotation = Quaternion.Euler(euler) * rotation;
		}

		public Transform parent { get { return parentTf; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentTf != null) t = t.parentTf; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// A root transform keeps its place here, where Unity reorders it among the scene's root
		/// objects.
		/// </summary>
		public void SetSiblingIndex(int index) {
			if (parentTf == null) return;
			var l = parentTf.children;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == parentTf) return;
			Vector3 wp = position, wsc = lossyScale;
			Quaternion wr = rotation;
			var oldScene = gameObject.root.sceneRef;
			parentTf?.children.Remove(this);
			parentTf = p;
			if (p != null) p.children.Add(this);
			else go.sceneRef = oldScene;
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				if (p != null) { var s = p.lossyScale; wsc = new Vector3(wsc.x / s.x, wsc.y / s.y, wsc.z / s.z); }
				ls = wsc;
			}
			Engine.refresh(go);
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 _anchorMin = new Vector2(.5f, .5f), _anchorMax = new Vector2(.5f, .5f), _sizeDelta = new Vector2(100, 100);
		Vector2 lastSize;
		public Vector2 pivot = new Vector2(.5f, .5f);
		/// <summary>
		/// This is localPosition itself here. Unity measures anchoredPosition from the anchors'
		/// reference point, so the two differ whenever that point is away from the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition {
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; changed(); } }
		public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; changed(); } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; changed(); } }
		public Rect rect {
			get {
				var p = parentTf as RectTransform;
				var ps = p == null ? Vector2.zero : p.rect.size;
				var size = new Vector2(_sizeDelta.x + (_anchorMax.x - _anchorMin.x) * ps.x, _sizeDelta.y + (_anchorMax.y - _anchorMin.y) * ps.y);
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		internal override void copyFrom(Transform o) {
			base.copyFrom(o);
			if (o is RectTransform r) { _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _sizeDelta = r._sizeDelta; pivot = r.pivot; lastSize = r.lastSize; }
		}

		// OnRectTransformDimensionsChange to this object and to descendants whose size follows it.
		void changed() {
			foreach (var g in go.tree(false)) {
				if (!(g.transform is RectTransform rt)) continue;
				var s = rt.rect.size;
				if (s == rt.lastSize) continue;
				rt.lastSize = s;
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour b && b.on) Engine.send(b, "OnRectTransformDimensionsChange");
			}
		}
	}
}
