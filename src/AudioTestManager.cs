using UnityEngine;

/// <summary>
/// Tracks when the music and test fades are due, measured from OnEnable, after a lead-in.
/// </summary>
public class AudioTestManager : MonoBehaviour
{
	public AudioClip	m_StartMusicClip;
	public AudioClip	m_StingClip;
	public AudioClip	m_EndMusicClip;
	public float		m_FadeDuration = 1f;
	public float		m_LeadIn = 2f;
	public float		m_Overlap;

	private bool		m_MusicFaded = false;
	private bool		m_TestFaded = false;

	private float		m_Timer = 0f;

	/// <summary>
	/// Called at instantiate or when script is enabled after being disabled.
	/// </summary>
	void OnEnable()
	{
		// Restarting the timer on re-enable re-bases the schedule, but the two fade flags are
		// never cleared, so each fires once per component.
		m_Timer = 0f;
	}

	/// <summary>
	/// Called every frame to detect requisite events for fading the audio tracks.
	/// </summary>
	void Update()
	{
		m_Timer += Time.deltaTime;

		// Effective timer.
		float tTime = m_Timer - m_LeadIn;
		if( m_MusicFaded == false && tTime > 0 )
		{
			m_MusicFaded = true;
		}
		// The test flag trips m_Overlap seconds before a full fade has elapsed; with defaults 1
		// and 0 that is 3 seconds after enable.
		if( m_TestFaded == false && tTime > m_FadeDuration - m_Overlap )
		{
			m_TestFaded = true;
		}
	}
}
