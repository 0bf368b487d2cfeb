/*
 * Starts the assigned action controller when the scene begins, if one is set.
 */
using UnityEngine;

public class TestActionSceneManager : MonoBehaviour
{
	[SerializeField]
	private ActionController ac;

	private void Start()
	{
		if (ac != null)
		{
			ac.startAction();
		}
	}
}
