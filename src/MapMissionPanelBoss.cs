/*
 * Boss variant of the mission panel. After the base setup, it finds the battle's boss unit, shows
 * that unit's boss portrait when one exists, and retitles the mission with a localized boss prefix
 * plus the character's names. While the battle is locked, it greys and darkens the portrait and
 * shows an undiscovered label.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapMissionPanelBoss : MapMissionPanel 
{
    public SpriteSwapper bossImage;
    public Text bossUndiscovered;

    public override void SetUp(MapMissionPicker missionPicker, menu_Map.MapLocation.Mission mission, int index, Action<int> missionSelectAction)
    {
        base.SetUp(missionPicker, mission, index, missionSelectAction);

        var character = getBoss(mission);
        bossImage.gameObject.SetActive(character != null && character.imageBoss != null);

        if (character != null)
        {
            if (character.imageBoss != null)
            {
                bossImage.SetSprite(character.imageBoss, false);
            }

            // localizedName is appended only when it is not the literal text "null"; otherwise an
            // empty string is appended.
            m_MissionName.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_MapMissionPanel_Boss + " " + character.localizedDisplayName + " " + (character.localizedName == "null" ? Core.Str.EMPTY : character.localizedName);
        }
        bool unlocked = DB.BattleDB.BattleIsUnlocked(mission.m_BattleID);
        bossImage.GetComponent<UIDesaturater>().SetGreyscaled(!unlocked);
        // When the swapper has no image, it falls back to the Image on the same object before
        // colouring it.
        if (bossImage.myImg == null)
        {
            bossImage.myImg = bossImage.GetComponent<Image>();
        }

        if (bossImage.myImg == null)
        {
            Debug.LogError("MapMissionPanelBoss.SetUp: No image assigned on bossImage.", gameObject);
        }
        else
        {
            bossImage.myImg.color = unlocked ? Color.white : ColorConstants.bossDarkened;
        }

        bossUndiscovered.gameObject.SetActive(!unlocked);
    }

    /// <summary>
    /// Returns null when the battle is not in the database or has no unit marked Boss; otherwise it
    /// returns the character of the first such unit.
    /// </summary>
    GSCharacter getBoss(menu_Map.MapLocation.Mission mission)
    {
        var battleId = mission.m_BattleID;
        var dbData = DB.BattleDB.s_Battles.ContainsKey(battleId) ? DB.BattleDB.s_Battles[battleId] : null;
        if (dbData == null)
        {
            return null;
        }

        var boss = dbData.units.FirstOrDefault(x => x.isBoss == BattleInitChar.BossType.Boss);
        if (boss == null)
        {
            return null;
        }

        return GSCharacter.ByClassID(boss.classID);
    }
}
