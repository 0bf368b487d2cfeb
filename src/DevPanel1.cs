/*
 * Test panel whose add-unit button only parses and logs the entered unit ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevPanel1 : MonoBehaviour {

	public InputField unitIDInput;
	public Button addUnitBtn;


	public void addUnitBtnPressed () {
		// Convert.ToInt32 throws on non-numeric text.
		int unitID = System.Convert.ToInt32(unitIDInput.text);
		Debug.Log ("attempting to add unit " + unitID);
	}
	
}
