using UnityEngine;

/// <summary>
/// Add this script to a GameObject to make it zoop when enabled.
/// </summary>
public class AutoZoop : MonoBehaviour 
{
	public GameObject zoopTarget = null;

	void OnEnable()
	{
		// Does nothing unless zoopTarget is set and has a ZoopAnimation.
		if ( zoopTarget != null && zoopTarget.GetComponent<ZoopAnimation>() != null )
		{
			ZoopAnimation.StartZoop( zoopTarget, true, null );
		}
	}
}
