// Stand-in for the Unity engine: Camera (state and plain projection math, no drawing).
using System.Linq;

namespace UnityEngine {
	public class Camera : Behaviour {
		float m_Aspect = -1f;
		bool m_CustomProjection;
		Matrix4x4 m_Projection;

		// The enabled camera tagged MainCamera, else the first enabled camera among active objects.
		public static Camera main {
			get {
				Camera[] all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				// Unity returns null when no enabled camera has the MainCamera tag, but this stub
				// falls back to any enabled camera.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public float aspect {
			get { return m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height; }
			set { m_Aspect = value; }
		}

		public Matrix4x4 projectionMatrix {
			get { return m_CustomProjection ? m_Projection : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { m_Projection = value; m_CustomProjection = true; }
		}

		// Camera-space offset per unit of depth for a normalised screen point (-1..1 on each axis).
		Vector3 ViewOffset(float nx, float ny, float z) {
			if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
			Matrix4x4 p = projectionMatrix;
			return new Vector3(nx / p.m00 * z, ny / p.m11 * z, z);
		}

		Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			return ToWorld(ViewOffset(position.x / Screen.width * 2f - 1f, position.y / Screen.height * 2f - 1f, position.z));
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) {
			return ToWorld(ViewOffset(position.x * 2f - 1f, position.y * 2f - 1f, position.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float nx, ny;
			if (orthographic) { nx = l.x / (orthographicSize * aspect); ny = l.y / orthographicSize; }
			else {
				Matrix4x4 p = projectionMatrix;
				float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
				nx = l.x * p.m00 / z; ny = l.y * p.m11 / z;
			}
			return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 position) {
			float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
			if (orthographic) return new Ray(ToWorld(ViewOffset(nx, ny, nearClipPlane)), transform.forward);
			// A perspective ray here starts at the camera position. In Unity, the ray from
			// ScreenPointToRay starts on the near clip plane.
			return new Ray(transform.position, transform.rotation * ViewOffset(nx, ny, 1f));
		}
	}
}
