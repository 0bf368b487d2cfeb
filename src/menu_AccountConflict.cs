/*
 * Shows the conflict between the local user and another account. It logs both, fills the localized
 * description from their names and levels, then shows itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.UI;
using I2.Loc;
using ServerObjects;



public class menu_AccountConflict : GameMenu {

	public Text m_TxtDesc;
	public Text m_TxtHeader;

	public Button m_ButtLocal;
	public Button m_ButtRemote;

	bool isChecking;

	public void Setup(ServerObjects.AccountConflictObj conflictObj){

		// With no current user, the local level is 0 and the name is a single space.
		int locLvl = BlitzHelper.currentUser == null ? 0 : BlitzHelper.currentUser.GetLevel();
		string locName = BlitzHelper.currentUser == null ? " " : BlitzHelper.currentUser.GetUsername();

		Debug.LogWarning("[SOCIAL CONF MENU]: locLvl " + locLvl);
		Debug.LogWarning("[SOCIAL CONF MENU]: locName " + locName);

		Debug.LogWarning("[SOCIAL CONF MENU]: confName "+ conflictObj.username);
		Debug.LogWarning("[SOCIAL CONF MENU]: confLvl " + conflictObj.level);


		LocUtil.LocalizeAndAssignText(m_TxtDesc, "TXT_SCRIPTS_AccountConflict_Description",
			new { conflictObj.username, conflictObj.level, locName, locLvl });


		gameObject.SetActive(true);

	}
}
