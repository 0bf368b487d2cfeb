/*
 * Holds a position and rotation as values, so the Transform constructor keeps them as they are at
 * the time of the call and later moves of that Transform don't change them.
 */
using UnityEngine;

namespace Core
{
	/// <summary>A position and rotation, without a GameObject.</summary>
	public class SimpleTransform
	{
		Vector3 m_Position;
		Quaternion m_Rotation;

		public SimpleTransform(Vector3 position, Quaternion rotation)
		{
			m_Position = position;
			m_Rotation = rotation;
		}

		public SimpleTransform(Transform t) : this(t.position, t.rotation) { }

		public Vector3 GetPosition() { return m_Position; }
		public Quaternion GetRotation() { return m_Rotation; }
	}
}
