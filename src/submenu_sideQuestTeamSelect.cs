/*
 * Drives a Unity side-quest team picker. It builds a scrollable list of the user's heroes as
 * panels (m_HeroPanels) and a row of quest slots (m_PlayerUnits), and fills the slots by tapping a
 * panel, by dragging between the list and the slots, or by an automatic team pick. All of these
 * paths go through LoadUnit and UnLoadUnit. Those methods keep m_SelectedUnits, which holds one
 * unit ID per slot, in step with which panels are hidden. After each change the team power and the
 * success rate against the quest's power requirement are recounted. Initialize must run first,
 * because it sets currentQuest and sideQuest and sets up each slot's requirement before InitHeroes
 * builds the panels. Update polls the mouse every frame to start drags, move the dragged tile and
 * detect the drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.UI;
using DB;
using ServerObjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class submenu_sideQuestTeamSelect : MonoBehaviour {

    /// <summary>
    /// Marks an empty slot. UnitDroppedEvent also compares an Array.FindIndex result against it,
    /// because FindIndex returns -1 when no slot is under the pointer.
    /// </summary>
    public static readonly int INVALID_ID = -1;
    public static readonly int MIN_UNITS = 1; // Lowest Count of units a player can use at once.
    public static readonly int MAX_UNITS = 6; // Highest count of units that a player can use at any one time.
    /// <summary>
    /// Sizes both m_SelectedUnits and m_HeroObjects, so at most six slots can hold IDs.
    /// </summary>
    public static readonly int MAX_SELECTABLE_UNITS = 6; // Overall highest count of units that can be selected.

    public Button m_StartGameButton;
    public SimpleCharacterPortrait m_DraggableUnitTile;

    /// <summary>
    /// One panel per owned unit, rebuilt by InitHeroes. Every "unitIndex" parameter in this class
    /// is an index into this array, not a unit ID.
    /// </summary>
    private MapHeroPanel[] m_HeroPanels = new MapHeroPanel[0];
    private GameObject[] m_HeroObjects = new GameObject[MAX_SELECTABLE_UNITS]; // Currently instantiated unit objects.
    /// <summary>
    /// Entries start at 0 from the array default and are set to INVALID_ID only when Initialize
    /// runs.
    /// </summary>
    public int[] m_SelectedUnits = new int[MAX_SELECTABLE_UNITS]; // Unit IDs per slot, INVALID_ID when empty.
    private bool m_Init;
    /// <summary>
    /// Number of filled slots. UpdateCount compares it with MIN_UNITS and MAX_UNITS, and LoadUnit
    /// recounts it from m_SelectedUnits.
    /// </summary>
    private int m_SelectedUnitCount;
    /// <summary>
    /// True from a mouse press over a slot until the button is released.
    /// </summary>
    private bool m_InTouch;
    private int m_TouchedWindowIndex;
    /// <summary>
    /// Index into m_HeroPanels of the hero being dragged, or -1 when no drag is active. Update
    /// moves the tile only while it is 0 or more.
    /// </summary>
    private int m_DraggingUnitIndex = -1;
    private Vector3 m_InitialTouchPosition = Vector3.zero;
    /// <summary>
    /// While true, Update can start a drag only from slot 0.
    /// </summary>
    private bool tutorialLock = false;

    public ScrollRect m_ScrollRect = null;
    private SideQuestDB.SideQuest sideQuest = null;
    public MapHeroPanel m_UnitPanelPrefab;
    /// <summary>
    /// Quest slots in display order. Initialize activates only the first heroCount of them.
    /// </summary>
    public MapHeroPanel[] m_PlayerUnits = null;

    public Image m_LeftEdgeGradient = null;
    public Image m_RightEdgeGradient = null;
    private bool m_Dragging;
    public Text m_PowerText;
    public Text m_SuccessRateText;

    public Text m_StoryText;
    public Text m_QuestTitleText;

    /// <summary>
    /// Set by Initialize. The power requirement is looked up through its sideQuestID.
    /// </summary>
    ServerObjects.UserSideQuest currentQuest;
    public Action<ServerObjects.UserSideQuest> fightButtonCb;
    public TooltipButton storyInfoButton;

    /// <summary>
    /// Colours the success rate text, sampled at the ratio of team power to the required power.
    /// </summary>
    public Gradient successGradient;

    public MapHeroPanel[] GetHeroPanels() {
        return this.m_HeroPanels;
    }

    public bool IsInitialized() {
        return this.m_Init;
    }

    /// <summary>
    /// Clears a slot in two taps. If the slot's selection marker is off, the first tap only selects
    /// this slot and unselects the others. A later tap, or a call from OnWindowDrag (which selects
    /// the slot first), empties the slot and recounts power.
    /// </summary>
    public void ButtonClearSlot(int slotIndex) {
        if (this.m_SelectedUnits[slotIndex] == INVALID_ID)
            return;
        int index = Array.FindIndex(this.m_HeroPanels, x => x.GetUnitID() == this.m_SelectedUnits[slotIndex]);
        if (index == -1) {
            Debug.LogError(string.Format("MapHeroPicker.ButtonClearSlot: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", this.m_SelectedUnits[slotIndex]));
        }
        else {
            if (!this.m_PlayerUnits[slotIndex].m_Selected.activeSelf && this.m_SelectedUnits[slotIndex] != submenu_sideQuestTeamSelect.INVALID_ID) {
                for (int i = 0; i < this.m_PlayerUnits.Length; i++) {
                    this.m_PlayerUnits[i].Unselect();
                }
                this.m_PlayerUnits[slotIndex].Select();
                return;
            }

            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            // Runs before the ID is cleared and restores the slot's requirement or empty-slot
            // look.
            RefreshSlot(slotIndex);

            this.m_SelectedUnits[slotIndex] = submenu_sideQuestTeamSelect.INVALID_ID;
            // UpdateCount below uses this decremented value. The loop after it then recounts the
            // total from scratch.
            this.m_SelectedUnitCount--;
            // Lets the next InitHeroes call rebuild the panels instead of returning early.
            m_Init = false;
            // The panel to restore is the one of the hero that filled this slot.
            var clearedHeroPanel = m_HeroPanels[index];
            if (clearedHeroPanel) {
                clearedHeroPanel.SetSelected(false);
                clearedHeroPanel.gameObject.SetActive(true);
            }
            this.UpdateCount();

            m_ScrollRect.horizontalNormalizedPosition = 0;

            int currentPower = 0;
            m_SelectedUnitCount = 0;
            for(int i = 0; i < m_SelectedUnits.Length; i++) {
                if (m_SelectedUnits[i] != INVALID_ID) {
                    // m_SelectedUnitCount is counted again from zero over every filled slot.
                    var heroPower = Mathf.RoundToInt(BlitzHelper.currentUser.units[m_SelectedUnits[i]].displayPower);
                    currentPower += heroPower;
                    m_SelectedUnitCount++;
                }
            }
            m_PowerText.text = currentPower.ToString();



            // Example: power 750 against a requirement of 1000 gives 75%, and 1500 gives 150,
            // which is capped at 100. The cast truncates, so 749 gives 74%. The int power is
            // divided by a float, so this is float division.
            float powerRequirement = SideQuestDB.GetSideQuestById(currentQuest.sideQuestID).power;
            float successRate = Mathf.Min(100, (currentPower / powerRequirement) * 100);
            int rate = (int)successRate;
            m_SuccessRateText.text = rate.ToString() + "%";
            m_SuccessRateText.color = successGradient.Evaluate(currentPower / powerRequirement);
        }
    }

    /// <summary>
    /// Empties a slot, aborts any asset loads still running for that character and returns its
    /// panel to the list. Slot visuals and m_SelectedUnitCount are left to the caller.
    /// </summary>
    private void UnLoadUnit(int unitIndex, int selectionIndex, int unitId) {
        this.m_SelectedUnits[selectionIndex] = INVALID_ID; // Set slot to invalid ID;
        Character currentUnit = BlitzHelper.currentUser.units[unitId];
        List<AssetBundles.AssetBundleLoadAssetOperationFull> assetBundleLoadAssetOperationList = AssetBundles.AssetBundleManager.getInstance("characters").GetAssetsInProgress(currentUnit.resourceName);

        foreach (AssetBundles.AssetBundleLoadAssetOperationFull operation in assetBundleLoadAssetOperationList) {
            operation.Abort();
        }


        this.m_HeroPanels[unitIndex].SetSelected(false);
        this.m_HeroPanels[unitIndex].gameObject.SetActive(true);
        if (m_HeroObjects[selectionIndex] != null) {
            Destroy(this.m_HeroObjects[selectionIndex]);
        }
        this.UpdateCount();
    }

    /// <summary>
    /// Once six slots are filled (MAX_UNITS), every list panel is disabled. The start button is
    /// enabled only with at least one hero and the quest's required characters. During the tutorial
    /// it is not greyed out.
    /// </summary>
    private void UpdateCount() {
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
        foreach (var heroPanel in m_HeroPanels) {
            heroPanel.SetDisabled(m_SelectedUnitCount >= submenu_sideQuestTeamSelect.MAX_UNITS);
        }
        var active = m_SelectedUnitCount >= submenu_sideQuestTeamSelect.MIN_UNITS;
        // check if the required characters are available
        active &= menu_SideQuests.HasRequiredCharactersForTeamSelect(currentQuest);
        m_StartGameButton.enabled = active;
        if (!IntroTutorialManager.isTutorial) {
            m_StartGameButton.GetComponent<UIDesaturater>().SetGreyscaled(!active);
        }
    }

    /// <summary>
    /// Called from Update once a press on a slot moves far enough. It takes the hero out of the
    /// slot and starts dragging it as if it had been picked from the list.
    /// </summary>
    private void OnWindowDrag(int slotIndex) {
        if (tutorialLock && slotIndex != 0) {
            return;
        }

        // m_InTouch stays true after a drag starts, so in later frames this check stops a second
        // pickup from the now empty slot.
        if (this.m_SelectedUnits[slotIndex] == INVALID_ID) {
            return; // This slot is empty anyway.
        }
        int unitIndex = Array.FindIndex(this.m_HeroPanels, x => x.GetUnitID() == this.m_SelectedUnits[slotIndex]);
        if (unitIndex == -1) {
            Debug.LogError(string.Format("MapHeroPicker.OnWindowDrag: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", this.m_SelectedUnits[slotIndex]));
            return;
        }

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
        // Read before ButtonClearSlot overwrites the slot with INVALID_ID.
        int unitID = this.m_SelectedUnits[slotIndex];
        // Selecting the slot first makes ButtonClearSlot skip its first-tap selection step and
        // clear the slot at once.
        this.m_PlayerUnits[slotIndex].Select();
        this.ButtonClearSlot(slotIndex);
        UnLoadUnit(unitIndex, slotIndex, unitID);

        // Start drag event.
        Character character = BlitzHelper.currentUser.units[unitID];
        UnitDragStartEvent(character, unitIndex);
    }

    /// <summary>
    /// Also passed to each panel in InitHeroes, so drags from the list start here too. Scrolling is
    /// turned off so the drag does not scroll the list. UpdateUnitScrollRect turns it back on after
    /// the drop.
    /// </summary>
    private void UnitDragStartEvent(Character character, int unitIndex) {
        this.m_HeroPanels[unitIndex].SetSelected(true);
        this.m_HeroPanels[unitIndex].gameObject.SetActive(false);
        this.m_ScrollRect.enabled = false;
        this.m_DraggableUnitTile.Initialize(character, String.Empty);
        ZoopAnimation.StartZoop(this.m_DraggableUnitTile.gameObject);
        this.m_DraggingUnitIndex = unitIndex;
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
        // Moves the tile under the pointer in this same frame instead of waiting for the next one.
        Update();
    }

    void OnDisable() {
        m_PowerText.text = "0";
    }

    /// <summary>
    /// Each frame it detects a press on a slot, starts a drag once the press moves past the
    /// threshold, moves the dragged tile and drops it on release, then updates the edge gradients
    /// of the list.
    /// </summary>
    private void Update() {
        // Only the first frame of a press counts. The first slot whose screen rect contains the
        // pointer is recorded.
        if (Input.GetMouseButtonDown(0)) {
            for (int i = 0; i < m_PlayerUnits.Length; i++) {
                if (Util.ScreenRectForRectTransform(m_PlayerUnits[i].transform as RectTransform).Contains(Input.mousePosition)) {
                    m_InTouch = true;
                    m_TouchedWindowIndex = i;
                    m_InitialTouchPosition = Input.mousePosition;
                    break;
                }
            }
        }

        if (m_InTouch) {
            if (!Input.GetMouseButton(0)) {
                m_InTouch = false;
            }
            else {
                // Game dev spec: Drag delta must either exceed 1% of the screen or move out of frame before drag begins.
                if ((Vector3.Distance(Input.mousePosition, m_InitialTouchPosition) > Screen.width * 0.01f ||
                     !Util.ScreenRectForRectTransform(m_PlayerUnits[m_TouchedWindowIndex].transform as RectTransform).Contains(Input.mousePosition))
                    && !m_PlayerUnits[m_TouchedWindowIndex].isLocked) {
                    // Example: on a screen 1920 pixels wide, the pointer must move more than 19.2
                    // pixels or leave the slot. Slots locked by InitHeroes never start a drag.
                    OnWindowDrag(m_TouchedWindowIndex);
                }
            }
        }

        if (m_DraggingUnitIndex >= 0) {
            // Move tile.
            m_DraggableUnitTile.GetRectTransform().anchoredPosition = Input.mousePosition / Core.Util.GetCanvasScale(m_DraggableUnitTile.GetRectTransform());

            // Check for release.
            if (!Input.GetMouseButton(0)) {
                // This resets m_DraggingUnitIndex, but the rest of this block still runs in this
                // frame.
                UnitDroppedEvent();
            }
            m_Dragging = true;
            for (int i = 0; i < m_PlayerUnits.Length; i++) {
                m_PlayerUnits[i].Unselect();
                m_PlayerUnits[i].SetDragging(m_Dragging);
            }
        } else {
            m_Dragging = false;
            for (int i = 0; i < m_PlayerUnits.Length; i++) {
                m_PlayerUnits[i].SetDragging(m_Dragging);
            }
        }

        // Set the Unit list scroll arrow state.
        if (m_ScrollRect == null) {
            m_ScrollRect = GetComponentInChildren<ScrollRect>();
        }

        if (m_ScrollRect != null) {
            // Only allow left and right scroll if content is bigger than the viewport and the ends of the list aren't visible
            //   This condition happens to each axis independently, so both arrows could be visible if there are unseen content in both directions
            if (m_ScrollRect.viewport.rect.width > m_ScrollRect.content.rect.width) {
                m_LeftEdgeGradient.gameObject.SetActive(false);
                m_RightEdgeGradient.gameObject.SetActive(false);
            }
            else {
                m_LeftEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.x > Util.SUPER_LOW_PRECISION_EPSILON);
                m_RightEdgeGradient.gameObject.SetActive(m_ScrollRect.normalizedPosition.x < 1 - Util.SUPER_LOW_PRECISION_EPSILON);
            }
        }
    }

    private void UnitDroppedEvent() {
        // A drop outside every slot yields -1, which is compared as INVALID_ID below.
        int slotIndex = Array.FindIndex(this.m_PlayerUnits, x => Util.ScreenRectForRectTransform(x.transform as RectTransform).Contains(Input.mousePosition));

        if (slotIndex != submenu_sideQuestTeamSelect.INVALID_ID) {
            if (m_PlayerUnits[slotIndex].requirement != null) {
                int classID = m_PlayerUnits[slotIndex].m_ClassID;
                // An affinity mismatch rejects the drop, but a hero missing from the user's units
                // passes. Otherwise a slot with a non-zero class ID accepts only that class.
                if (m_PlayerUnits[slotIndex].requirement.type == "affinity") {
                    Character tempChar = null;
                    BlitzHelper.currentUser.units.TryGetValue(m_HeroPanels[m_DraggingUnitIndex].GetUnitID(), out tempChar);
                    if (tempChar != null && tempChar.affinity != m_PlayerUnits[slotIndex].requirement.valueAsString) {
                        slotIndex = -1;
                    }

                } else if (classID != 0 && m_HeroPanels[m_DraggingUnitIndex].m_ClassID != classID) {
                    slotIndex = -1;
                }
            }
            
        }

        // Only allow specified units to the slots that will count for the rewards.
        if (slotIndex >= sideQuest.heroCount)
            slotIndex = -1;

        // Dropping onto a filled slot first sends the previous hero back to the list. LoadUnit
        // then recounts the team.
        if (slotIndex >= 0) {
            if (this.m_SelectedUnits[slotIndex] != submenu_sideQuestTeamSelect.INVALID_ID) {
                int unitIndex = Array.FindIndex(m_HeroPanels, x => m_SelectedUnits[slotIndex] == x.GetUnitID());
                if (unitIndex == -1) {
                    Debug.LogError(string.Format("MapHeroPicker.UnitDroppedEvent: Cannot find index of map hero panel with id {0}.", this.m_SelectedUnits[slotIndex]));
                    return;
                }

                UnLoadUnit(unitIndex, slotIndex, m_SelectedUnits[slotIndex]);
            }
            this.LoadUnit(m_DraggingUnitIndex, slotIndex, m_HeroPanels[m_DraggingUnitIndex].GetUnitID());

            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
        }
        else {
            // A rejected drop shows the dragged hero's panel in the list again.
            m_HeroPanels[m_DraggingUnitIndex].SetSelected(false);
            m_HeroPanels[m_DraggingUnitIndex].gameObject.SetActive(true);
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
        }

        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, false);

        // Ends the drag state so Update stops moving the tile.
        this.m_DraggingUnitIndex = -1;
        UpdateUnitScrollRect();
    }

    /// <summary>
    /// Hiding or showing panels changes the content width, so the layout is applied again before
    /// the scroll position is clamped back into 0 to 1.
    /// </summary>
    private void UpdateUnitScrollRect() {
        m_ScrollRect.content.GetComponent<UILayout>().ApplyLayout();
        m_ScrollRect.enabled = true; // Restore scroling.
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
    }

    /// <summary>
    /// Writes the ID into the slot, then walks every slot to refresh the visuals of each filled one
    /// and to recount power and m_SelectedUnitCount. IDs not found in the user's units are neither
    /// shown nor counted.
    /// </summary>
    private void LoadUnit(int unitIndex, int selectionIndex, int unitId) {
        // Power and m_SelectedUnitCount are counted again from zero over all slots.
        this.m_SelectedUnits[selectionIndex] = unitId;
        var currentPower = 0;
        m_SelectedUnitCount = 0;
        for (int i = 0; i < this.m_SelectedUnits.Length; i++) {
            if (this.m_SelectedUnits[i] != submenu_sideQuestTeamSelect.INVALID_ID && BlitzHelper.currentUser.units.ContainsKey(this.m_SelectedUnits[i])) {
                var heroPower = Mathf.RoundToInt(BlitzHelper.currentUser.units[this.m_SelectedUnits[i]].displayPower);

                m_PlayerUnits[i].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(true);
                m_PlayerUnits[i].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(false);
                m_PlayerUnits[i].SimpleSetUp(BlitzHelper.currentUser.units[this.m_SelectedUnits[i]].classID, heroPower, true);
                m_PlayerUnits[i].m_UnitID = this.m_SelectedUnits[i];
                m_PlayerUnits[i].m_HeroPower.transform.parent.gameObject.SetActive(true);
                m_PlayerUnits[i].Unselect();

                m_PlayerUnits[i].m_HeroPower.text = heroPower.ToString();
                currentPower += heroPower;
                m_SelectedUnitCount++;
            }
        }
        m_PowerText.text = currentPower.ToString();



        // Success rate
        float powerRequirement = SideQuestDB.GetSideQuestById(currentQuest.sideQuestID).power;
        float successRate = Mathf.Min(100, (currentPower / powerRequirement) * 100);
        int rate = (int)successRate;
        m_SuccessRateText.text = rate.ToString() + "%";
        m_SuccessRateText.color = successGradient.Evaluate(currentPower / powerRequirement);




        // The placed hero's panel is hidden from the list while it sits in a slot.
        this.m_HeroPanels[unitIndex].SetSelected(true);
        this.m_HeroPanels[unitIndex].gameObject.SetActive(false);
        this.UpdateCount();
        if (m_HeroObjects != null) {
            Destroy(this.m_HeroObjects[selectionIndex]);
        }
    }

    /// <summary>
    /// Destroys every list panel object and leaves an empty array, so index lookups find nothing
    /// until InitHeroes runs.
    /// </summary>
    private void ClearHeroPanels() {
        m_Init = false;
        if (this.m_HeroPanels == null)
            return;
        foreach (MapHeroPanel obj in this.m_HeroPanels) {
            if (obj != null)
                UnityEngine.Object.Destroy(obj.gameObject);
        }
        this.m_HeroPanels = new MapHeroPanel[0];
    }

    /// <summary>
    /// Entry point for a quest. It resets slots and texts, sets each slot's requirement, then
    /// builds the hero list.
    /// </summary>
    public void Initialize(UserSideQuest selectedUserSideQuest) {
        currentQuest = selectedUserSideQuest;

        // Clear any selections.
        for (int i = 0; i < this.m_SelectedUnits.Length; i++) {
            this.m_SelectedUnits[i] = submenu_sideQuestTeamSelect.INVALID_ID;
        }
        m_DraggableUnitTile.gameObject.SetActive(false);
        sideQuest = SideQuestDB.GetSideQuestById(selectedUserSideQuest.sideQuestID);
        storyInfoButton.SetCustomTooltip("<color=#55FFEAFF>" + sideQuest.localizedName + "</color>", sideQuest.localizedDescription + " <color=#FFFF80FF>" + I2.Loc.ScriptLocalization.TXT_SCRIPTS_SideQuests_HeroesOnQuestsCantBeUsed + "</color>");

        // update story text
        m_StoryText.text = sideQuest.localizedDescription;
        // Forces a layout with the full text so that characterCountVisible, used by
        // StoryTextForString, reflects how much of it fits.
        Canvas.ForceUpdateCanvases();
        m_StoryText.text = StoryTextForString(sideQuest.localizedDescription);
        m_QuestTitleText.text = sideQuest.localizedName;

        // reset success rate
        m_SuccessRateText.color = successGradient.Evaluate(0);
        m_SuccessRateText.text = "00%";

        // Slot i takes reqs[i] when it exists, so requirement slots come first. Example: heroCount
        // 4 with 2 reqs gives slots 0 and 1 with requirements, free slots 2 and 3, and hides slots
        // 4 and 5.
        for (int i = 0; i < m_PlayerUnits.Length; i++) {
            if (i < sideQuest.heroCount) {
                m_PlayerUnits[i].gameObject.SetActive(true);
                if (sideQuest.reqs != null && sideQuest.reqs.Count > 0 && i < sideQuest.reqs.Count) {
                    SetCharacterSlot(sideQuest.reqs[i], i);
                }
                else {
                    SetCharacterSlot(i);
                }
            }
            else {
                m_PlayerUnits[i].gameObject.SetActive(false);
            }

        }

        InitHeroes();
        Singleton<LoadingManager>.Instance.DisableInputBlocker();
        // Leaves IsInitialized reporting false after this call.
        m_Init = false;
    }

    public void InitHeroes() {

        if (m_Init)
            return;
        m_Init = true;

        ClearHeroPanels();


        // Locks from an earlier run are cleared here, and slots are locked again after the
        // automatic fill below.
        for (int i = 0; i < m_PlayerUnits.Length; i++) {
            m_PlayerUnits[i].isLocked = false;
        }

        int unitIndex = 0;
        var cachedSideQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        // Collects the unit IDs of every cached quest with complete == 0. Null quests or null unit
        // lists add nothing, and a null cache gives an empty list.
        var heroesActiveInSideQuests = cachedSideQuests?.SelectMany(x => {
            return x != null && x.units != null && x.complete == 0 ? x.units : new int[0];
        }).ToList() ?? new List<int>();
        // Sorted weakest first and walked backwards, so m_HeroPanels[0] holds the strongest hero.
        // Example: powers 100, 300 and 200 give panels in the order 300, 200, 100.
        var availableHeroes = BlitzHelper.currentUser.units.Values.OrderBy(x => x.displayPower).ToList();
        m_HeroPanels = new MapHeroPanel[availableHeroes.Count];
        for (int i = availableHeroes.Count - 1; i >= 0; i--) {
            var instance = GameObject.Instantiate(m_UnitPanelPrefab);
            // The index passed matches the position this panel takes in m_HeroPanels, which
            // ButtonUnitSelected and UnitDragStartEvent index by.
            instance.AdvancedSetUp(unitIndex, availableHeroes[i], ButtonUnitSelected, UnitDragStartEvent);
            var indexOnSideQuest = heroesActiveInSideQuests.FindIndex(x=>x == availableHeroes[i].unitID);
            if(indexOnSideQuest > -1) {
                Debug.Log("Away in quest!!!");
                var unitID = heroesActiveInSideQuests[indexOnSideQuest];
                Debug.Log("Found hero ? " + unitID == null ? "it's null" : "we found it");


                // Finds the unfinished quest that holds this hero so the panel can be marked as
                // away on it.
                var awayQuest = cachedSideQuests.FirstOrDefault(x => {
                    return x != null && x.units != null && x.complete == 0 && x.units.Contains(unitID);
                });

                if (awayQuest != null) {
                    Debug.Log("Got heroSideQuest");
                    instance.AwayOnQuest(awayQuest);
                } else {
                    Debug.Log("Couldn't find userSideQuest where the hero is WTF");
                }

            }
            m_HeroPanels[unitIndex] = instance;
            m_HeroPanels[unitIndex].GetComponent<RectTransform>().SetParent(this.m_ScrollRect.content, false);
            unitIndex++;
        }

        for (int i = 0; i < m_PlayerUnits.Length; i++) {
            // Every slot with a class matching some owned panel is filled with the first such
            // hero not yet in a slot. Slots are then locked when their class ID is above 0.
            int heroPanelIndex = Array.FindIndex(m_HeroPanels, x => x.m_ClassID == m_PlayerUnits[i].m_ClassID && Array.IndexOf(m_SelectedUnits, x.GetUnitID()) == -1);

            if (heroPanelIndex != -1) {
                // ButtonUnitSelected puts the hero in the first empty slot it qualifies for, which
                // need not be slot i.
                ButtonUnitSelected(heroPanelIndex);
            }

        }

        for (int i = 0; i < m_PlayerUnits.Length; i++) {
            if (m_PlayerUnits[i].m_ClassID > 0) {
                m_PlayerUnits[i].isLocked = true;
            }
        }

        UpdateCount();

        // reset scrollrect
        m_ScrollRect.horizontalNormalizedPosition = 0;
    }




    /// <summary>
    /// Toggles a hero. If it already sits in a slot it is removed. Otherwise it goes into the first
    /// empty slot within heroCount whose requirement it meets. If no such slot exists, nothing
    /// changes.
    /// </summary>
    public void ButtonUnitSelected(int unitIndex) {
        int unitId = this.m_HeroPanels[unitIndex].GetUnitID();
        for (int i = 0; i < this.m_SelectedUnits.Length && i < this.m_HeroObjects.Length; i++) {
            if (this.m_SelectedUnits[i] == unitId) {
                this.UnLoadUnit(unitIndex, i, unitId);
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                UpdateUnitScrollRect();
                return;
            }
        }

        bool meetsRequirement = true;
        // Each empty slot within heroCount is tried in order, and the hero goes into the first
        // one whose requirement it meets.
        for (int j = 0; j < this.m_SelectedUnits.Length && j < this.m_HeroObjects.Length && j < sideQuest.heroCount; j++) {
            if (this.m_SelectedUnits[j] == submenu_sideQuestTeamSelect.INVALID_ID) {
                meetsRequirement = true;
                if (m_PlayerUnits[j].requirement != null) {
                    int classID = m_PlayerUnits[j].m_ClassID;
                    if (m_PlayerUnits[j].requirement.type == "affinity") {
                        Character tempChar = null;
                        BlitzHelper.currentUser.units.TryGetValue(unitId, out tempChar);
                        if (tempChar != null && tempChar.affinity != m_PlayerUnits[j].requirement.valueAsString) {
                            meetsRequirement = false;
                        }

                    } else if (classID != 0 && m_HeroPanels[unitIndex].m_ClassID != classID) {
                        meetsRequirement = false;
                    }
                }
                if (meetsRequirement) {
                    this.LoadUnit(unitIndex, j, unitId);
                    Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                    Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
                    UpdateUnitScrollRect();
                    return;
                }
            }
        }
    }



    public void ButtonAutoTeam() {
        if (currentQuest == null) {
            return;
        }

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        // Number of free slots, meaning those without a requirement. A null reqs counts as none.
        var heroAmount = sideQuest.heroCount - (sideQuest.reqs?.Count ?? 0);

        var heroesInSideQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests()?.SelectMany(x => {
            return x != null && x.units != null && x.complete == 0 ? x.units : new int[0];
        }).ToList() ?? new List<int>();
        // Heroes busy on unfinished quests are excluded, and the rest are ordered strongest first,
        // so FirstOrDefault below picks the strongest match.
        var heroes = BlitzHelper.currentUser.units.Values.Where(x => !heroesInSideQuests.Contains(x.unitID)).OrderByDescending(x => x.displayPower).ToList();



        var finalUnits = new List<Character>();





        // add units required by quest
        foreach (var req in sideQuest.reqs ?? Enumerable.Empty<SideQuestDB.SideQuestRequirements>()) {
            Character hero = null;
            switch (req.type) {
                case "classID":
                    var classID = req.valueAsInt;
                    if (classID > 0) {
                        hero = heroes.FirstOrDefault(x => x.classID == classID);
                    } else {
                        Debug.LogError("Invalid side quest classID requirement: " + req.valueAsString);
                    }

                    break;
                case "affinity":
                    var affinity = req.valueAsString;
                    hero = heroes.FirstOrDefault(x => x.affinity == affinity);
                    break;
                default:
                    Debug.LogError("Unsupported side quest hero requirement type: " + req.type);
                    break;
            }

            if (hero != null) {
                finalUnits.Add(hero);
                heroes.Remove(hero);
            } else {
                Debug.Log("Character is null and couldn't add to team");
            }
        }



        // Adds the strongest remaining heroes one at a time until the team's power exceeds the
        // requirement by at least 1. Example: requirement 1000 with 400 from requirement heroes,
        // then heroes of 500 and 300 are added (total 1200) and the loop stops.
        for (var i = 0; i < heroAmount; i++) {
            if (heroes.Count <= 0) {
                break;
            }

            var currentPower = finalUnits.Sum(x => x.displayPower);
            var surplusPower = currentPower - sideQuest.power;
            if (surplusPower >= 1) {
                break;
            }

            var unit = heroes.FirstOrDefault();
            finalUnits.Add(unit);
            heroes.Remove(unit);
        }

        ClearSelectedUnits();

        // Selection order matters because each ButtonUnitSelected call takes the first empty slot
        // it qualifies for. Requirement heroes come first, so they reach the requirement slots at
        // the front.
        foreach (var unit in finalUnits) {
            int i = Array.FindIndex(m_HeroPanels, x => x.GetUnitID() == unit.unitID);
            if(i != -1) {
                ButtonUnitSelected(i);
            }
        }

        
    }

    /// <summary>
    /// Empties each slot whose ID matches a list panel, restoring both the slot's look and the
    /// panel.
    /// </summary>
    public void ClearSelectedUnits() {
        int slotIndex = 0;
        foreach (var unitId in this.m_SelectedUnits) {
            int unitIndex = Array.FindIndex(m_HeroPanels, x => x.GetUnitID() == unitId);
            if (unitIndex != -1) {
                RefreshSlot(slotIndex);

                UnLoadUnit(unitIndex, slotIndex, unitId);



            }

            slotIndex++;
        }
        m_SuccessRateText.text = "00%";
    }

    /// <summary>
    /// Puts a slot back to its unfilled look: the required class or affinity if it has a
    /// requirement, otherwise the empty sprite with the plus icon. A unit ID of 0 marks it as empty
    /// for GetHeroIDsForQuest.
    /// </summary>
    private void RefreshSlot(int slotIndex) {
        if (m_PlayerUnits[slotIndex].requirement != null) {
            switch (m_PlayerUnits[slotIndex].requirement.type) {
                case "classID":
                    m_PlayerUnits[slotIndex].RequiredTextEnable(true);

                    m_PlayerUnits[slotIndex].SimpleSetUp(m_PlayerUnits[slotIndex].requirement.valueAsInt);
                    break;
                case "affinity":
                    m_PlayerUnits[slotIndex].RequiredTextEnable(true);

                    m_PlayerUnits[slotIndex].AffinitySetUp(m_PlayerUnits[slotIndex].requirement.valueAsString);
                    break;
            }

            m_PlayerUnits[slotIndex].m_HeroPower.transform.parent.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].Unselect();
            m_PlayerUnits[slotIndex].m_UnitID = 0;
        }
        else {
            m_PlayerUnits[slotIndex].RequiredTextEnable(false);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(true);
            m_PlayerUnits[slotIndex].m_HeroPower.transform.parent.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].Unselect();
            m_PlayerUnits[slotIndex].m_UnitID = 0;
        }
    }

    /// <summary>
    /// Reads the IDs from the active slot panels, not from m_SelectedUnits. It returns null rather
    /// than an empty list when no slot holds a hero.
    /// </summary>
    public List<int> GetHeroIDsForQuest() {
        List<int> heroIDs = new List<int>();
        foreach (var player in m_PlayerUnits) {
            if (player.gameObject.activeSelf && (player.GetUnitID() != 0)) {
                heroIDs.Add(player.GetUnitID());
            }
        }
        if (heroIDs.Count > 0) {
            return heroIDs;
        }

        print("ERROR: No Ids for SideQuest!");
        return null;
    }

    /// <summary>
    /// Resets every slot's unit ID, class ID and requirement.
    /// </summary>
    public void ClearUnitIDs() {
        foreach (var player in m_PlayerUnits) {
            player.m_UnitID = 0;
            player.m_ClassID = 0;
        }

        foreach(var player in m_PlayerUnits) {
            player.requirement = null;
        }
    }

    public void FightButtonClicked() {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        if(fightButtonCb != null) {
            fightButtonCb(currentQuest);
        }
    }

    /// <summary>
    /// Stores the requirement and shows the required class or affinity. For any other type the
    /// requirement is still stored, but the required text is not changed.
    /// </summary>
    public void SetCharacterSlot(SideQuestDB.SideQuestRequirements req, int slot) {
        m_PlayerUnits[slot].requirement = req;
        if (req.type == "classID") {
            m_PlayerUnits[slot].RequiredTextEnable(true);
            m_PlayerUnits[slot].SimpleSetUp(req.valueAsInt);
        } else if (req.type == "affinity") {
            m_PlayerUnits[slot].RequiredTextEnable(true);
            m_PlayerUnits[slot].AffinitySetUp(req.valueAsString);
        }
        
        
        m_PlayerUnits[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(false);
        m_PlayerUnits[slot].Unselect();
    }

    public void SetCharacterSlot(int slot) {
        m_PlayerUnits[slot].requirement = null;
        m_PlayerUnits[slot].RequiredTextEnable(false);
        m_PlayerUnits[slot].m_HeroPower.transform.parent.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
        m_PlayerUnits[slot].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
        m_PlayerUnits[slot].m_CharacterPortrait.m_iconPlus.gameObject.SetActive(true);
        m_PlayerUnits[slot].Unselect();
    }

    /// <summary>
    /// Cuts the text at the last whitespace before the visible character count and appends "...".
    /// Example: "aa bb cc dd" with 7 visible characters has whitespace at 2, 5 and 8, so it is cut
    /// at 5, giving "aa bb...". With no whitespace the text is cut at the count. If the first
    /// whitespace comes after the count, the text is cut there instead.
    /// </summary>
    public string StoryTextForString(string str) {
        int charCount = m_StoryText.cachedTextGenerator.characterCountVisible;
        if (str.Length > charCount) {
            //get a list of indexes of whitespace chacracters in the string
            List<int> whiteSpaces = new List<int>();
            for (int i = 0; i < str.Length; i++) {
                if (char.IsWhiteSpace(str[i])) {
                    whiteSpaces.Add(i);
                }
            }

            int index = 0;
            for (int i = 0; i < whiteSpaces.Count; i++) {
                if (whiteSpaces[i] < charCount) {
                    index = i;
                }
            }
            int cutIndex = whiteSpaces.Count > 0 ? whiteSpaces[index] : charCount;
            str = str.Remove(cutIndex, str.Length - cutIndex);
            str += "...";
        }

        return str;
    }
    /// <summary>
    /// Looks the quest up again by ID and passes it to the reward chest display.
    /// </summary>
    public void RewardInfoClicked() {
        SideQuestDB.SideQuest quest = SideQuestDB.GetSideQuestById(currentQuest.sideQuestID);
        menu_SideQuests.RewardChestClicked(quest);
    }

}
