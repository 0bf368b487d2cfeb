using UnityEngine.UI;

/// <summary>
/// The account name input field, which can select all its text on demand.
/// </summary>
public class AccountNameCustomInputField : InputField {
	public void SelectAllText() {
		SelectAll();
	}
}
