using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints and fades a UI object: alpha goes to a CanvasGroup when there is one, else to every
/// Graphic under it; colour cross-fades act on the Graphics. Fades run on unscaled time and call
/// their callback when they end (or are finished early).
/// </summary>
public class UITintable : MonoBehaviour
{
	[SerializeField] CanvasGroup m_CanvasGroup;

	float m_Alpha = 1f;
	Color m_Tint = Color.white;
	readonly Dictionary<Graphic, Color> m_BaseColors = new Dictionary<Graphic, Color>();

	bool m_Fading;
	float m_FadeTime, m_FadeDuration, m_FromAlpha, m_ToAlpha;
	bool m_CrossFading;
	Color m_FromTint, m_ToTint;
	Action m_OnComplete;

	public float alpha { get { return m_Alpha; } }
	public Color tint { get { return m_Tint; } }
	public bool IsFading { get { return m_Fading || m_CrossFading; } }

	/// <summary>Sets a graphic's own colour and remembers it as the colour tints multiply.</summary>
	public static void SetBaseColor(Graphic graphic, Color color)
	{
		if (graphic == null)
			return;
		UITintable t = graphic.GetComponentInParent<UITintable>();
		if (t != null)
		{
			t.m_BaseColors[graphic] = color;
			t.ApplyColor(graphic);
		}
		else
			graphic.color = color;
	}

	public void SetAlpha(float alpha)
	{
		m_Alpha = Mathf.Clamp01(alpha);
		Apply();
	}

	public void SetTint(Color color)
	{
		m_Tint = color;
		Apply();
	}

	public void StartFadeIn(float duration, Action onComplete)
	{
		StartFade(1f, duration, onComplete);
	}

	public void StartFadeOut(float duration, Action onComplete)
	{
		StartFade(0f, duration, onComplete);
	}

	public void StartFade(float toAlpha, float duration, Action onComplete)
	{
		FinishPending();
		m_FromAlpha = m_Alpha;
		m_ToAlpha = Mathf.Clamp01(toAlpha);
		Begin(duration, onComplete);
		m_Fading = true;
		if (duration <= 0f)
			ImmediatelyFinishFade();
	}

	public void StartCrossFade(Color toColor, float duration, Action onComplete)
	{
		FinishPending();
		m_FromTint = m_Tint;
		m_ToTint = toColor;
		Begin(duration, onComplete);
		m_CrossFading = true;
		if (duration <= 0f)
			ImmediatelyFinishFade();
	}

	/// <summary>Jumps a running fade to its end value and calls its callback.</summary>
	public void ImmediatelyFinishFade()
	{
		if (!IsFading)
			return;
		if (m_Fading)
			m_Alpha = m_ToAlpha;
		if (m_CrossFading)
			m_Tint = m_ToTint;
		m_Fading = m_CrossFading = false;
		Apply();
		Action done = m_OnComplete;
		m_OnComplete = null;
		if (done != null)
			done();
	}

	void Begin(float duration, Action onComplete)
	{
		m_FadeTime = 0f;
		m_FadeDuration = duration;
		m_OnComplete = onComplete;
	}

	void FinishPending()
	{
		if (IsFading)
			ImmediatelyFinishFade();
	}

	void Update()
	{
		if (!IsFading)
			return;
		m_FadeTime += Time.unscaledDeltaTime;
		if (m_FadeTime >= m_FadeDuration)
		{
			ImmediatelyFinishFade();
			return;
		}
		float t = m_FadeTime / m_FadeDuration;
		if (m_Fading)
			m_Alpha = Mathf.Lerp(m_FromAlpha, m_ToAlpha, t);
		if (m_CrossFading)
			m_Tint = Color.Lerp(m_FromTint, m_ToTint, t);
		Apply();
	}

	void Apply()
	{
		if (m_CanvasGroup == null)
			m_CanvasGroup = GetComponent<CanvasGroup>();
		if (m_CanvasGroup != null)
			m_CanvasGroup.alpha = m_Alpha;
		foreach (Graphic g in GetComponentsInChildren<Graphic>(true))
			ApplyColor(g);
	}

	void ApplyColor(Graphic g)
	{
		Color baseColor;
		if (!m_BaseColors.TryGetValue(g, out baseColor))
			m_BaseColors[g] = baseColor = g.color;
		Color c = baseColor * m_Tint;
		if (m_CanvasGroup == null)
			c.a *= m_Alpha;
		g.color = c;
	}
}
