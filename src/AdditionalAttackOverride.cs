using System.Collections;
using UnityEngine;

/// <summary>
/// A friendship combo attached to another hero's attack: when the attack's hit lands, the friend's
/// skill effects are applied (processor on the target, casterProcessor on the friend).
/// </summary>
public class AdditionalAttackOverride : ACOverride
{
	public float m_HitDelay = 0.3f;

	public override void getHitTriggered()
	{
		if (processor != null) processor.Process();
		if (casterProcessor != null) casterProcessor.Process();
		BattleInitData.friendshipCombosDone++;
	}

	public override IEnumerator actionDone(int targetIndex)
	{
		yield return new WaitForSeconds(m_HitDelay);
		overrideCompleted = true;
	}
}
