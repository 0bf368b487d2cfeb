/*
 * Builds a button panel for trying status-effect materials on a test object. One button applies a
 * random material and one ends it, and each material gets its own apply, pulse and end buttons.
 * The IDs that StatusEffects returns are stored per button group, so pulse and end act on the
 * latest applied instance. Fade and UnFade run a fade on every material slot of the test object's
 * renderers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StatusEffectTester : MonoBehaviour {

	private List<FadeBehaviour.FadeTarget> targs = new List<FadeBehaviour.FadeTarget>();
	/// <summary>
	/// Slot 0 holds the ID of the latest random effect and slot i+1 holds that of material i. A
	/// value of -1 means nothing has been applied yet.
	/// </summary>
	private int[] m_EffectIDs = new int[0];

	public Button m_Button;
	public GameObject m_Tester;
	public Transform m_ButtonParent;
	public Material[] m_Effects = new Material[0];

	void Start () {
		m_EffectIDs = new int[m_Effects.Length + 1];
		m_EffectIDs[0] = -1;
		m_Button.onClick.RemoveAllListeners();
		// The scene button itself becomes the random-test button and is the template that every
		// other button is cloned from.
		m_Button.onClick.AddListener(() => TestRandomEffect());
		m_Button.transform.SetParent(m_ButtonParent);
		m_Button.GetComponentInChildren<Text>().text = "Test Rando";
		Button rb = Instantiate(m_Button);
		rb.onClick.RemoveAllListeners();
		rb.onClick.AddListener(() => EndEffect(0));
		rb.transform.SetParent(m_ButtonParent);
		rb.GetComponentInChildren<Text>().text = "End Rando";
		for (int i = 0; i < m_Effects.Length; i++)
		{
			m_EffectIDs[i + 1] = -1;
			// Copied into a per-iteration local so each lambda keeps its own index instead of
			// sharing the loop variable.
			int effectIndex = i + 1;
			Button test = Instantiate(m_Button);
			// Clears whatever listeners the clone carries before adding this button's own.
			test.onClick.RemoveAllListeners();
			test.onClick.AddListener(() => TestEffect(effectIndex));
			test.transform.SetParent(m_ButtonParent);
			test.GetComponentInChildren<Text>().text = "Test " + i;
			Button pulse = Instantiate(m_Button);
			pulse.onClick.RemoveAllListeners();
			pulse.onClick.AddListener(() => PulseEffect(effectIndex));
			pulse.transform.SetParent(m_ButtonParent);
			pulse.GetComponentInChildren<Text>().text = "Pulse " + i;
			Button end = Instantiate(m_Button);
			end.onClick.RemoveAllListeners();
			end.onClick.AddListener(() => EndEffect(effectIndex));
			end.transform.SetParent(m_ButtonParent);
			end.GetComponentInChildren<Text>().text = "End " + i;
		}
	}
	
	public void Fade()
	{
		targs.Clear();
		foreach (Renderer childRenderer in m_Tester.GetComponentsInChildren<Renderer>())
		{
			for (int i = 0; i < childRenderer.materials.Length; i++)
			{
				targs.Add(new FadeBehaviour.FadeTarget(childRenderer, i, FadeBehaviour.DEFAULT_FADE_SHADER));
			}
		}
		foreach (FadeBehaviour.FadeTarget targ in targs)
		{
			targ.StartFade(new FadeBehaviour.FadeDetails(new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.0f, 1.0f, 1.0f), true);
		}
	}

	public void UnFade()
	{
		// Reverses only the targets gathered by the latest Fade. Before any Fade the list is empty
		// and nothing happens.
		foreach (FadeBehaviour.FadeTarget targ in targs)
		{
			targ.StartFade(targ.InstantiateReverseFade(new FadeBehaviour.FadeDetails(new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), 0.0f, 1.0f, 1.0f)), true);
		}
	}

	public void TestRandomEffect()
	{
		int rand = Random.Range(0, m_Effects.Length);
		m_EffectIDs[0] = StatusEffects.ApplyEffect(m_Tester, m_Effects[rand]);
	}

	public void TestEffect(int index)
	{
		// The button index is one above the material index because slot 0 belongs to the random
		// button.
		m_EffectIDs[index] = StatusEffects.ApplyEffect(m_Tester, m_Effects[index - 1]);
	}

	public void EndEffect(int index)
	{
		StatusEffects.EndEffect(m_Tester, m_EffectIDs[index]);
	}

	public void PulseEffect(int index)
	{
		StatusEffects.PulseEffect(m_Tester, m_EffectIDs[index]);
	}
}
