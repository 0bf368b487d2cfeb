// Stand-in for the Unity engine: Transform and RectTransform (hierarchy; positions as plain values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		/// <summary>
		/// Nothing here ever sets hasChanged to true, unlike Unity, which sets it whenever the
		/// transform changes.
		/// </summary>
		public bool hasChanged { get; set; }

		public Transform parent {
			get { return m_Parent; }
			set { SetParent(value, true); }
		}
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }

		public Vector3 position {
			// World position here only adds the parent's position, ignoring the parent's rotation
			// and scale, which Unity applies. For example, with a parent at (1,0,0) scaled by 2
			// and a localPosition of (1,0,0), this gives (2,0,0) where Unity gives (3,0,0).
			get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
			set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
		}
		public Quaternion rotation {
			get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale {
			get { Vector3 s = localScale; for (Transform t = m_Parent; t != null; t = t.m_Parent) s = Vector3.Scale(s, t.localScale); return s; }
		}
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == this || ReferenceEquals(p, m_Parent)) return;
			Vector3 world = position;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else World.Unregister(gameObject);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else if (!gameObject.m_IsAsset) World.Register(gameObject);
			if (p != null && p.gameObject.m_IsAsset != gameObject.m_IsAsset) {
				foreach (GameObject g in gameObject.Tree()) g.m_IsAsset = p.gameObject.m_IsAsset;
				if (!gameObject.m_IsAsset) World.Unregister(gameObject);
			}
			if (worldPositionStays) position = world;
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive && !nowActive) gameObject.DeactivateTree();
			else if (!wasActive && nowActive) gameObject.ActivateTree();
		}
		public void DetachChildren() { foreach (Transform c in m_Children.ToList()) c.SetParent(null); }
		public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }
		public void SetSiblingIndex(int index) {
			if (m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }

		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				if (part.Length == 0) continue;
				t = t.m_Children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		/// <summary>
		/// This adds v to localPosition without rotating it. Unity's default Space.Self moves along
		/// the object's own axes.
		/// </summary>
		public void Translate(Vector3 v) { localPosition += v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		/// <summary>
		/// relativeTo is ignored here, so the move is always in world space, even for Space.Self.
		/// </summary>
		public void Translate(Vector3 v, Space relativeTo) { position += v; }
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		/// <summary>
		/// relativeTo is ignored here, so the rotation is always applied about local axes, even for
		/// Space.World.
		/// </summary>
		public void Rotate(Vector3 euler, Space relativeTo) { Rotate(euler); }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { Vector3 d = worldPosition - position; if (d != Vector3.zero) rotation = Quaternion.LookRotation(d); }
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(p, lossyScale); }
		public Vector3 InverseTransformPoint(Vector3 p) { Vector3 s = lossyScale; Vector3 l = Quaternion.Inverse(rotation) * (p - position); return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(v, lossyScale); }
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	public class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }
		public enum Edge { Left, Right, Top, Bottom }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 anchoredPosition {
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 offsetMin {
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
		}
		public Vector2 offsetMax {
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
		}
		public Rect rect {
			get {
				Vector2 s = sizeDelta;
				if (m_Parent is RectTransform p) { Vector2 ps = p.rect.size; s += Vector2.Scale(anchorMax - anchorMin, ps); }
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			Vector2 s = sizeDelta;
			float parentSize = m_Parent is RectTransform p ? (axis == Axis.Horizontal ? p.rect.width * (anchorMax.x - anchorMin.x) : p.rect.height * (anchorMax.y - anchorMin.y)) : 0f;
			if (axis == Axis.Horizontal) s.x = size - parentSize; else s.y = size - parentSize;
			sizeDelta = s;
		}
		/// <summary>
		/// Only the size is applied in this stub. The inset and the edge's anchoring are ignored,
		/// whereas Unity anchors to the edge and offsets by the inset.
		/// </summary>
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size) {
			SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
		}
		public void GetWorldCorners(Vector3[] corners) {
			Rect r = rect; Vector3 p = position; Vector3 s = lossyScale;
			corners[0] = p + new Vector3(r.xMin * s.x, r.yMin * s.y, 0);
			corners[1] = p + new Vector3(r.xMin * s.x, r.yMax * s.y, 0);
			corners[2] = p + new Vector3(r.xMax * s.x, r.yMax * s.y, 0);
			corners[3] = p + new Vector3(r.xMax * s.x, r.yMin * s.y, 0);
		}
		public void GetLocalCorners(Vector3[] corners) {
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
		}
		public void ForceUpdateRectTransforms() { }
	}
}
