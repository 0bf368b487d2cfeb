using UnityEngine;


/// <summary>
/// Adds a "zoop" animation to any UIElement, useful for adding a temporary anim effect
/// </summary>
[DisallowMultipleComponent]
public class ZoopAnimation : MonoBehaviour
{
	public static readonly float ZOOP_DURATION = 0.15f;
	public static readonly float ZOOP_SCALE = 0.95f;

	public static readonly AnimationCurve DEFAULT_CURVE_IN = new AnimationCurve(new Keyframe(0,0f), new Keyframe(0.88f,1.7f) , new Keyframe(1f,1f));
	public static readonly AnimationCurve DEFAULT_CURVE_OUT = AnimationCurve.Linear(0,0,1,1);
	
	//for preventing scale on x or y.
	public bool m_LockXScale = false;
	public bool m_LockYScale = false;

	public Vector3 m_LocalScale = Vector3.one;

	public UITintable m_Fade;
	public Transform m_ScaleTarget;

	private bool m_ActiveAfterZoop = false;
	private bool m_IsZooping = false;
	private float m_ZoopTimer = 0;
	
	private float m_ZoopDuration = ZOOP_DURATION;
	private Vector3 m_OriginScale = Vector3.zero;
	private Vector3 m_DestinationScale = Vector3.zero;
	private AnimationCurve m_ZoopCurve;
	private System.Action m_OnComplete;

	public static void StopZooping(GameObject gameObject)
	{
		ZoopAnimation zoopAnimation = gameObject.GetComponent<ZoopAnimation>();
		
		if (zoopAnimation == null)
		{
			return;
		}

		zoopAnimation.EndCurrentZoop(true);
	}
		
	public static void StartZoop(GameObject gameObject, bool active = true, System.Action onComplete = null)
	{
		ZoopAnimation zoopAnimation = gameObject.GetComponent<ZoopAnimation>();
		if (zoopAnimation == null)
		{
			// Without a ZoopAnimation the callback runs before the object's active state changes.
			if (onComplete != null)
			{
				onComplete();
			}
			gameObject.SetActive(active);
			return;
		}
		zoopAnimation.m_OnComplete = onComplete;
		zoopAnimation.ZoopEvent(active);
		if (!zoopAnimation.IsZooping())
		{
			// Already idle in the requested state, so no zoop will run the callback later.
			System.Action callback = zoopAnimation.m_OnComplete;
			zoopAnimation.m_OnComplete = null;
			if (callback != null)
			{
				callback();
			}
		}
	}

	public static bool CheckForZoop(GameObject gameObject)
	{
		// True if this object or any parent is zooping.
		ZoopAnimation[] zoopAnimations = gameObject.GetComponentsInParent<ZoopAnimation>();

		foreach (ZoopAnimation zoopAnimation in zoopAnimations)
		{
			if (zoopAnimation.IsZooping())
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsZooping()
	{
		return m_IsZooping;
	}

	public void ToggleZoopEvent()
	{
		bool active = !gameObject.activeSelf;
		ZoopEvent(active);
	}

	public void ForcedZoopEvent(bool active)
	{
		ZoopEvent(active, true);
	}
	
	public void ZoopEvent(bool active)
	{
		ZoopEvent(active, false);
	}

	public void ZoopEvent(bool active, bool forceReAnimate)
	{
		ZoopEvent(active, ZOOP_DURATION, ZOOP_SCALE, active ? DEFAULT_CURVE_IN : DEFAULT_CURVE_OUT, forceReAnimate);
	}

	public void ZoopEvent(bool active, float zoopDuration, float zoopScale, AnimationCurve curve, bool forceReAnimate = false)
	{
		//if we are trying to zoop in the same direction we're already going in, don't stop and resume.	
		bool zoopVectorMatches = (m_IsZooping && m_ActiveAfterZoop == active);
		// When idle and already in the requested state nothing happens unless forceReAnimate is
		// set.
		bool alreadyActive = (!forceReAnimate && !m_IsZooping && gameObject.activeSelf == active);
		if (zoopVectorMatches || alreadyActive)
		{
			return;
		}
		
		//if we are currently zooping, and are changing the zoop direction mid zoop, make sure we don't have conflicting blooping

		//end the current zoop
		EndCurrentZoop(true);
		
		//stop blooping in case this button is in the middle of a bloop, as zoop takes priority
		UIButtonBloop.StopBlooping(gameObject);
		BloopAnimation.StopBlooping(gameObject);
		
		// A fade component is added only to UI objects that have a RectTransform.
		if (m_Fade == null && this.GetComponent<RectTransform>() != null)
		{
			m_Fade = gameObject.GetComponent<UITintable>();
			if (m_Fade == null)
			{
				m_Fade = gameObject.AddComponent<UITintable>();
			}
		}
		if (m_ScaleTarget == null)
		{
			m_ScaleTarget = transform;
		}

		//ensure it's set in the active state
		this.gameObject.SetActive(true);

		m_ActiveAfterZoop = active;
		m_IsZooping = true;
		m_ZoopTimer = 0;

		m_ZoopDuration = zoopDuration;

		m_ZoopCurve = curve;

		if (active)
		{
			// Zoop in grows from zoopScale to m_LocalScale, e.g. 0.95 up to 1 through the 1.7
			// overshoot key of the in curve.
			m_OriginScale = Vector3.one * zoopScale;
			m_DestinationScale = m_LocalScale;
			if (m_Fade != null)
			{
				m_Fade.SetAlpha(0);
				m_Fade.StartFadeIn(m_ZoopDuration, null);
			}
		}
		else
		{
			m_OriginScale = m_LocalScale;
			m_DestinationScale = Vector3.one * zoopScale;
			if (m_Fade != null)
			{
				m_Fade.SetAlpha(1);
				m_Fade.StartFadeOut(m_ZoopDuration, null);
			}
		}
	}
	
	protected void Update()
	{
		if (m_IsZooping)
		{
			// Unscaled time keeps the animation running when the game timescale is 0.
			m_ZoopTimer += Time.unscaledDeltaTime;

			// The last frame still applies the clamped final scale after ending, while the object
			// may already be inactive.
			if (m_ZoopTimer > m_ZoopDuration)
			{
				EndCurrentZoop(false);
			}

			float lerpPercent = Mathf.Clamp01(m_ZoopTimer / m_ZoopDuration);
			if (m_ZoopCurve != null)
			{
				lerpPercent = m_ZoopCurve.Evaluate(lerpPercent);
			}

			//lerp from origin to dest
			Vector3 lerpedVector = Vector3.LerpUnclamped(m_OriginScale, m_DestinationScale, lerpPercent);

			if (m_LockXScale)
			{
				lerpedVector.x = m_LocalScale.x;
			}
			if (m_LockYScale)
			{
				lerpedVector.y = m_LocalScale.y;
			}

			m_ScaleTarget.localScale = lerpedVector;
		}
	}

	void EndCurrentZoop(bool interrupted)
	{
		if (!m_IsZooping)
		{
			return;
		}
		m_IsZooping = false;

		// A zoop out deactivates the object here; the scale is then reset so a later zoop starts
		// from full size.
		if (!m_ActiveAfterZoop)
		{
			gameObject.SetActive(false);
		}
		
		m_ScaleTarget.localScale = m_LocalScale;
		
		if (m_Fade != null)
		{
			m_Fade.ImmediatelyFinishFade();
			m_Fade.SetAlpha(1);
		}

		if (!interrupted && m_OnComplete != null)
		{
			m_OnComplete();
			m_OnComplete = null;
		}
	}

	/// <summary>
	/// Disabling mid-zoop ends it as interrupted, so the stored callback is kept without running.
	/// </summary>
	void OnDisable()
	{
		EndCurrentZoop(true);
	}
}
