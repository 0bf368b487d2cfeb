/*
 * Runs one battle action as a coroutine. An ACOverride found on the same object is handed this
 * controller, then each of its hooks is awaited in turn between fixed waits. The hit fires after
 * preActionDelay plus getHitTime, raising onGetHit, and onActionDone follows once the rest of
 * actionDuration has passed; isPlaying is true in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum getHitTriggerType
{
	none,
	animationEvent,
	timed
}

/// <summary>
/// Plays one battle action of a character: walk, rotate, the attack with its hit, then back. The
/// steps here are timed waits; an ACOverride on the same object gets every hook in order.
/// </summary>
public class ActionController : MonoBehaviour
{
	[System.Serializable]
	public class ActionSetup
	{
		public getHitTriggerType getHitTrigger = getHitTriggerType.timed;
		public float preActionDelay = 0.1f;
		public float getHitTime = 0.3f;
		public float actionDuration = 0.6f;
	}

	public ActionSetup actionSetup = new ActionSetup();
	public List<GameObject> targetChars = new List<GameObject>();
	public ACOverride acOverride;
	public bool isPlaying { get; private set; }
	public event System.Action onGetHit;
	public event System.Action onActionDone;

	public void startAction() { startAction(0); }

	public void startAction(int targetIndex)
	{
		if (acOverride == null) acOverride = GetComponent<ACOverride>();
		if (acOverride != null) acOverride.setAC(this);
		StartCoroutine(Play(targetIndex));
	}

	IEnumerator Play(int targetIndex)
	{
		isPlaying = true;
		ACOverride o = acOverride;
		if (o != null) yield return StartCoroutine(o.startAction(targetIndex));
		if (o != null) yield return StartCoroutine(o.preWalk());
		if (o != null) yield return StartCoroutine(o.postWalk());
		if (o != null) yield return StartCoroutine(o.preRotate(targetIndex));
		if (o != null) yield return StartCoroutine(o.postRotate(targetIndex));
		yield return new WaitForSeconds(actionSetup.preActionDelay);
		if (o != null) yield return StartCoroutine(o.postPreActionDelay(targetIndex));
		// Only none changes the flow here, skipping the hit wait and its events.
		if (actionSetup.getHitTrigger != getHitTriggerType.none)
		{
			yield return new WaitForSeconds(actionSetup.getHitTime);
			if (o != null) o.getHitTriggered();
			if (onGetHit != null) onGetHit();
			if (o != null) yield return StartCoroutine(o.onLastGetHit(targetIndex));
		}
		// Waits only the part of actionDuration left after the hit, clamped at zero: the defaults
		// give 0.6 - 0.3 = 0.3s, so 0.7s in all before hooks; this wait runs even when the hit
		// step is skipped.
		yield return new WaitForSeconds(Mathf.Max(0f, actionSetup.actionDuration - actionSetup.getHitTime));
		if (o != null) yield return StartCoroutine(o.actionDone(targetIndex));
		isPlaying = false;
		if (onActionDone != null) onActionDone();
	}
}
