/*
 * Briefly shrinks a target transform on press, then scales it back. A press lerps the scale down
 * over 0.1 s, holds it there while the pointer stays down, then lerps it back. The shrink is to
 * 0.95 for an interactable button and 0.995 when the linked Button is inactive or not
 * interactable. Update runs the phases m_BloopIn, m_Hold and m_BloopOut on unscaled time, so they
 * keep animating while Time.timeScale is 0. Presses are ignored until ignoreOnInstantiateTime runs
 * out.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
public class UIButtonBloop : MonoBehaviour, IEventSystemHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public UnityEngine.Transform m_TransformToBloop;
    public float ignoreOnInstantiateTime = 0f;

    private static readonly float BLOOP_DURATION = 0.1f;
	private static readonly float BLOOP_SCALE = 0.95f;
    private static readonly float NOT_INTERACTABLE_BLOOP_SCALE = 0.995f;

    public Button m_InheritInteractableFrom;

	private bool m_Hold = false;

	private bool m_BloopIn = false;
	private bool m_BloopOut = false;
	private float m_Timer = 0f;
	private Vector3 m_LocalScale = Vector3.one;
	private float m_BloopScale = 0f;

    /// <summary>
    /// Does nothing if the object has no UIButtonBloop.
    /// </summary>
    public static void StopBlooping(GameObject gameObject)
    {
        UIButtonBloop bloop = gameObject.GetComponent<UIButtonBloop>();
        if (bloop == null)
            return;
        bloop.EndCurrentBloop();
    }

    public void BloopEvent(float scale) {
		// A new press during the shrink or the hold is ignored.
		if(m_Hold || m_BloopIn) {
			return;
		}

        if(m_TransformToBloop == null)
        {
            m_TransformToBloop = transform;
        }

		BloopAnimation.StopBlooping(m_TransformToBloop.gameObject);
		ZoopAnimation.StopZooping(m_TransformToBloop.gameObject);

		// A press during the grow-back reverses from the current scale. With 0.03 s elapsed, the
		// shrink timer becomes 0.07, and Lerp(s, s*k, 0.7) equals the current Lerp(s*k, s, 0.3).
		// m_LocalScale is kept so the rest size is not captured mid-animation.
		if(m_BloopOut) {
			m_BloopOut = false;
			m_Timer = Mathf.Max(0, UIButtonBloop.BLOOP_DURATION - m_Timer);
		}
		else {
            // The rest size is captured only when starting from rest.
            m_LocalScale = m_TransformToBloop.localScale;
			m_Timer = 0f;
		}

		m_BloopIn = true;
		m_BloopScale = scale;
	}

    public void BloopEvent() {
        if (m_InheritInteractableFrom == null || (m_InheritInteractableFrom.isActiveAndEnabled && m_InheritInteractableFrom.interactable))
        {
            BloopEvent(UIButtonBloop.BLOOP_SCALE);
        }
        else
        {
            BloopEvent(UIButtonBloop.NOT_INTERACTABLE_BLOOP_SCALE);
        }
            
    }

	
	public void OnPointerDown(PointerEventData eventData) {
        if (ignoreOnInstantiateTime > 0)
        {
            return;
        }
		BloopEvent();
		m_Hold = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		m_Hold = false;
	}

	public void OnPointerUp(PointerEventData eventData) {
		m_Hold = false;
	}

	private void OnDisable()
	{
		m_Hold = false;
		EndCurrentBloop();
	}

	private void Update() {

        if (ignoreOnInstantiateTime > 0)
            ignoreOnInstantiateTime -= Time.deltaTime;

		if(m_BloopIn) {
			m_Timer += Time.unscaledDeltaTime;
			// Vector3.Lerp clamps t to 1, so an overshooting timer still lands exactly on the
			// shrunk scale.
			m_TransformToBloop.localScale = Vector3.Lerp(m_LocalScale, m_LocalScale * m_BloopScale, m_Timer / UIButtonBloop.BLOOP_DURATION);
			
			if(m_Timer > UIButtonBloop.BLOOP_DURATION) {
				m_BloopIn = false;
				m_BloopOut = true;
				m_Timer = 0f;
			}
		}
		else if(m_Hold) {
			// m_BloopOut is already set once the shrink ends, but holding takes priority and keeps
			// the shrunk size until release.
			m_TransformToBloop.localScale = m_LocalScale * m_BloopScale;
		}
		else if(m_BloopOut) {
			m_Timer += Time.unscaledDeltaTime;
			m_TransformToBloop.localScale = Vector3.Lerp(m_LocalScale * m_BloopScale, m_LocalScale, m_Timer / UIButtonBloop.BLOOP_DURATION);

			if(m_Timer > UIButtonBloop.BLOOP_DURATION) {
				m_BloopOut = false;
				m_Timer = 0f;
			}
		}
	}

	private void EndCurrentBloop()
	{
		// When idle it returns early, so the scale is never reset to the default m_LocalScale of
		// one before a press has captured it.
		if (!m_BloopIn && !m_Hold && !m_BloopOut)
		{
			return;
		}

		m_BloopIn = false;
		m_BloopOut = false;
		m_Hold = false;
		m_TransformToBloop.localScale = m_LocalScale;
	}
}
