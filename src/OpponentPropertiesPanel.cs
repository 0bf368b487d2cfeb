using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hero picker's panel of the opponents' properties, shown for a map mission: its property
/// button opens the tooltip naming the properties (ClassDB.Affinity) of the chosen mission's enemies.
/// </summary>
public class OpponentPropertiesPanel : MonoBehaviour
{
	public ToolTipAnimated m_PropertyToolTip;
	public Text m_PropertiesText;

	public void ButtonProperties()
	{
		int battleID = GetComponentInParent<subMenu_HeroPicker>().m_SelectedMission.m_BattleID;
		m_PropertiesText.text = string.Join(", ", DB.BattleDB.GetAllBattles()[battleID].units
			.SelectMany(u => DB.ClassDB.getUnitClass(u.classID).properties).Distinct().Select(p => ((DB.ClassDB.Affinity)p).ToString()));
		m_PropertyToolTip.gameObject.SetActive(true);
	}
}
