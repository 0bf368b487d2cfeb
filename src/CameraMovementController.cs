/*
 * Moves its GameObject, normally the main camera, from its current pose to a target pose. Position
 * is interpolated linearly and rotation spherically over a set time, step by step in Update.
 */
using UnityEngine;

/// <summary>Moves the battle camera to a pose over a given time.</summary>
public class CameraMovementController : MonoBehaviour
{
	/// <summary>Half the visible width at distance 1, used to fix the horizontal field of view.</summary>
	public const float FIXED_WIDTH = 0.9f;

	static CameraMovementController s_Instance;
	Core.SimpleTransform m_From, m_To;
	float m_Duration, m_Timer;
	bool m_Moving;

	public static CameraMovementController Get()
	{
		// Lazily attaches to the main camera, or to a new object when there is none. Awake also
		// sets the instance, so a component already in the scene takes over.
		if (s_Instance == null)
		{
			Camera cam = Camera.main;
			GameObject host = cam != null ? cam.gameObject : new GameObject("CameraMovementController");
			s_Instance = host.GetComponent<CameraMovementController>() ?? host.AddComponent<CameraMovementController>();
		}
		return s_Instance;
	}

	void Awake() { s_Instance = this; }

	public bool IsMoving() { return m_Moving; }

	public void StartTransition(Core.SimpleTransform target, float duration)
	{
		// The start pose is a snapshot of the current transform, so a call made mid-transition
		// continues from wherever the camera is.
		m_From = new Core.SimpleTransform(transform);
		m_To = target;
		m_Duration = duration;
		m_Timer = 0f;
		m_Moving = true;
		// A zero or negative duration jumps straight to the target and ends the move, so Update
		// never divides by zero.
		if (duration <= 0f) Apply(1f);
	}

	void Apply(float t)
	{
		transform.position = Vector3.Lerp(m_From.GetPosition(), m_To.GetPosition(), t);
		transform.rotation = Quaternion.Slerp(m_From.GetRotation(), m_To.GetRotation(), t);
		if (t >= 1f) m_Moving = false;
	}

	void Update()
	{
		if (!m_Moving) return;
		m_Timer += Time.deltaTime;
		// Example: with a 2 s duration, 0.5 s elapsed gives t = 0.25. Clamping to 1 ends the move
		// on the frame that overshoots.
		Apply(Mathf.Clamp01(m_Timer / m_Duration));
	}
}
