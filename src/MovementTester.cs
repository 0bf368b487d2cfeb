/*
 * Moves the object along its forward axis at a preset speed every frame and keeps it within
 * tetherDistance of a start point, either by wrapping back or by reversing direction. A gizmo
 * draws the tether segment.
 */
using UnityEngine;

public class MovementTester : MonoBehaviour {

	public enum Speed
	{
		Hero,
		Enemy,
		Boss
	};

	public enum Movement
	{
		Endless,
		Loop,
		TurnAround
	};

	public Speed testSpeed;
	public Movement movementType = Movement.TurnAround;
	public float tetherDistance = 50f;

	/// <summary>
	/// Indexed by the Speed enum: Hero 18, Enemy 7, Boss 4.5 units per second.
	/// </summary>
	private static readonly float[] SPEEDS = new float[]{18f, 7f, 4.5f};
	private Vector3 originPosition;
	private float speed;

	private void Start()
	{
		originPosition = this.transform.position;
		int speedIndex = (int)testSpeed;
		// When the index is out of range, speed stays 0 and the object never moves.
		if (speedIndex >= SPEEDS.Length || speedIndex < 0)
		{
			Debug.LogError("If you see this alex have done something dumb tell him and he will fix it");
		}
		else
		{
			speed = SPEEDS[speedIndex];
		}
	}

	private void Update()
	{
		transform.position += transform.forward.normalized * speed * Time.deltaTime;
		float distance = Vector3.Distance(transform.position, originPosition);
		if (movementType == Movement.Loop && distance > tetherDistance)
		{
			// The overshoot carries over. With a tether of 50 and a distance of 50.3, the object
			// restarts 0.3 past the origin.
			transform.position = originPosition + transform.forward * (distance - tetherDistance);
		}
		else if (movementType == Movement.TurnAround && distance > tetherDistance)
		{
			// The origin moves to the far end before the flip, so the next leg measures from
			// there, with the overshoot applied on the way back.
			originPosition = originPosition + transform.forward.normalized * tetherDistance;
			transform.forward = -transform.forward;
			transform.position = originPosition + transform.forward.normalized * (distance - tetherDistance);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine(originPosition, originPosition + transform.forward.normalized * tetherDistance);
	}
}
