/*
 * Plays inspector-defined alpha and scale curves on UI elements. A timer restarts on enable and
 * advances each frame, and every handler evaluates its curves at that time minus its own delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnimatorTest : MonoBehaviour 
{
	[System.Serializable]
	public class UIAnimationHandler
	{
		public float m_Delay;
		public RectTransform m_RectTransform;
		public Outline m_Outline;
		public Text m_Text;
		public Image m_Image;
		public AnimationCurve m_AlphaCurve = new AnimationCurve();
		public AnimationCurve m_ScaleXCurve = new AnimationCurve();
		public AnimationCurve m_ScaleYCurve = new AnimationCurve();

		public void Update(float timer)
		{
			timer -= m_Delay;
			if (OnCurve(m_AlphaCurve, timer))
			{
				if (m_Outline != null)
				{
					m_Outline.effectColor = new Color(m_Outline.effectColor.r, m_Outline.effectColor.g, m_Outline.effectColor.b, m_AlphaCurve.Evaluate(timer));
				}
				if (m_Text != null)
				{
					// One alpha value goes to the outline, the text and the image, and each keeps
					// its own RGB.
					m_Text.color = new Color(m_Text.color.r, m_Text.color.g, m_Text.color.b, m_AlphaCurve.Evaluate(timer));
				}
				if (m_Image != null)
				{
					m_Image.color = new Color(m_Image.color.r, m_Image.color.g, m_Image.color.b, m_AlphaCurve.Evaluate(timer));
				}
			}

			if (m_RectTransform != null)
			{
				Vector3 localScale = m_RectTransform.localScale;
				// The x and y scale curves apply separately, and z keeps its current value.
				if (OnCurve(m_ScaleXCurve, timer))
				{
					localScale.x = m_ScaleXCurve.Evaluate(timer);
				}
				if (OnCurve(m_ScaleYCurve, timer))
				{
					localScale.y = m_ScaleYCurve.Evaluate(timer);
				}
				m_RectTransform.localScale = localScale;
			}
		}

		public bool OnCurve(AnimationCurve curve, float time)
		{
			//this way we avoid updating repeatedly at the start/end...
			if (curve == null || curve.keys.Length < 1)
			{
				return false;
			}
			if (time < curve.keys[0].time)
			{
				return false;
			}
			// Past the last key, the frame whose previous time was still inside the curve returns
			// true, so the end value is written once more. Example: last key 1.0, deltaTime 0.02,
			// time 1.01 passes and 1.03 does not.
			if (time - Time.deltaTime > curve.keys[curve.keys.Length - 1].time && time > curve.keys[curve.keys.Length - 1].time)
			{
				return false;
			}
			return true;
		}
	}

	public UIAnimationHandler[] m_AnimationHandlers = new UIAnimationHandler[0];
	private float m_Timer;

	void OnEnable() 
	{
		// Restarts every handler's animation from time zero each time the object is enabled.
		m_Timer = 0.0f;
	}

	void Update ()
	{
		m_Timer += Time.deltaTime;

		foreach (UIAnimationHandler handler in m_AnimationHandlers)
		{
			handler.Update(m_Timer);
		}
	}
}
