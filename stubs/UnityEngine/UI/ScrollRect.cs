// Stand-in for the Unity engine: UnityEngine.UI.ScrollRect (normalized positions from the content and viewport rects; changes fire onValueChanged in LateUpdate; no dragging).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour {
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		Vector2 m_PrevPosition;
		Rect m_PrevContent, m_PrevView;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float elasticity { get; set; } = 0.1f;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public float scrollSensitivity { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

		// The content's rect in the view's space (positions are plain offsets; rotation and scale are ignored).
		bool Bounds(out Rect view, out Rect contentRect) {
			view = contentRect = new Rect();
			RectTransform v = ViewRect;
			if (m_Content == null || v == null) return false;
			view = v.rect;
			Vector3 d = m_Content.position - v.position;
			Rect c = m_Content.rect;
			contentRect = new Rect(c.x + d.x, c.y + d.y, c.width, c.height);
			return true;
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
		public Vector2 normalizedPosition {
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}

		float GetNormalized(int axis) {
			if (!Bounds(out Rect view, out Rect c)) return 0f;
			float viewMin = view.min[axis], contentMin = c.min[axis], hidden = c.size[axis] - view.size[axis];
			if (hidden <= 0f) return viewMin > contentMin + 0.001f ? 1f : 0f;
			return (viewMin - contentMin) / hidden;
		}

		void SetNormalized(float value, int axis) {
			if (!Bounds(out Rect view, out Rect c)) return;
			float hidden = c.size[axis] - view.size[axis];
			float delta = view.min[axis] - value * hidden - c.min[axis];
			if (Mathf.Abs(delta) <= 0.01f) return;
			Vector3 p = m_Content.localPosition;
			p[axis] += delta;
			m_Content.localPosition = p;
			velocity = new Vector2(axis == 0 ? 0f : velocity.x, axis == 1 ? 0f : velocity.y);
		}

		public void StopMovement() { velocity = Vector2.zero; }

		protected override void OnEnable() { UpdatePrevData(); }

		void UpdatePrevData() {
			Bounds(out m_PrevView, out m_PrevContent);
			m_PrevPosition = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
		}

		/// <summary>
		/// Unity's LateUpdate also applies inertia, elastic pull-back and clamping; here velocity,
		/// inertia, elasticity and movementType are only stored and never move the content.
		/// </summary>
		protected virtual void LateUpdate() {
			if (m_Content == null) return;
			Bounds(out Rect view, out Rect c);
			if (view == m_PrevView && c == m_PrevContent && m_Content.anchoredPosition == m_PrevPosition) return;
			UpdatePrevData();
			m_OnValueChanged.Invoke(normalizedPosition);
		}
	}
}
