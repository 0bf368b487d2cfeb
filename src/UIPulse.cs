using UnityEngine;

/// <summary>Scales its object up and down around its base scale while enabled (unscaled time).</summary>
public class UIPulse : MonoBehaviour
{
	public float m_Amount = 0.05f;
	public float m_Speed = 4f;
	Vector3 m_BaseScale = Vector3.one;
	float m_Time;

	void OnEnable()
	{
		m_BaseScale = transform.localScale;
		m_Time = 0f;
	}

	void Update()
	{
		m_Time += Time.unscaledDeltaTime;
		transform.localScale = m_BaseScale * (1f + Mathf.Sin(m_Time * m_Speed) * m_Amount);
	}

	void OnDisable()
	{
		transform.localScale = m_BaseScale;
	}
}
