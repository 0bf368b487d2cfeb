/*
 * Fills one side of a logged battle. isPlayer picks the log's player or opponent data, and the
 * name comes from the signed-in user or from the log. Each call destroys the unit rows made by the
 * previous call. It then builds one row per unit from the prefab and sums the units' power for the
 * total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side of a logged arena battle: name, trophies and change, total power and a row per hero
/// (portrait, level, power, health left).
/// </summary>
public class listItem_PvpBattleStatPlayer : MonoBehaviour
{
	public Text usernameText;
	public Text trophiesText;
	public Text trophyChangeText;
	public Text powerText;
	public RectTransform unitsParent;
	public GameObject unitRowPrefab;

	private readonly List<GameObject> m_Rows = new List<GameObject>();

	public void Setup(DB.PvpDB.BattleLog log, bool isPlayer)
	{
		DB.PvpDB.BattleLogUser side = isPlayer ? log.player : log.opponent;
		string name = isPlayer ? BlitzHelper.currentUser.GetUsername() : log.username;
		usernameText.text = string.IsNullOrEmpty(name) ? I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser : name;
		trophiesText.text = side.trophies.ToString("N0");
		trophyChangeText.text = side.trophyChange >= 0 ? "+" + side.trophyChange : side.trophyChange.ToString();
		trophyChangeText.color = side.trophyChange >= 0 ? ColorConstants.pvpTextGreen : ColorConstants.pvpTextRed;

		foreach (GameObject row in m_Rows)
		{
			if (row != null)
				Destroy(row);
		}
		m_Rows.Clear();
		int totalPower = 0;
		if (side.units != null)
		{
			foreach (DB.PvpDB.BattleLogUnit unit in side.units)
			{
				totalPower += unit.power;
				// Power is added before this check, so the total stays right even when no row
				// prefab is set.
				if (unitRowPrefab == null)
					continue;
				// Rows go under unitsParent, or under this object when that is unset.
				// SetActive(true) is called because the prefab may be stored inactive.
				GameObject row = Instantiate(unitRowPrefab, unitsParent != null ? unitsParent : transform, false);
				row.SetActive(true);
				m_Rows.Add(row);
				SimpleCharacterPortrait portrait = row.GetComponentInChildren<SimpleCharacterPortrait>(true);
				GSCharacter classInfo = GSCharacter.ByClassID(unit.classID);
				if (portrait != null && classInfo != null)
					portrait.Initialize(classInfo, string.Empty);
				// Texts are filled by order: the first gets the upper-cased level label and
				// number, e.g. "LEVEL 12", and the second gets the power.
				Text[] texts = row.GetComponentsInChildren<Text>(true);
				if (texts.Length > 0)
					texts[0].text = I2.Loc.ScriptLocalization.TXT_UI_Generic_Level.ToUpper() + " " + unit.lvl;
				if (texts.Length > 1)
					texts[1].text = unit.power.ToString();
				// The first Image in the row, inactive ones included, gets the health share,
				// clamped to 0..1.
				Image health = row.GetComponentInChildren<Image>(true);
				if (health != null)
					health.fillAmount = Mathf.Clamp01(unit.hpPct);
			}
		}
		powerText.text = totalPower.ToString("N0");
	}
}
