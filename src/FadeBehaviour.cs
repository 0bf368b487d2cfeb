using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Colour fades on renderer materials. A FadeTarget names one material slot of a renderer;
/// StartFade runs a FadeDetails (from/to colour, delay, duration, strength) on it, ticked by a
/// shared FadeBehaviour runner, and invokes the details' onComplete at the end.
/// </summary>
public class FadeBehaviour : MonoBehaviour
{
	public const string DEFAULT_FADE_SHADER = "Custom/UnlitFade";

	[Serializable]
	public class FadeDetails
	{
		public Color from = Color.white;
		public Color to = Color.white;
		public float delay;
		public float duration = 1f;
		/// <summary>How far toward 'to' the fade goes (1 = all the way).</summary>
		public float strength = 1f;
		public UnityEvent onComplete = new UnityEvent();

		public FadeDetails() { }

		public FadeDetails(Color from, Color to, float delay, float duration, float strength)
		{
			this.from = from;
			this.to = to;
			this.delay = delay;
			this.duration = duration;
			this.strength = strength;
		}
	}

	[Serializable]
	public class FadeTarget
	{
		public Renderer m_Renderer;
		public int m_MaterialIndex;
		public string m_FadeShader = DEFAULT_FADE_SHADER;

		[NonSerialized] internal FadeDetails m_Details;
		[NonSerialized] internal float m_Time;
		[NonSerialized] internal bool m_Unscaled;
		[NonSerialized] Shader m_OriginalShader;

		public FadeTarget() { }

		public FadeTarget(Renderer renderer, int materialIndex, string fadeShader)
		{
			m_Renderer = renderer;
			m_MaterialIndex = materialIndex;
			m_FadeShader = fadeShader;
		}

		public bool IsFading { get { return m_Details != null; } }

		public Material GetMaterial()
		{
			if (m_Renderer == null)
				return null;
			Material[] mats = m_Renderer.materials;
			return m_MaterialIndex >= 0 && m_MaterialIndex < mats.Length ? mats[m_MaterialIndex] : null;
		}

		/// <summary>Starts (or restarts) a fade; useFadeShader swaps in the fade shader for its duration.</summary>
		public void StartFade(FadeDetails details, bool useFadeShader, bool unscaledTime = false)
		{
			if (details == null)
				return;
			Material mat = GetMaterial();
			if (useFadeShader && mat != null && !string.IsNullOrEmpty(m_FadeShader))
			{
				if (m_OriginalShader == null)
					m_OriginalShader = mat.shader;
				mat.shader = Shader.Find(m_FadeShader);
			}
			m_Details = details;
			m_Time = 0f;
			m_Unscaled = unscaledTime;
			SetColor(details.from);
			Runner().Add(this);
		}

		/// <summary>A copy running the other way, with its own (empty) onComplete.</summary>
		public FadeDetails InstantiateReverseFade(FadeDetails details)
		{
			return new FadeDetails(details.to, details.from, details.delay, details.duration, details.strength);
		}

		public void StopFade()
		{
			m_Details = null;
		}

		internal bool Tick(float dt)
		{
			FadeDetails d = m_Details;
			if (d == null)
				return true;
			m_Time += dt;
			float t = d.duration > 0f ? Mathf.Clamp01((m_Time - d.delay) / d.duration) : (m_Time >= d.delay ? 1f : 0f);
			SetColor(Color.Lerp(d.from, d.to, t * d.strength));
			if (t < 1f)
				return false;
			m_Details = null;
			Material mat = GetMaterial();
			if (m_OriginalShader != null && mat != null)
			{
				mat.shader = m_OriginalShader;
				m_OriginalShader = null;
			}
			d.onComplete.Invoke();
			return m_Details == null;
		}

		void SetColor(Color c)
		{
			Material mat = GetMaterial();
			if (mat != null)
				mat.color = c;
		}
	}

	static FadeBehaviour s_Runner;
	readonly List<FadeTarget> m_Targets = new List<FadeTarget>();

	static FadeBehaviour Runner()
	{
		if (s_Runner == null)
		{
			GameObject go = new GameObject("FadeBehaviour");
			DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<FadeBehaviour>();
		}
		return s_Runner;
	}

	void Add(FadeTarget target)
	{
		if (!m_Targets.Contains(target))
			m_Targets.Add(target);
	}

	void Update()
	{
		foreach (FadeTarget t in m_Targets.ToArray())
		{
			if (t.Tick(t.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
				m_Targets.Remove(t);
		}
	}
}
