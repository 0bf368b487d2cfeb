using UnityEngine;

/// <summary>The model of a character on the battlefield: facing and overhead UI offset.</summary>
public class BattleChar : MonoBehaviour
{
	public float overheadOffset = 2f;
	bool m_Flipped;

	/// <summary>Turns the model round to face the other way (enemies and bosses face the heroes).</summary>
	public void flip()
	{
		m_Flipped = !m_Flipped;
		Vector3 e = transform.localEulerAngles;
		transform.localEulerAngles = new Vector3(e.x, e.y + 180f, e.z);
	}

	public bool wasCharFlipped() { return m_Flipped; }

	public Vector3 GetOverheadPosition() { return transform.position + Vector3.up * overheadOffset; }
}
