using UnityEngine;

/// <summary>
/// Scene holder for boss intros: the battle HUD, the intro prefab to play and the boss object.
/// </summary>
public class IntroManager : MonoBehaviour
{
	private static IntroManager s_Instance;

	public GameObject m_BattleHUD;
	public IntroController m_IntroTestPrefab;
	public GameObject m_Boss;

	public static IntroManager Get()
	{
		if (s_Instance == null)
			s_Instance = FindObjectOfType<IntroManager>();
		return s_Instance;
	}

	private void Awake()
	{
		s_Instance = this;
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
			s_Instance = null;
	}
}
