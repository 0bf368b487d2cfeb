/*
 * Lazily creates one scene object that takes unit requests locally: adding starts a delayed
 * coroutine, and selling removes the unit through UnitManager at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MockServer : MonoBehaviour {
	
	private static MockServer instance;

	private MockServer() {
		
	}
	
	public static MockServer Instance
	{
		get
		{
			// Builds a fresh object on first use, and again if the old one was destroyed.
			if (instance == null) {
				GameObject go = new GameObject();
				go.name = "MOCK SERVER";
				instance = go.AddComponent<MockServer>();
			}
			return instance;
		}
	}




	public void SendMSG_addUnit(int classID, string name, float delay = 0) {
		StartCoroutine(Response_addUnit(delay, classID));
	}

	public void SendMSG_sellUnit(int uID) {
		UnitManager.removeUnit(uID, "mockServer");
	}


	/****************************

	RESPONSES

	***************************/
	IEnumerator Response_addUnit(float delay, int classID) {
		yield return null;
	}
}
