/*
 * PvP list cell. Instantiate loads the prefab, sets the portrait from the unit's class, and shows
 * the level and rounded power. The other methods size the layout and drive the health bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class listItem_UnitPvp : MonoBehaviour
{
	[SerializeField] SimpleCharacterPortrait m_CharacterPortrait;
	[SerializeField] Text levelText;
	[SerializeField] Text powerText;
	[SerializeField] GameObject healthBar;
	[SerializeField] Image progressBar;

	public static listItem_UnitPvp Instantiate(Character unitInfo)
	{
		listItem_UnitPvp thisOpt = Instantiate(Resources.Load<listItem_UnitPvp>(ResourcePaths.LISTITEM_UNITPVP_RESOURCES_PATH));

		GSCharacter classInfo = GSCharacter.ByClassID(unitInfo.classID);
		thisOpt.m_CharacterPortrait.Initialize(classInfo, string.Empty);

		thisOpt.levelText.text = string.Format(I2.Loc.ScriptLocalization.TXT_UI_Generic_Level.ToUpper() + " {0}", unitInfo.level);
		thisOpt.powerText.text = Mathf.RoundToInt(unitInfo.displayPower).ToString();

		return thisOpt;
	}

	public void SetPreferredHeight(float preferredHeight)
	{
		GetComponent<LayoutElement>().preferredHeight = preferredHeight;
	}

	public void ShowHealthbar(bool shouldShowHealthbar)
	{
		healthBar.gameObject.SetActive(shouldShowHealthbar);
	}

	public void SetHealth(float health)
	{
		// Image fill expects a fraction, where 0.5 shows half health.
		progressBar.fillAmount = health;
	}
}
