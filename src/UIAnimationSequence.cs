/*
 * Plays an inspector-configured timeline of UI steps, each at its own start time: UnityEvents,
 * zoop scales, Spine animations, fades and cross-fades. Play starts steps with zero timing at once
 * and queues the rest as index-bound actions. Update advances a timer and fires each queued action
 * once the timer passes its time. Started Spine chains, fades and cross-fades push m_Duration out
 * to their end time; events and zoops do not. Playback stops once the timer exceeds m_Duration and
 * the queue is empty.
 */
using Core;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIAnimationSequence : MonoBehaviour
{
	[SerializeField] private bool m_PlayOnEnable = false;
	[Space]
	[SerializeField] private EventSequenceElement[] m_EventSequence = new EventSequenceElement[0];
	[SerializeField] private ZoopSequenceElement[] m_ZoopSequence = new ZoopSequenceElement[0];
	[SerializeField] private SpineSequenceElement[] m_SpineSequence = new SpineSequenceElement[0];
	[SerializeField] private FadeSequenceElement[] m_FadeSequence = new FadeSequenceElement[0];
	[SerializeField] private CrossFadeSequenceElement[] m_CrossFadeSequence = new CrossFadeSequenceElement[0];

	private bool m_Playing = false;
	private float m_Timer = 0f;
	private float m_Duration = 0f;

	/// <summary>
	/// These are the steps not yet started. Each holds its Start method, the index into its element
	/// array, and its start time in seconds after Play.
	/// </summary>
	private List<SequenceAction> m_CurrentSequence = new List<SequenceAction>();

	public void Play() {
		m_Playing = true;
		m_Timer = 0f;
		m_CurrentSequence.Clear();

		for (int i = 0; i < m_EventSequence.Length; i++) {
			// A near-zero timing counts as immediate, so the step runs inside Play instead of
			// waiting for the first Update tick.
			if (Util.Approximately(m_EventSequence[i].m_Timing, 0)) {
				StartEvent(i);
			}
			else {
				SequenceAction action = new SequenceAction(StartEvent, i, m_EventSequence[i].m_Timing);
				m_CurrentSequence.Add(action);
			}
		}

		for (int i = 0; i < m_ZoopSequence.Length; i++) {
			if (Util.Approximately(m_ZoopSequence[i].m_Timing, 0)) {
				StartZoop(i);
			}
			else {
				SequenceAction action = new SequenceAction(StartZoop, i, m_ZoopSequence[i].m_Timing);
				m_CurrentSequence.Add(action);
			}
		}		

		for (int i = 0; i < m_SpineSequence.Length; i++) {
			if (Util.Approximately(m_SpineSequence[i].m_Timing, 0)) {
				StartSpineAnimation(i);
			}
			else {
				SequenceAction action = new SequenceAction(StartSpineAnimation, i, m_SpineSequence[i].m_Timing);
				m_CurrentSequence.Add(action);
			}
		}	

		for (int i = 0; i < m_FadeSequence.Length; i++) {
			if (Util.Approximately(m_FadeSequence[i].m_Timing, 0)) {
				StartFade(i);
			}
			else {
				SequenceAction action = new SequenceAction(StartFade, i, m_FadeSequence[i].m_Timing);
				m_CurrentSequence.Add(action);
			}
		}	

		for (int i = 0; i < m_CrossFadeSequence.Length; i++) {
			if (Util.Approximately(m_CrossFadeSequence[i].m_Timing, 0)) {
				StartCrossFade(i);
			}
			else {
				SequenceAction action = new SequenceAction(StartCrossFade, i, m_CrossFadeSequence[i].m_Timing);
				m_CurrentSequence.Add(action);
			}
		}
	}

	
	public bool IsPlaying() {
		return m_Playing;
	}

	private void StartEvent(int index) {
		m_EventSequence[index].m_Event.Invoke();
	}

	/// <summary>
	/// Every zoop setting comes from the element, including a curve that may be null. The final
	/// true is passed on as given.
	/// </summary>
	private void StartZoop(int index) {
		m_ZoopSequence[index].m_Target.ZoopEvent(m_ZoopSequence[index].m_ActiveAfterZoop, m_ZoopSequence[index].m_ZoopDuration, m_ZoopSequence[index].m_ZoopScale, m_ZoopSequence[index].m_AnimationCurve, true);
	}

	private void StartSpineAnimation(int index) {
		if(m_SpineSequence[index].m_Target != null) {
			m_SpineSequence[index].m_Target.gameObject.SetActive(true);
			if (!Str.IsEmpty(m_SpineSequence[index].m_InitialSkinName)) {
				m_SpineSequence[index].m_Target.initialSkinName = m_SpineSequence[index].m_InitialSkinName;
			}
			m_SpineSequence[index].m_Target.startingAnimation = m_SpineSequence[index].m_InitialAnimationName;
			m_SpineSequence[index].m_Target.startingLoop = false;
			// Re-initialising applies the skin and starting animation set just above, so track 0
			// holds that clip when GetCurrent reads it.
			m_SpineSequence[index].m_Target.Initialize(true);

			TrackEntry entry = m_SpineSequence[index].m_Target.AnimationState.GetCurrent(0);
			// animTimer is sequence time: the current m_Timer plus the clip length divided by
			// timeScale. For example, timer 0.5, a 2 s clip and timeScale 2 give 1.5.
			float animTimer = m_Timer + (entry.Animation.Duration / m_SpineSequence[index].m_Target.timeScale);
			foreach (SpineSequenceElement.AddedAnimationInfo addedAnimation in m_SpineSequence[index].m_AddedAnimations) {
				// Each queued clip's scaled length advances animTimer, so m_Duration covers the
				// whole chain. For example, adding a 1 s clip at timeScale 2 moves 1.5 to 2.0.
				TrackEntry addedEntry = m_SpineSequence[index].m_Target.AnimationState.AddAnimation(0, addedAnimation.m_AnimationName, addedAnimation.m_Loop, animTimer + addedAnimation.m_TimingOffest);
				animTimer += addedEntry.Animation.Duration / m_SpineSequence[index].m_Target.timeScale;
			}

			// m_Duration only grows here, so the longest-running step decides when playback ends.
			m_Duration = Mathf.Max(m_Duration, animTimer);
		}

		if (m_SpineSequence[index].m_AltTarget != null) {
			m_SpineSequence[index].m_AltTarget.gameObject.SetActive(true);
			if (!Str.IsEmpty(m_SpineSequence[index].m_InitialSkinName)) {
				m_SpineSequence[index].m_AltTarget.initialSkinName = m_SpineSequence[index].m_InitialSkinName;
			}

			// Unlike the graphic target, this skeleton is not re-initialised; track 0 is replaced
			// directly with the initial clip.
			TrackEntry entry = m_SpineSequence[index].m_AltTarget.state.SetAnimation(0, m_SpineSequence[index].m_InitialAnimationName, false);
			float animTimer = m_Timer + (entry.Animation.Duration / m_SpineSequence[index].m_AltTarget.timeScale);

			foreach (SpineSequenceElement.AddedAnimationInfo addedAnimation in m_SpineSequence[index].m_AddedAnimations) {
				TrackEntry addedEntry = m_SpineSequence[index].m_AltTarget.state.AddAnimation(0, addedAnimation.m_AnimationName, addedAnimation.m_Loop, animTimer + addedAnimation.m_TimingOffest);
				animTimer += addedEntry.Animation.Duration / m_SpineSequence[index].m_AltTarget.timeScale;
			}

			m_Duration = Mathf.Max(m_Duration, animTimer);
		}
	}

	private void StartFade(int index) {
		m_FadeSequence[index].m_Target.gameObject.SetActive(true);
		m_FadeSequence[index].m_Target.StartFade(m_FadeSequence[index].m_FadeTo, m_FadeSequence[index].m_Duration, null);
		// The end time is measured from the current timer, so a fade queued at 0.4 s lasting 0.3 s
		// keeps playback alive until 0.7 s.
		m_Duration = Mathf.Max(m_Duration, m_Timer + m_FadeSequence[index].m_Duration);
	}

	private void StartCrossFade(int index) {
		m_CrossFadeSequence[index].m_Target.gameObject.SetActive(true);
		m_CrossFadeSequence[index].m_Target.StartCrossFade(m_CrossFadeSequence[index].m_CrossFadeTo, m_CrossFadeSequence[index].m_Duration, null);
		m_Duration = Mathf.Max(m_Duration, m_Timer + m_CrossFadeSequence[index].m_Duration);
	}

	private void OnEnable() {
		if (m_PlayOnEnable) {
			Play();
		}
	}

	private void OnDisable() {
		// Pending steps are dropped; steps that have already started are not reverted.
		m_Playing = false;
		m_Timer = 0f;
		m_CurrentSequence.Clear();
	}

	private void Update() {
		if (m_Playing) {
			// Scaled deltaTime is used, so the sequence stalls while Time.timeScale is 0.
			m_Timer += Time.deltaTime;

			for (int i = 0; i < m_CurrentSequence.Count; i++) {
				// A started step may raise m_Duration, which the end check below reads in the same
				// frame.
				if (m_Timer > m_CurrentSequence[i].m_Timing) {
					m_CurrentSequence[i].m_Action(m_CurrentSequence[i].m_Index);
					m_CurrentSequence.RemoveAt(i);
					// Stepping back after RemoveAt keeps the loop on the element that shifted into
					// slot i.
					i--;
				}
			}

			// Both conditions must hold, so a queued step beyond every known duration still keeps
			// playback running.
			if (m_Timer > m_Duration && m_CurrentSequence.Count <= 0) {
				m_Playing = false;
				m_Timer = 0f;
				m_CurrentSequence.Clear();
			}
		}
	}

	[Serializable]
	public class ScaleAnimationSequenceElement
	{
		public ZoopAnimation m_Target = null;
		public float m_Timing = 0;
		public bool m_ActiveAfterZoop = true;
		public float m_Duration = ZoopAnimation.ZOOP_DURATION;
		public AnimationCurve m_AnimationCurve = ZoopAnimation.DEFAULT_CURVE_IN;
	}

	/// <summary>
	/// m_Target and m_AltTarget are both optional; each one that is set plays the same initial clip
	/// and added clips.
	/// </summary>
	[Serializable]
	public class SpineSequenceElement
	{
		public SkeletonGraphic m_Target = null;
		public SkeletonAnimation m_AltTarget = null;
		public float m_Timing = 0;
		public string m_InitialSkinName = string.Empty;
		public string m_InitialAnimationName = string.Empty;
		public AddedAnimationInfo[] m_AddedAnimations = new AddedAnimationInfo[0];

		[Serializable]
		public class AddedAnimationInfo
		{
			public string m_AnimationName = string.Empty;
			public bool m_Loop = false;
			/// <summary>
			/// The offset is added to the delay passed to AddAnimation for this clip.
			/// </summary>
			public float m_TimingOffest = 0;
		}
	}

	[Serializable] 
	public class FadeSequenceElement
	{
		public UITintable m_Target = null;
		public float m_Timing = 0;
		public float m_Duration = ZoopAnimation.ZOOP_DURATION;
		public float m_FadeTo = 1f;
	}

	[Serializable]
	public class CrossFadeSequenceElement
	{
		public UITintable m_Target = null;
		public float m_Timing = 0;
		public float m_Duration = ZoopAnimation.ZOOP_DURATION;
		public Color m_CrossFadeTo = Color.white;
	}

	[Serializable]
	public class ZoopSequenceElement {
		public ZoopAnimation m_Target = null;
		public float m_Timing = 0;
		public AnimationCurve m_AnimationCurve = null;
		public float m_ZoopDuration = ZoopAnimation.ZOOP_DURATION;
		public float m_ZoopScale = ZoopAnimation.ZOOP_SCALE;
		public bool m_ActiveAfterZoop = true;
	}

	[Serializable]
	public class EventSequenceElement
	{
		public float m_Timing = 0;
		public UnityEvent m_Event = new UnityEvent();
	}

	/// <summary>
	/// Binds one element index to its Start method and start time, so all five element kinds share
	/// one queue.
	/// </summary>
	private class SequenceAction {
		public Action<int> m_Action;
		public float m_Timing = 0;
		public int m_Index = -1;

		public SequenceAction(Action<int> action, int index, float timing) {
			m_Action = action;
			m_Index = index;
			m_Timing = timing;
		}
	}
}
