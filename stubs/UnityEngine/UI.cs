// Stand-in for Unity's uGUI (UnityEngine.UI) and EventSystems: graphics as data (colour, sprite, text), the
// mesh effect chain types (Shadow, VertexHelper, UIVertex), UIBehaviour, and the pointer handler interfaces
// that EngineHost.pointerDown/pointerUp/click reach.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv0;
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
		protected virtual void OnRectTransformDimensionsChange() { }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		protected override void OnEnable() { current = this; }
		protected override void OnDisable() { if (current == this) current = null; }
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped here, while Unity's event data keeps it for members
		/// such as currentInputModule and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		// Unity fills vh with the graphic's quad for the renderer; nothing draws here.
		protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
	}
	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[field: SerializeField] public Sprite sprite { get; set; }
	}
	public class RawImage : MaskableGraphic { }
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
	public class InputField : UIBehaviour
	{
		[SerializeField] string m_Text = "";
		[field: SerializeField] public Graphic placeholder { get; set; }
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
	public class ScrollRect : UIBehaviour { }

	public class VertexHelper
	{
		readonly List<UIVertex> verts = new List<UIVertex>();
		public void Clear() { verts.Clear(); }
		/// <summary>
		/// The stored vertices are copied out as they are. Unity builds a triangle stream from its
		/// quads and indices, so a shared corner appears once per triangle there.
		/// </summary>
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(verts); }
		public void AddUIVertexTriangleStream(List<UIVertex> verts) { this.verts.AddRange(verts); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0, 0, 0, .5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1, -1);
		[SerializeField] bool m_UseGraphicAlpha = true;
		protected Shadow() { }
		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
		public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }

		// Appends a copy of verts[start..end) and turns the originals into the shadow: offset by (x, y), in color.
		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y) {
			for (int i = start; i < end; i++) {
				var v = verts[i];
				verts.Add(v);
				v.position = new Vector3(v.position.x + x, v.position.y + y, v.position.z);
				var c = color;
				if (m_UseGraphicAlpha) c.a = (byte) (c.a * verts[i].color.a / 255);
				v.color = c;
				verts[i] = v;
			}
		}

		public override void ModifyMesh(VertexHelper vh) {
			if (!IsActive()) return;
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			ApplyShadow(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
