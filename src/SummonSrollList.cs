using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty component; does nothing on start or per frame.
/// </summary>
public class SummonSrollList : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{

		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
