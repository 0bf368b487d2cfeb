/*
 * Fills one side quest row from the quest definition and the player's roster, and is used in this
 * order: Initialize resolves the quest, sets its name, description and duration, and hooks the
 * button, then calls LoadSlots. LoadSlots removes heroes already busy on unfinished side quests
 * from the roster and lays out one slot per required hero. It greys the go button when the quest
 * cannot be staffed, builds the requirement tooltip, and finally calls SetDifficulty.
 * SetDifficulty picks the strongest fitting party and turns its power into a chest, a banner
 * colour and the difficulty string that ButtonClicked passes on to menu_SideQuests.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ServerObjects;
using DB;
using System.Linq;

public class SideQuestListItem : MonoBehaviour {

    public Text questName;
    public Text questDescription;
    public Text timeLeft;
    public Text difficultyText;
    /// <summary>
    /// Holds "Hard", "Medium" or "Easy" once SetDifficulty has run; ButtonClicked copies it into
    /// the menu's slot table.
    /// </summary>
    public string difficulty;

    public Button button;
    /// <summary>
    /// Counts available heroes per affinity; LoadSlots raises it per hero and lowers it per
    /// affinity requirement. Only these five keys exist, so an unlisted affinity string throws
    /// KeyNotFoundException on ++.
    /// </summary>
    public Dictionary<string, int> unitCounter = new Dictionary<string, int>() { { "Dark", 0 }, { "Wyld", 0 }, { "Gaea", 0 }, { "Elemental", 0 }, { "Mirror", 0 } };
    /// <summary>
    /// Counts affinity requirements per affinity for the "Required:" tooltip text.
    /// </summary>
    public Dictionary<string, int> affinityCounter = new Dictionary<string, int>() { { "Dark", 0 }, { "Wyld", 0 }, { "Gaea", 0 }, { "Elemental", 0 }, { "Mirror", 0 } };
    /// <summary>
    /// Slot panels indexed by hero position; LoadSlots hides indexes from heroCount up to 5, so at
    /// least six entries are needed.
    /// </summary>
    public MapHeroPanel[] slotData;
    public int sideQuestID; //the id of the sidequest you are submitting

    private Image buttonImage;



    public System.Action<UserSideQuest> buttonClickCb;

    private SideQuestDB.SideQuest currentSideQuest = null;
    private UserSideQuest currentUserQuest = null;

    public SpriteSwapper difficultyBanner;
    public SpriteSwapper chestImage;

    /// <summary>
    /// Only ever set to true in this class; when true, LoadSlots disables the go button.
    /// </summary>
    private bool greyButton;
    public TooltipButton buttonGO;
    public TooltipButton infoButton;

    public SideQuestDB.SideQuest GetCurrentSideQuest()
    {
        return currentSideQuest;
    }
    public void Initialize(UserSideQuest userSidequest)
    {

        buttonImage = button.GetComponent<Image>();
        // The go tooltip stays off until the button is greyed, so a usable button shows no
        // tooltip.
        buttonGO.enabled = false;
        currentSideQuest = SideQuestDB.GetSideQuestById(userSidequest.sideQuestID);
        currentUserQuest = userSidequest;

        if (currentSideQuest == null)
        {
            Debug.LogError("quest is null userSideQuest.ID" + userSidequest.ID + " userSidequest.sideQuestID" + userSidequest.sideQuestID);
        }

        sideQuestID = userSidequest.sideQuestID;

        questName.text = currentSideQuest.localizedName;
        questDescription.text = currentSideQuest.localizedDescription;
        // Duration is stored in hours, for example 2 hours gives 2 * 3600 = 7200 seconds before
        // formatting.
        float seconds = currentSideQuest.duration * 60f * 60f;
        timeLeft.text = TimeStringConverter.SecToString(((int)seconds), TimeStringConverter.timeFormat.dayHourMinSec_Letters);

        // The lambda captures this row's UserSideQuest so the callback receives the right quest.
        button.onClick.AddListener(delegate
        {
            ButtonClicked(userSidequest);
        });

        LoadSlots();
    }

    void ButtonClicked(UserSideQuest userSideQuest)
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        if (buttonClickCb != null)
        {
            // Stores the difficulty computed by SetDifficulty for the menu's current slot before
            // handing the quest to the callback.
            menu_SideQuests.slotDifficulty[menu_SideQuests.currentSlot] = difficulty;
            buttonClickCb(userSideQuest);
        }
    }

    public void LoadSlots()
    {

        List<UserSideQuest> userSQs = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        // Units on quests with complete == 0 count as busy; null quest lists and null entries
        // contribute nothing.
        List<int> heroesInSideQuests = userSQs != null ?
            userSQs.SelectMany(x => x != null && x.units != null && x.complete == 0 ? x.units : new int[0]).ToList() :
            new List<int>();

        List<Character> availableHeroes = BlitzHelper.currentUser.units.Values
            .Where(x => !heroesInSideQuests.Contains(x.unitID))
            .ToList();

        // Greys the button when every quest slot is taken, the required characters are missing, or
        // no hero is free at all.
        if (menu_SideQuests.AreQuestSlotsFull() || !menu_SideQuests.HasRequiredCharactersForSideQuest(currentUserQuest, availableHeroes) || availableHeroes.Count == 0) //when quest slots are full, don't highlight any character
        {
            greyButton = true; //flag to grey out the go button;
        }

        if (menu_SideQuests.AreQuestSlotsFull())
        {
            buttonGO.m_TooltipID = "SideQuestsFull";
        }

        foreach (Character c in availableHeroes)
        {
            unitCounter[c.affinity]++;
        }


        string simpleReqDescription = "Required: ";
        string characterDescription = "";
        string affinityDescription = "";
        int unspecifiedReqCount = 0;
        bool needsComma = false;

        int slotID = 0; //checks which character slot is available based on the child index and then executes SetCharacterSlot to populate it
        // One slot per hero the quest needs; slotID ends at heroCount - 1 and marks where hiding
        // starts.
        for (int i = 0; i < currentSideQuest.heroCount; i++)
        {
            slotID = i;
            slotData[i].gameObject.SetActive(true);
            TooltipButton tooltipBtn = slotData[i].GetComponentInChildren<TooltipButton>();
            // Requirements map to slots by index; slots past the end of reqs are free choice.
            if (currentSideQuest.reqs != null && currentSideQuest.reqs.Count > 0 && i < currentSideQuest.reqs.Count)
            {
                if (currentSideQuest.reqs[i].type == "classID")
                {
                    GSCharacter classIDHero = GSCharacter.ByClassID(currentSideQuest.reqs[i].valueAsInt);

                    // Get the character object to gray out character portrait if Element/Hero is unavailable
                    Character cHero = availableHeroes.FirstOrDefault(x => x.classID == currentSideQuest.reqs[i].valueAsInt);

                    if (tooltipBtn != null && cHero != null)
                    {
                        tooltipBtn.SetCustomTooltip(cHero.localizedDisplayName + " " + cHero.localizedName, cHero.localizedStory, cHero.image);
                    }
                    if (classIDHero != null)
                    {
                        // The separator depends on whether a previous slot was a class
                        // requirement; affinity and free slots reset needsComma.
                        string comma = needsComma ? ", " : string.Empty;
                        characterDescription += classIDHero.localizedDisplayName + comma;
                    }

                    SetCharacterSlot(currentSideQuest.reqs[i].valueAsInt, i, cHero == null);
                    needsComma = true; //after the first character slot that we are adding a gameobject to our ui we need comma to seperate characters.   
                }
                else if (currentSideQuest.reqs[i].type == "affinity")
                {
                    affinityCounter[currentSideQuest.reqs[i].valueAsString]++;
                    // Each affinity requirement uses up one free hero of that affinity. For
                    // example, two Dark requirements with one Dark hero free: the count goes 1 → 0
                    // → -1, so the second slot is desaturated and the button greyed.
                    if ((--unitCounter[currentSideQuest.reqs[i].valueAsString]) < 0) greyButton = true;
                    if (tooltipBtn != null)
                    {
                        // The tooltip image path is built from the affinity name, one frame sprite
                        // per affinity.
                        tooltipBtn.SetCustomTooltip(currentSideQuest.reqs[i].type.ToUpper(), currentSideQuest.reqs[i].valueAsString, "Sprites/Bundled/Shared UI/Shared Village/Frame_" + currentSideQuest.reqs[i].valueAsString);
                    }

                    SetCharacterSlot(currentSideQuest.reqs[i].valueAsString, i, i, (unitCounter[currentSideQuest.reqs[i].valueAsString]) < 0);
                    needsComma = false;

                }
                else
                {
                    if (tooltipBtn != null)
                    {
                        tooltipBtn.SetCustomTooltip("EMPTY SLOT", "This slot allows heroes of any type or class", "PvP_Empty_Slot");
                    }
                    needsComma = false;
                    unspecifiedReqCount++;
                    SetCharacterSlot(i);
                }

            }
            else
            {

                if (tooltipBtn != null)
                {
                    tooltipBtn.SetCustomTooltip("EMPTY SLOT", "Put in heroes of any type or class", "PvP_Empty_Slot");
                }

                needsComma = false;
                unspecifiedReqCount++;
                SetCharacterSlot(i);
            }
        }

        simpleReqDescription += characterDescription;

        int counter = 0;
        foreach (var kvp in affinityCounter)
        {
            // Appends ", " while the counter is below heroCount, and a space after that.
            string comma_ = counter < currentSideQuest.heroCount ? ", " : " ";
            // Adds entries such as "2Dark, ", listing only affinities that are actually required.
            if (kvp.Value > 0) affinityDescription += kvp.Value + kvp.Key + comma_;
            counter++;
        }

        if (counter > 0)
        {
            simpleReqDescription += "\n";
        }

        simpleReqDescription += affinityDescription;

        if (unspecifiedReqCount > 0)
        {
            string heroesToSubmit = unspecifiedReqCount > 1 ? "heroes" : "hero";
            // For example, 3 free slots give "Your Choice: 3 heroes", and 1 gives "Your Choice: 1
            // hero".
            simpleReqDescription += "Your Choice: " + unspecifiedReqCount + " " + heroesToSubmit;
        }

        infoButton.SetCustomTooltip(currentSideQuest.localizedName, simpleReqDescription, null);

        // Hides the unused panels after the last quest slot, up to index 5.
        for (int i = slotID + 1; i < 6; i++)
        {
            slotData[i].gameObject.SetActive(false);
        }
        // turn off further slots

        if (greyButton)
        {
            Image go = button.GetComponent<Image>();
            go.color = ColorConstants.buttonGrey;
            // Removing the listeners is what makes the greyed button inert; only its colour and
            // tooltip remain.
            button.onClick.RemoveAllListeners();
            buttonGO.enabled = true;
        }
        // Runs last so it gets the same free-hero list used for the slots.
        SetDifficulty(availableHeroes, heroesInSideQuests);
    }

    //sets character slot with a character's Image and Rarity images
    public void SetCharacterSlot(int classID, int slot, bool desaturate = false)
    {

        // Class slot: shows the hero's portrait with its rarity frame and hides the plus icon.
        slotData[slot].SimpleSetUp(classID, 0, false);
        slotData[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(true);
        slotData[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.Desaturate(desaturate);
        slotData[slot].Unselect();
    }

    public void SetCharacterSlot(string affinity, int slot, int reqIndex, bool desaturate = false)
    {
        // Affinity slot: shows the affinity art with no rarity frame; reqIndex is not used.
        slotData[slot].AffinitySetUp(affinity);
        slotData[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.Desaturate(desaturate);
        slotData[slot].Unselect();
    }
    /// <summary>
    /// Free-choice slot: shows the empty-slot sprite with the plus icon, meaning any hero may be
    /// added.
    /// </summary>
    public void SetCharacterSlot(int slot, bool desaturate = false)
    {
        slotData[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
        slotData[slot].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
        slotData[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(true);
        slotData[slot].m_CharacterPortrait.Desaturate(desaturate);
        slotData[slot].Unselect();
    }
    public void RewardChestClicked()
    {
        // Looks the quest up again by id rather than reusing the cached definition.
        SideQuestDB.SideQuest tempSideQuest = SideQuestDB.GetSideQuestById(currentUserQuest.sideQuestID);
        menu_SideQuests.RewardChestClicked(tempSideQuest);
    }
    /**
     *  This function sets the difficulty for the quest from the strongest available heroes that meet its requirements
     *  and updates the chest, banner and difficulty text.
     * 
     *  availableHeroes - the heroes that are not out on another side quest
     */
    public void SetDifficulty(
        List<Character> availableHeroes,
        List<int> heroesInSideQuests)
    {

        // Sorting by descending power makes each FirstOrDefault below return the strongest match.
        // ToList builds a new list, so removing heroes here leaves the caller's list intact.
        availableHeroes = availableHeroes.OrderByDescending(x => x.displayPower).ToList();

        // The number of slots not covered by a requirement, filled later with the strongest heroes
        // left.
        int unspecifiedReqCount = currentSideQuest.heroCount - currentSideQuest.reqs.Count;

        List<UserSideQuest> currentSideQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        List<Character> parties = new List<Character>();

        // First look for specific char req (element or char)
        foreach (SideQuestDB.SideQuestRequirements req in currentSideQuest.reqs)
        {
            Character tempHero = null;
            switch (req.type)
            {
                case "classID":
                    int classID = req.valueAsInt;
                    if (classID > 0)
                    {
                        tempHero = availableHeroes.
                            FirstOrDefault(x => x.classID == classID);
                    }
                    else
                    {
                        Debug.LogError("Invalid side quest classID requirement: " + req.valueAsString);
                    }
                    break;
                case "affinity":
                    string temp = req.valueAsString;
                    tempHero = availableHeroes.
                        FirstOrDefault(x => x.affinity == temp);
                    break;
                default:
                    Debug.LogError("Unsupported side quest hero requirement type: " + req.type); ;
                    break;
            }

            // If character was found and satisfies quest requirements, add it to the party and remove from pool
            if (tempHero != null)
            {
                parties.Add(tempHero);
                // Removing the chosen hero keeps one hero from filling two requirements.
                availableHeroes.Remove(tempHero);
            }
            else
            {
                Debug.Log("Character is null and couldn't add to team");
            }

        }

        // For requirements that don't specify by character or element, look through rest of heroes
        for (int i = 0; i < unspecifiedReqCount && availableHeroes.Count > 0; i++)
        {
            Character tempHero = availableHeroes.FirstOrDefault();
            parties.Add(tempHero);
            availableHeroes.Remove(tempHero);
        }

        var powerSum = parties.Sum(x => x.displayPower);
        // Party power relative to the quest's power, scaled by a server-side modifier; this value
        // picks the band below.
        float chance = powerSum / currentSideQuest.power * GSProperties.ByIdAsFloat("side quests difficulty modifier");

        // At or below 0.4 is Hard, at or below 0.7 is Medium, and above that is Easy; for example,
        // 0.55 gives Medium.
        if (chance <= .4f)
        {
            chestImage.SetSprite("Chest_Corbie_Hard");
            difficultyBanner.myImg.color = ColorConstants.difficultyDoom;
            difficultyText.text = "HARD";
            difficulty = "Hard";
        }
        else if (chance <= .7f)
        {
            chestImage.SetSprite("Chest_Corbie_Medium");
            difficultyBanner.myImg.color = ColorConstants.difficultyHard;
            difficultyText.text = "MEDIUM";
            difficulty = "Medium";
        }
        else
        {
            chestImage.SetSprite("Chest_Corbie");
            difficultyBanner.myImg.color = ColorConstants.difficultyEasy;
            difficultyText.text = "EASY";
            difficulty = "Easy";
        }


    }
}
