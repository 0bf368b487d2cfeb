/*
 * Editable stat panel for one hero in the battle tester. Setup binds a Character and its selection
 * row, writes the power override, level, rank and awakened level into input fields, and rewires
 * each field's change listener. A valid entry updates the character, calls CharacterUpdated on the
 * row, and Refresh redraws every stat. Fields accept only characters that keep the text parseable
 * as an int, and invalid values turn red. The Max buttons write field text, which runs the same
 * listeners. With a null character the fields are blank and the title is generic.
 */
using System.Collections.Generic;
using DB;
using UnityEngine;
using UnityEngine.UI;

public class submenu_BattleTesterHeroInfo : MonoBehaviour
{
    public listItem_BattleTesterHeroStat rarity;

    public listItem_BattleTesterHeroStat race;

    public listItem_BattleTesterHeroStat affinity;

    public listItem_BattleTesterHeroStat powerOverride;

    public listItem_BattleTesterHeroStat level;

    public listItem_BattleTesterHeroStat rank;

    public listItem_BattleTesterHeroStat skillLevel;

    public listItem_BattleTesterHeroStat power;

    public listItem_BattleTesterHeroStat hp;

    public listItem_BattleTesterHeroStat attack;

    public listItem_BattleTesterHeroStat defense;

    public listItem_BattleTesterHeroStat critChance;

    public listItem_BattleTesterHeroStat critDamage;

    public listItem_BattleTesterHeroStat speed;

    public listItem_BattleTesterHeroStat skill1;

    public listItem_BattleTesterHeroStat skill2;

    public listItem_BattleTesterHeroStat skill3;

    public listItem_BattleTesterHeroStat skill4;

    public listItem_BattleTesterHeroStat skill5;

    public listItem_BattleTesterHeroStat skill6;

    public listItem_BattleTesterHeroStat friendship;

    public Text title;

    public Text maxSkill;

    /// <summary>
    /// May be null; every listener and every line of Refresh checks it before use.
    /// </summary>
    private Character character;

    private listItem_BattleTesterHeroSelect heroSelect;

    public void Setup(Character c, listItem_BattleTesterHeroSelect heroSelect)
    {
        character = c;
        this.heroSelect = heroSelect;
        this.powerOverride.input.text = this.character == null ? null : this.character.powerOverride.ToString();
        this.level.input.text = this.character == null ? null : this.character.level.ToString();
        this.rank.input.text = this.character == null ? null : this.character.rank.ToString();
        this.skillLevel.input.text = this.character == null ? null : this.character.awakenedLevel.ToString();
        this.Refresh();
        // Listeners are removed before new ones are added, so repeated Setup calls do not stack
        // handlers from earlier characters.
        this.powerOverride.input.onValueChanged.RemoveAllListeners();
        this.powerOverride.input.onValueChanged.AddListener(delegate(string val)
        {
            int num = 0;
            bool flag = int.TryParse(val, out num);
            // Any value from 0 up is accepted. Invalid text turns red and leaves the character
            // unchanged, but Refresh still runs.
            if (flag && num >= 0)
            {
                this.powerOverride.input.textComponent.color = Color.white;
                if (this.character != null)
                {
                    this.character.powerOverride = num;
                    this.heroSelect.CharacterUpdated();
                }
            }
            else
            {
                this.powerOverride.input.textComponent.color = Color.red;
            }
            this.Refresh();
        });
        this.powerOverride.input.onValidateInput = new InputField.OnValidateInput(this.validateAsNumber);
        this.level.input.onValueChanged.RemoveAllListeners();
        this.level.input.onValueChanged.AddListener(delegate(string val)
        {
            int num = 0;
            bool flag = int.TryParse(val, out num);
            // The level must be 1–60 and is stored as the total experience for that level and
            // rarity through GSLevelExperience.total, not as a level number.
            if (flag && num > 0 && num <= 60)
            {
                this.level.input.textComponent.color = Color.white;
                if (this.character != null)
                {
                    this.character.exp = GSLevelExperience.total(num, this.character.rarity);
                    this.heroSelect.CharacterUpdated();
                }
            }
            else
            {
                this.level.input.textComponent.color = Color.red;
            }
            this.Refresh();
        });
        this.level.input.onValidateInput = new InputField.OnValidateInput(this.validateAsNumber);
        this.rank.input.onValueChanged.RemoveAllListeners();
        this.rank.input.onValueChanged.AddListener(delegate(string val)
        {
            int num = 0;
            bool flag = int.TryParse(val, out num);
            // Unlike the other fields, an out-of-range or unparseable rank is still written, reset
            // to 1 with red text; for example, "9" sets rank 1.
            int rank = 1;
            if (flag && num > 0 && num <= 6)
            {
                this.rank.input.textComponent.color = Color.white;
                rank = num;
            }
            else
            {
                this.rank.input.textComponent.color = Color.red;
            }
            if (this.character != null)
            {
                this.character.rank = rank;
                this.heroSelect.CharacterUpdated();
            }
            this.Refresh();
        });
        this.rank.input.onValidateInput = new InputField.OnValidateInput(this.validateAsNumber);
        this.skillLevel.input.onValueChanged.RemoveAllListeners();
        this.skillLevel.input.onValueChanged.AddListener(delegate(string val)
        {
            int num = 0;
            bool flag = int.TryParse(val, out num);
            // The 0..maxAwakeningLevel range only sets the colour; the key set below is built from
            // num either way, and a failed parse leaves num at 0, which gives empty unitKeys.
            if (flag && num >= 0 && num <= ((this.character != null) ? this.character.maxAwakeningLevel : 0))
            {
                this.skillLevel.input.textComponent.color = Color.white;
            }
            else
            {
                this.skillLevel.input.textComponent.color = Color.red;
            }
            if (this.character != null)
            {
                Dictionary<int, int> unitKeys = new Dictionary<int, int>();
                // Awakened level n is stored as one unit key per level from 1 to n, taken from
                // AwakenDB.s_AwakenKeys and each set to 1; levels missing from the table are
                // skipped. For example, "3" gives the keys for levels 1, 2 and 3.
                for (int i = 1; i <= num; i++)
                {
                    if (AwakenDB.s_AwakenKeys.ContainsKey(i))
                    {
                        unitKeys[AwakenDB.s_AwakenKeys[i]] = 1;
                    }
                }
                this.character.unitKeys = unitKeys;
                this.heroSelect.CharacterUpdated();
            }
            this.Refresh();
        });
        this.skillLevel.input.onValidateInput = new InputField.OnValidateInput(this.validateAsNumber);
    }

    /// <summary>
    /// Setting the text runs the level listener, which writes the experience for level 60 to the
    /// character.
    /// </summary>
    public void SetLevelMaxed()
    {
        this.level.input.text = "60";
    }

    public void SetRankMaxed()
    {
        this.rank.input.text = "6";
    }

    /// <summary>
    /// Requires a non-null character, unlike the other setters.
    /// </summary>
    public void SetSkillLevelMaxed()
    {
        this.skillLevel.input.text = this.character.maxAwakeningLevel.ToString();
    }

    /// <summary>
    /// Returns '\0' to reject a character when the current text plus that character does not parse
    /// as an int, so "12"+"a" is rejected and "12"+"3" is accepted. The check appends at the end
    /// regardless of charIndex. A lone "-" fails to parse, so negative values cannot be typed.
    /// </summary>
    private char validateAsNumber(string input, int charIndex, char addedChar)
    {
        int num = 0;
        bool flag = int.TryParse(input + addedChar, out num);
        if (!flag)
        {
            addedChar = '\0';
        }
        return addedChar;
    }

    public void Refresh()
    {
        // Crit and CritDamage are fractions shown as rounded percentages, so a Crit of 0.25 shows
        // "25%".
        this.title.text = ((this.character == null) ? I2.Loc.ScriptLocalization.TXT_SCRIPTS_Heroes_HeroInfo : (this.character.localizedDisplayName + " " + this.character.localizedName));
        this.rarity.text = ((this.character == null) ? null : this.character.localizedRarityName.ToUpper());
        this.rarity.value.color = ((this.character == null) ? Color.white : this.character.rarityColor);
        this.race.text = ((this.character == null) ? null : this.character.localizedRace);
        this.affinity.text = ((this.character == null) ? null : this.character.localizedAffinity);
        this.maxSkill.text = ((this.character == null) ? null : this.character.maxAwakeningLevel.ToString());
        this.power.text = ((this.character == null) ? null : GameUtil.FormatNumber(Mathf.RoundToInt(this.character.displayPower)));
        this.hp.text = ((this.character == null) ? null : this.character.maxHP.ToString());
        this.attack.text = ((this.character == null) ? null : Mathf.RoundToInt(this.character.attackDamageBasic).ToString());
        this.defense.text = ((this.character == null) ? null : Mathf.RoundToInt(this.character.defenseRating).ToString());
        this.critChance.text = ((this.character == null) ? null : (Mathf.RoundToInt(this.character.Crit * 100f) + "%"));
        this.critDamage.text = ((this.character == null) ? null : (Mathf.RoundToInt(this.character.CritDamage * 100f) + "%"));
        this.speed.text = ((this.character == null) ? null : Mathf.RoundToInt(this.character.speed).ToString());
        this.skill1.text = ((this.character == null) ? null : this.character.skillID1);
        this.skill2.text = ((this.character == null) ? null : this.character.skillID2);
        this.skill3.text = ((this.character == null) ? null : this.character.skillID3);
        this.skill4.text = ((this.character == null) ? null : this.character.skillID4);
        this.skill5.text = ((this.character == null) ? null : this.character.skillID5);
        this.skill6.text = ((this.character == null) ? null : this.character.skillID6);
        this.friendship.text = ((this.character == null) ? null : this.character.friendshipSkillID);
    }
}
