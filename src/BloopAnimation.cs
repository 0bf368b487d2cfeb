using UnityEngine;

/// <summary>
/// Press "bloop" of a non-UI object: shrinks to m_BloopScale and grows back (unscaled time).
/// StopBlooping snaps an object back to its base scale.
/// </summary>
public class BloopAnimation : MonoBehaviour
{
	public float m_BloopScale = 0.9f;
	public float m_Duration = 0.1f;
	Vector3 m_BaseScale = Vector3.one;
	float m_Timer = -1f;

	void Awake() { m_BaseScale = transform.localScale; }

	public void Bloop()
	{
		m_Timer = 0f;
	}

	public void EndCurrentBloop()
	{
		m_Timer = -1f;
		transform.localScale = m_BaseScale;
	}

	public static void StopBlooping(GameObject gameObject)
	{
		if (gameObject == null) return;
		BloopAnimation bloop = gameObject.GetComponent<BloopAnimation>();
		if (bloop != null) bloop.EndCurrentBloop();
	}

	void Update()
	{
		if (m_Timer < 0f) return;
		m_Timer += Time.unscaledDeltaTime;
		float t = m_Timer / (2f * m_Duration);
		if (t >= 1f)
		{
			EndCurrentBloop();
			return;
		}
		float s = t < 0.5f ? Mathf.Lerp(1f, m_BloopScale, t * 2f) : Mathf.Lerp(m_BloopScale, 1f, (t - 0.5f) * 2f);
		transform.localScale = m_BaseScale * s;
	}
}
