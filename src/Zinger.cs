/*
 * Moves and turns its object from the pose stored at Start toward m_Target's pose, optionally
 * scaling it, over m_AnimationDuration seconds after m_Delay, shaped by m_AnimationCurve.
 * ZingEvent restarts the run, and ResetEvent puts the stored pose back. A finished run calls
 * m_OnComplete once, then stops or destroys the object.
 */
using UnityEngine;

public class Zinger : MonoBehaviour
{
	public Transform m_Target;
	public bool m_Loop = false;
	public bool m_DestroyOnComplete = false;

	public bool m_ZingOnEnable = true;

	public float m_AnimationDuration = 1.0f;
	public AnimationCurve m_AnimationCurve = AnimationCurve.Linear(0,0,1,1);
	public float m_Delay = 0.0f;
	public float m_AnimationArc = 0.0f;

	public bool m_AnimateScale = false;
	public float m_StartScale = 1.0f;
	public float m_EndScale = 1.0f;

	[System.NonSerialized]
	public System.Action m_OnComplete;

	bool m_Initialized = false;
	bool m_Zinging = false;
	float m_Timer = 0.0f;

	Vector3 m_OriginPosition = Vector3.zero;
	Quaternion m_OriginRotation = Quaternion.identity;
	Vector3 m_OriginScale = Vector3.zero;

	public void ResetEvent()
	{
		if( m_Initialized )
		{
			m_Timer = 0;
			m_Zinging = false;
			transform.position = m_OriginPosition;
			transform.rotation = m_OriginRotation;
			transform.localScale = m_OriginScale;
		}
	}

	public void ZingEvent()
	{
		m_Timer = 0;
		m_Zinging = true;
	}

	void Initialize ()
	{
		m_OriginPosition = transform.position;
		m_OriginRotation = transform.rotation;
		m_OriginScale = transform.localScale;
		m_Initialized = true;
	}

	void Start()
	{
		Initialize();
		if( m_ZingOnEnable )
		{
			ZingEvent();
		}
	}

	void OnEnable()
	{
		// On the first enable this runs before Start, so m_Initialized is still false and Start
		// begins the zing instead.
		if( m_Initialized && m_ZingOnEnable )
		{
			ZingEvent();
			//we want to maintain the same position/rotation/scale we started.
			Update();
		}
	}

	void Update ()
	{
		if( m_Zinging )
		{
			m_Timer += Time.deltaTime;

			if( m_Timer < m_Delay ) return;
			float timer = ( m_Timer - m_Delay );
			float curveValue = m_AnimationCurve.Evaluate(Mathf.Clamp01(timer / m_AnimationDuration));

			transform.position = Core.Util.LerpArc2( m_OriginPosition, m_Target.position, m_AnimationArc, curveValue );
			transform.rotation = Quaternion.Slerp(m_OriginRotation, m_Target.rotation, curveValue );

			// Scales the stored scale, so an m_EndScale of 2 doubles it by the end.
			transform.localScale = m_OriginScale * Mathf.LerpUnclamped(m_StartScale, m_EndScale, curveValue );

			if(m_Loop)
			{
				// Wraps the timer over delay plus duration. For example, with a 1 s duration and
				// 0.5 s delay, 1.6 becomes 0.1, so each loop waits out the delay again and never
				// completes.
				m_Timer = m_Timer % (m_AnimationDuration + m_Delay);
			}
			else if( timer > m_AnimationDuration )
			{
				// Completion needs the timer past the duration, so the pose above was already set
				// at the curve's end.
				if( m_OnComplete != null )
				{
					m_OnComplete();
					m_OnComplete = null;
				}

				if( m_DestroyOnComplete )
				{
					Destroy(gameObject);
				}
				else
				{
					m_Zinging = false;
				}
			}
		}
	}
}
