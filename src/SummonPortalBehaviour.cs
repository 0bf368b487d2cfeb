using UnityEngine;

/// <summary>The summoning portal: runs the summon effect for m_SummonDuration and shows the hero models.</summary>
public class SummonPortalBehaviour : MonoBehaviour
{
	public float m_SummonDuration = 3f;
	public bool m_isSummoning = false;
	public GameObject[] m_Models = new GameObject[0];

	float m_Timer;

	public void StartSummon()
	{
		m_isSummoning = true;
		m_Timer = 0f;
	}

	public void HideModels()
	{
		foreach (GameObject m in m_Models)
			if (m != null)
				m.SetActive(false);
	}

	void Update()
	{
		if (!m_isSummoning)
			return;
		m_Timer += Time.deltaTime;
		if (m_Timer >= m_SummonDuration)
			m_isSummoning = false;
	}
}
