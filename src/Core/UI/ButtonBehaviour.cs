using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Core.UI
{
	/// <summary>
	/// A button that tells a tap (onClick, on release) from a press held past m_HoldTime (onHold,
	/// fired once while held; the release then does not click).
	/// </summary>
	public class ButtonBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
	{
		public UnityEvent onClick = new UnityEvent();
		public UnityEvent onHold = new UnityEvent();
		public float m_HoldTime = 0.4f;
		[SerializeField] bool m_Interactable = true;

		bool m_Pressed;
		bool m_HoldFired;
		float m_PressTime;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; if (!value) m_Pressed = false; }
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!m_Interactable)
				return;
			m_Pressed = true;
			m_HoldFired = false;
			m_PressTime = Time.unscaledTime;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			bool click = m_Pressed && !m_HoldFired && m_Interactable;
			m_Pressed = false;
			if (click)
				onClick.Invoke();
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (!m_HoldFired)
				m_Pressed = false;
		}

		/// <summary>A tap as a wired button would get it.</summary>
		public void Click()
		{
			if (m_Interactable)
				onClick.Invoke();
		}

		void Update()
		{
			if (m_Pressed && !m_HoldFired && Time.unscaledTime - m_PressTime >= m_HoldTime)
			{
				m_HoldFired = true;
				onHold.Invoke();
			}
		}
	}
}
