/*
 * On enable, disables and then re-enables the first child Canvas.
 */
using UnityEngine;

public class DumbScriptToFixADumbThing : MonoBehaviour
{
	void OnEnable()
	{
		this.GetComponentInChildren<Canvas>().enabled = false;
		this.GetComponentInChildren<Canvas>().enabled = true;
	}

}
