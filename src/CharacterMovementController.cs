using UnityEngine;

/// <summary>Moves a character along a rail segment's waypoints at SPEED.</summary>
public class CharacterMovementController : MonoBehaviour
{
	/// <summary>Rail travel speed, units per second.</summary>
	public const float SPEED = 6f;

	Waypoint[] m_Path = new Waypoint[0];
	int m_Next;
	public Vector3 m_Offset;

	public bool isMoving { get { return m_Next < m_Path.Length; } }

	public void Move(Waypoint[] path)
	{
		m_Path = path ?? new Waypoint[0];
		m_Next = 0;
	}

	void Update()
	{
		if (!isMoving) return;
		if (m_Path[m_Next] == null) { m_Next++; return; }
		Vector3 target = m_Path[m_Next].transform.position + m_Offset;
		transform.position = Vector3.MoveTowards(transform.position, target, SPEED * Time.deltaTime);
		if (Vector3.Distance(transform.position, target) < 0.01f) m_Next++;
	}
}
