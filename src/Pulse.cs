/*
 * Loops a fade back and forth forever. Each fade's completion starts the opposite fade on the same
 * target, so forward and reverse fades alternate.
 */
using UnityEngine;
using UnityEngine.Events;

public class Pulse : MonoBehaviour {

	public FadeBehaviour.FadeTarget m_FadeTarget;
	public FadeBehaviour.FadeDetails m_FadeDetails;
	private FadeBehaviour.FadeDetails m_ReverseFadeDetails;
	private bool m_Reverse = false;

#region Unity overrides
	void Start () {
		m_FadeDetails.onComplete.AddListener( () => {
			LoopPulse();
		});

		m_FadeTarget.StartFade(m_FadeDetails, false, true);

		m_ReverseFadeDetails = m_FadeTarget.InstantiateReverseFade(m_FadeDetails);
		m_ReverseFadeDetails.onComplete.AddListener( () => {
			LoopPulse();
		});
	}
#endregion

	private void LoopPulse() {
		// Toggled before choosing, so the opening forward fade's completion starts the reverse
		// fade.
		m_Reverse = !m_Reverse;
		if (m_Reverse) {
			m_FadeTarget.StartFade(m_ReverseFadeDetails, false, true);
		} else {
			m_FadeTarget.StartFade(m_FadeDetails, false, true);
		}
	}
}
