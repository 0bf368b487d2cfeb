using UnityEngine;
using UnityEngine.Events;

/// <summary>While enabled, the device back key (Escape) invokes m_OnBack.</summary>
public class AndroidBackButton : MonoBehaviour
{
	public UnityEvent m_OnBack = new UnityEvent();

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && m_OnBack != null) m_OnBack.Invoke();
	}
}
