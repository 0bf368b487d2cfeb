using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen slide of the intro tutorial: loads the named slide prefab from Resources
/// ("Tutorial/<name>"), fills its texts (loc keys) in order and plays it at the given speed.
/// </summary>
public class UITutorialPrefabScreen : MonoBehaviour
{
	public static readonly string PREFAB_PATH = "Tutorial/";

	[SerializeField] private RectTransform m_Content;

	private GameObject m_Instance;
	private string m_LoadedName;

	public bool isLoading { get; private set; }

	public void Setup(string prefabName, Vector3 scale, List<string> texts, float timescale)
	{
		isLoading = true;
		if (m_Instance == null || m_LoadedName != prefabName)
		{
			UnloadTextures();
			GameObject prefab = string.IsNullOrEmpty(prefabName) ? null : Resources.Load<GameObject>(PREFAB_PATH + prefabName);
			if (prefab == null)
			{
				Debug.LogWarning("UITutorialPrefabScreen: no slide prefab " + prefabName);
			}
			else
			{
				Transform parent = m_Content != null ? m_Content : transform;
				m_Instance = Instantiate(prefab, parent, false);
				m_LoadedName = prefabName;
			}
		}
		if (m_Instance != null)
		{
			m_Instance.transform.localScale = scale == Vector3.zero ? Vector3.one : scale;
			if (texts != null)
			{
				Text[] labels = m_Instance.GetComponentsInChildren<Text>(true);
				for (int i = 0; i < labels.Length && i < texts.Count; i++)
					LocUtil.LocalizeAndAssignText(labels[i], texts[i]);
			}
			foreach (Animator animator in m_Instance.GetComponentsInChildren<Animator>(true))
				animator.speed = timescale > 0f ? timescale : 1f;
		}
		isLoading = false;
	}

	/// <summary>
	/// Drops the current slide so its art can be released before the battle.
	/// </summary>
	public void UnloadTextures()
	{
		if (m_Instance != null)
			Destroy(m_Instance);
		m_Instance = null;
		m_LoadedName = null;
	}
}
