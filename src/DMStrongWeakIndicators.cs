using UnityEngine;

/// <summary>Shows whether the acting hero is strong (modifier above 1) or weak against a character.</summary>
public class DMStrongWeakIndicators : MonoBehaviour
{
	public GameObject m_Strong;
	public GameObject m_Weak;
	public float m_Modifier = 1f;

	public void ShowBonusDamageEffect(float modifier)
	{
		m_Modifier = modifier;
		if (m_Strong != null) m_Strong.SetActive(modifier > 1f + Core.Util.EPSILON);
		if (m_Weak != null) m_Weak.SetActive(modifier < 1f - Core.Util.EPSILON);
	}

	public void ClearBonusDamageEffects()
	{
		m_Modifier = 1f;
		if (m_Strong != null) m_Strong.SetActive(false);
		if (m_Weak != null) m_Weak.SetActive(false);
	}
}
