/*
 * Runs the pre-battle PvP screen, where the player fills up to four team slots from a scrolling
 * list of owned heroes, sees the first cached opponent's team, can pay coins to refresh the
 * opponent, and starts the match. Initialize builds the hero panels through InitHeroes, restores
 * the slot choices saved in PlayerPrefs by OnDisable, and fills in the opponent and refresh-cost
 * displays. Taps go to ButtonUnitSelected and ButtonClearSlot. Update polls the pointer every
 * frame and turns presses on slots or panels into drags, which UnitDroppedEvent completes.
 * LoadUnit and UnLoadUnit keep m_SelectedUnits, m_SelectedUnitCount, the hero panels and the slot
 * windows in step, and StartBattle sends the filled slots to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerObjects;
using UnityEngine;
using Core;
using Core.UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AssetBundles;
using I2.Loc;
using LitJson;


/// <summary>
/// Expects a ScaleBounce component on the same GameObject, whose target transforms are indexed by
/// slot, and a UIDesaturater on the start button, because both are fetched with GetComponent
/// without a null check.
/// </summary>
public class SubMenu_PvpTeamSelect : MonoBehaviour{

    /// <summary>
    /// Marks an empty slot or an opponent unit with no class. It is also the PlayerPrefs default,
    /// so a slot that was never saved loads as empty.
    /// </summary>
    public static readonly int INVALID_ID = -1;
    /// <summary>
    /// UpdateCount enables the start button only when at least this many slots are filled.
    /// </summary>
    public static readonly int MIN_UNITS = 1;
    /// <summary>
    /// Once the filled-slot count reaches this value, UpdateCount disables every hero panel so that
    /// no fifth unit can be picked.
    /// </summary>
    public static readonly int MAX_UNITS = 4;
    /// <summary>
    /// Sets the length of the per-slot arrays, so slot indices run from 0 to 3.
    /// </summary>
    public static readonly int MAX_SELECTABLE_UNITS = 4;
    /// <summary>
    /// Formatted with the slot index, giving one PlayerPrefs key per slot. OnDisable writes these
    /// keys and Initialize reads them back.
    /// </summary>
    public static readonly string REMEMBER_SELECTED_UNIT_KEY = "PvpSelectUnitIDInSlot{0}";
    /// <summary>
    /// Holds one panel per owned unit, in the order InitHeroes built them. Every "unitIndex" or
    /// "mapHeroIndex" in this class is an index into this array, so the array must be rebuilt
    /// whenever the panels are recreated.
    /// </summary>
    private MapHeroPanel[] m_HeroPanels = new MapHeroPanel[0];
    /// <summary>
    /// Its length also caps the slot searches in ButtonUnitSelected. Entries are destroyed whenever
    /// a slot is loaded or unloaded.
    /// </summary>
    private GameObject[] m_HeroObjects = new GameObject[SubMenu_PvpTeamSelect.MAX_SELECTABLE_UNITS];
    private List<int> m_LoadedUnits = new List<int>();
    private List<int> m_SelectedClassIds = new List<int>();
    /// <summary>
    /// Maps each slot index to the unit ID placed there, with INVALID_ID for an empty slot. Most of
    /// the class reads this array as the source of truth for the team.
    /// </summary>
    private int[] m_SelectedUnits = new int[MAX_SELECTABLE_UNITS];
    private int[] m_LoadingKeys = new int[MAX_SELECTABLE_UNITS];
    private static readonly int MAX_LOADED_UNITS = 4;
    public Text m_PlayerName;
    public Text m_PlayerGuild;
    public Text m_PlayerTrophyCount;
    public Text m_PlayerPowerTotal;
    public Text m_PlayerLevel;
    public Text m_FightCost;
    public Text m_NewEnemyCost;
    public Button m_NewEnemyButton;
    public GameObject m_NewEnemyButtonFrame;
    public Text m_OpponentName;
    public Text m_OpponentGuildName;
    public Text m_OpponentTrophyCount;
    public Text m_OpponentPowerTotal;
    public Text m_OppoenentLevel;
    public GameObject m_InYourBrawl;
    public Image m_LeftEdgeGradient;
    public Image m_RightEdgeGradient;
    public Color m_EmptyWindowColor = Color.black;
    public Button m_StartGameButton;
    public SimpleCharacterPortrait m_DraggableUnitTile;
    private MapHeroWindows m_MapHeroWindows;
    private int m_NextLoadingKey;
    private bool m_Init;
    /// <summary>
    /// LoadUnit, ButtonClearSlot and Initialize recount this from m_SelectedUnits, while UnLoadUnit
    /// decrements it only when it actually empties a filled slot.
    /// </summary>
    private int m_SelectedUnitCount;
    private bool m_InTouch;
    /// <summary>
    /// The slot window under the pointer when a press started. It is only meaningful while
    /// m_InTouch is true.
    /// </summary>
    private int m_TouchedWindowIndex;
    private Action fightPressed;
    private Action backPressed;
    private bool m_IsPvp;
    public ScrollRect m_ScrollRect;
    public MapHeroPanel m_UnitPanelPrefab;
    public MapHeroPanel[] m_PlayerUnits;
    public MapHeroPanel[] m_EnemyUnits;
    private List<Character> enemyUnits;
    private bool matchStarted;
    /// <summary>
    /// A countdown in seconds that hides the friend icons when it reaches zero. Any value of zero
    /// or below means it is inactive.
    /// </summary>
    private float m_FriendIconTimer = -1f;
    /// <summary>
    /// The index into m_HeroPanels of the hero being dragged, or -1 when nothing is being dragged.
    /// Update uses it to decide whether the drag tile follows the pointer.
    /// </summary>
    private int m_DraggingUnitIndex = -1;
    private Vector3 m_InitialTouchPosition = Vector3.zero;
    private bool m_Dragging;
    /// <summary>
    /// Per-window loading flags with matching start times, read in Update to show or hide spinners.
    /// While both arrays stay empty, that loop does nothing.
    /// </summary>
    private bool[] m_WindowsLoading = new bool[0];
    private float[] m_LoadStartTimes = new float[0];
    /// <summary>
    /// While this is set, only slot 0 and panel 0 respond to taps, drags and drops.
    /// </summary>
    private bool tutorialLock;
    public bool tutorialSlotDone;
    /// <summary>
    /// While this is set, every slot edit through taps, drags or drops is ignored.
    /// </summary>
    public bool tutorialFightLock;
    public bool tutorialFightPressed;
    public Image[] m_FriendIcons = new Image[0];
    /// <summary>
    /// The current coin price of an opponent refresh, already rounded up by Mathf.Ceil.
    /// </summary>
    private float m_RefreshCost;
    /// <summary>
    /// The server's list of potential opponents. Only element 0 is displayed and fought, so code
    /// that reads it assumes the list is non-empty.
    /// </summary>
    private pvpOppData[] cachedOppData;

    public bool IsPVPMode()
    {
        return this.m_IsPvp;
    }

    public void ButtonNewOpponent()
    {
        //check resources
        if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, Mathf.CeilToInt(m_RefreshCost)))
            return;

        // Blocks input and disables the button for the length of the request. The failure path
        // below restores both, so the screen never stays locked.
        Singleton<LoadingManager>.Instance.EnableInputBlocker();
        m_NewEnemyButton.interactable = false;
        ServerManager.Instance.SendMSG_pvpRefreshOpponents((ServerObj_Response response) =>
        {
            if (response == null || !response.success || response.oppData == null)
            {
                Singleton<LoadingManager>.Instance.DisableInputBlocker();
                m_NewEnemyButton.interactable = true;
                return;
            }

            //Deserialize pets for potential opponents
            foreach (var pvpOppData in response.oppData)
            {
                // The pet entries arrive in server form and are replaced in place with their
                // Pet.FromServer conversions before the list is stored.
                if (pvpOppData.pets != null)
                {
                    pvpOppData.pets = pvpOppData.pets.Select(pet => Pet.FromServer(pet)).ToList();
                }
            }

            //Save data for potential opponents
            BattleInitData.potentialOpponentsData = response.oppData.ToList();
            cachedOppData = response.oppData;

            float refreshCostExponent = GSProperties.ByIdAsFloat("pvp refresh cost exponent");
            float refreshCostMin = GSProperties.ByIdAsFloat("pvp refresh cost min");
            float levelMultiplier = GSProperties.ByIdAsFloat("pvp refresh cost player level multiplier");

            // On success the refresh button is re-enabled only inside this brawl callback, so it
            // stays disabled until the brawl data arrives. The "in your brawl" marker is set when
            // the new first opponent's userID is a member of that brawl.
            Singleton<BrawlManager>.Instance.GetBrawl(brawl =>
            {
                m_InYourBrawl.SetActive(brawl.users.Any(x => x.userID == cachedOppData[0].userID));

                m_NewEnemyButton.interactable = true;
            }, false);

            //calculate cost to refresh
            float cost = Mathf.Ceil((Mathf.Pow(response.refreshCount, refreshCostExponent) + refreshCostMin)
                * (1 + (BlitzHelper.currentUser.GetLevel() - 1) * levelMultiplier));
            
            this.m_RefreshCost = cost;

            int totalPower = 0;
            enemyUnits = new List<Character>();
            enemyUnits.Clear();
            // Hides every enemy panel first, so panels left over from the previous opponent do not
            // stay visible when the new team is smaller.
            for (int i = 0; i < m_EnemyUnits.Length; i++ )
            {
                m_EnemyUnits[i].gameObject.SetActive(false);
            }
            foreach (pvpUnitObj oppUnit in cachedOppData[0].units.Values)
            {
                // Skips missing units, units with no class and class IDs unknown to GSCharacter.
                // Later units therefore shift down, and enemy panels stay packed from index 0.
                if (oppUnit == null || oppUnit.classID == INVALID_ID)
                    continue;

                GSCharacter classIDBasedCharacter = GSCharacter.ByClassID(oppUnit.classID);
                if (classIDBasedCharacter == null)
                    continue;

                int exp = oppUnit.exp;
                Character enemyCharacter = Character.FromCharacter(classIDBasedCharacter, exp, oppUnit.unitID);
                enemyCharacter.rank = oppUnit.rank;
                // Every opponent unit gets the same power multiplier from game properties, which
                // feeds into the displayPower shown below.
                enemyCharacter.multiplier = GSProperties.ByIdAsFloat("pvp opponent power multiplier");

                if (oppUnit.unitKeys != null)
                    enemyCharacter.unitKeys = oppUnit.unitKeys;

                enemyUnits.Add(enemyCharacter);
            }
            // One panel is shown per built enemy, which relies on the opponent having no more
            // valid units than there are enemy panels. The shown powers are summed for the
            // opponent total.
            for (int idx = 0; idx < enemyUnits.Count; idx++)
            {
                m_EnemyUnits[idx].gameObject.SetActive(true);
                int power = Mathf.RoundToInt(enemyUnits[idx].displayPower);
                m_EnemyUnits[idx].SimpleSetUp(enemyUnits[idx].classID, power);
                m_EnemyUnits[idx].m_HeroPower.text = power.ToString();
                m_EnemyUnits[idx].Unselect();
                totalPower += power;
            }
            // An empty username is shown as the localized "unknown user" text.
            if (cachedOppData[0].username != string.Empty)
            {
                m_OpponentName.text = cachedOppData[0].username;
            }else
            {
                m_OpponentName.text = ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;
            }

            m_OppoenentLevel.text = cachedOppData[0].level.ToString();
            m_OpponentTrophyCount.text = cachedOppData[0].numTrophies.ToString();
            m_OpponentPowerTotal.text = totalPower.ToString();
            m_NewEnemyCost.text = Mathf.RoundToInt(cost).ToString();
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
        });
    }


    /// <summary>
    /// Works in two taps. The first tap on a filled slot only highlights it and clears the
    /// highlight from the other slots. A tap on an already highlighted slot empties it, rebuilds
    /// the hero list and recounts the team power. OnWindowDrag relies on this by selecting the slot
    /// before calling here, so that the call empties it.
    /// </summary>
    public void ButtonClearSlot(int slotIndex)
    {
        if (tutorialFightLock)
            return;

        if (tutorialLock && slotIndex != 0)
            return;

        //Unit Exists?
        if (this.m_SelectedUnits[slotIndex] == SubMenu_PvpTeamSelect.INVALID_ID)
            return;

        // The slot's unit must still have a panel in the hero list. Otherwise the slot is left
        // unchanged and an error is logged.
        int mapHeroIndex = Array.FindIndex(this.m_HeroPanels, x => x.GetUnitID() == this.m_SelectedUnits[slotIndex]);
        if (mapHeroIndex == -1)
        {
            Debug.LogError(string.Format("MapHeroPicker.ButtonClearSlot: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", m_SelectedUnits[slotIndex]));
            return;
        }

        //Touched selected unit, reset
        if (!m_PlayerUnits[slotIndex].m_Selected.activeSelf && m_SelectedUnits[slotIndex] != INVALID_ID)
        {
            //deselect all
            for (int i = 0; i < m_PlayerUnits.Length; i++)
                m_PlayerUnits[i].Unselect();

            m_PlayerUnits[slotIndex].Select();
        }
        else
        {
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            //enable slot placeholder
            gameObject.GetComponent<ScaleBounce>().m_TargetTransforms[slotIndex].gameObject.SetActive(true);
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
            m_PlayerUnits[slotIndex].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
            m_PlayerUnits[slotIndex].m_HeroPower.transform.parent.gameObject.SetActive(false);
            this.m_PlayerUnits[slotIndex].Unselect();
            this.m_SelectedUnits[slotIndex] = INVALID_ID;
            m_SelectedUnitCount--;
            // Clears m_Init so that InitHeroes actually rebuilds the panels, which brings the
            // removed unit's panel back into the list.
            this.m_Init = false;
            this.InitHeroes();

            int totalPower = 0;
            // Recounts the filled slots from scratch, so the count stays correct no matter what
            // the decrement above left behind.
            m_SelectedUnitCount = 0;
            //loop and update power display
            for (int i = 0; i < m_SelectedUnits.Length; i++)
            {
                if (m_SelectedUnits[i] != INVALID_ID)
                {
                    int power = Mathf.RoundToInt(BlitzHelper.currentUser.units[this.m_SelectedUnits[i]].displayPower);
                    totalPower += power;
                    m_SelectedUnitCount++;
                }
            }
            m_PlayerPowerTotal.text = totalPower.ToString();
        }        

        
    }

    /// <summary>
    /// Empties a slot and puts its unit back into the picker. It aborts any in-progress character
    /// asset loads for the unit's resource, shows its panel again, destroys the slot's hero object,
    /// and refreshes the window and the count. The count drops only if the slot was still filled,
    /// so a call after ButtonClearSlot does not decrement it twice.
    /// </summary>
    private void UnLoadUnit(int unitIndex, int selectionIndex, int unitId)
    {
        this.m_LoadingKeys[selectionIndex] = INVALID_ID;
        if (m_SelectedUnits[selectionIndex] != INVALID_ID)
            m_SelectedUnitCount--;
        m_SelectedUnits[selectionIndex] = INVALID_ID;
        Character candidate = BlitzHelper.currentUser.units[unitId];

        m_SelectedClassIds.Remove(candidate.classID);
        List<AssetBundleLoadAssetOperationFull> inProgress = AssetBundleManager.getInstance("characters").GetAssetsInProgress(candidate.resourceName);
        foreach (AssetBundleLoadAssetOperationFull request in inProgress)
        {
            request.Abort();
        }
        m_HeroPanels[unitIndex].SetSelected(false);
        m_HeroPanels[unitIndex].gameObject.SetActive(true);
        if (m_HeroObjects[selectionIndex] != null)
        {
            Destroy(m_HeroObjects[selectionIndex]);
        }
        UpdateUnitWindowState(selectionIndex);
        UpdateCount();
    }

    /// <summary>
    /// Redraws one slot window. Slot 3 shows a lock instead when the screen is not in PvP mode and
    /// the player's level is below the "fourth slot" unlock level; in that case it returns before
    /// the empty or filled styling below is applied.
    /// </summary>
    private void UpdateUnitWindowState(int selectionIndex)
    {
        //Handle 4th unit window showing lock
        if (selectionIndex == 3)
        {
            if (!m_IsPvp && BlitzHelper.currentUser.GetLevel() < GSLevelUnlock.ByFeature("fourth slot"))
            {
                m_MapHeroWindows.m_FourthWindowLockIcon.SetActive(true);
                m_MapHeroWindows.m_FourthWindowLockText.gameObject.SetActive(true);
                m_MapHeroWindows.m_FourthWindowLockText.text = "Unlocks at\nLevel " + GSLevelUnlock.ByFeature("fourth slot");
                m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.color = Color.grey;
                m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.SetColor("_HighlightColor", Color.black);
                m_MapHeroWindows.m_Windows[selectionIndex].m_InfoWindow.SetActive(false);
                m_MapHeroWindows.m_Windows[selectionIndex].m_EmptyIcon.SetActive(false);
                return;
            }
            else
            {
                m_MapHeroWindows.m_FourthWindowLockIcon.SetActive(false);
                m_MapHeroWindows.m_FourthWindowLockText.gameObject.SetActive(false);
            }
        }

        // An empty slot gets the empty-window colour and its empty icon. A filled slot is tinted
        // by its unit's affinity and shows that unit's rank stars and rounded power.
        if (this.m_SelectedUnits[selectionIndex] == SubMenu_PvpTeamSelect.INVALID_ID)
        {
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.color = m_EmptyWindowColor;
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.SetColor("_HighlightColor", Color.black);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_InfoWindow.SetActive(false);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_EmptyIcon.SetActive(true);
        }
        else
        {
            int unitId = this.m_SelectedUnits[selectionIndex];                        
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.color = ColorConstants.GetAffinityColor(BlitzHelper.currentUser.units[unitId].affinity);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_Background.material.SetColor("_HighlightColor", Color.white);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_InfoWindow.SetActive(true);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_EmptyIcon.SetActive(false);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_Rank.SetStars(BlitzHelper.currentUser.units[unitId].rank, -10, false);
            this.m_MapHeroWindows.m_Windows[selectionIndex].m_PowerText.text = Mathf.RoundToInt(BlitzHelper.currentUser.units[unitId].displayPower).ToString();
        }
        // Triggers the fourth-slot conditional tutorial check only when the tutorial manager
        // exists and the intro tutorial is not running.
        if (IntroTutorialManager.Instance != null && !IntroTutorialManager.isTutorial)
        {
            IntroTutorialManager.Instance.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.SLOT4UNLOCK);
        }
    }
    /// <summary>
    /// Reapplies the limits that follow from m_SelectedUnitCount. At 4 selected units every panel
    /// is disabled, and with 0 units the start button is disabled and greyed out. It also clamps
    /// the scroll position, which can go out of range when panels are added or removed.
    /// </summary>
    private void UpdateCount()
    {
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
        foreach (MapHeroPanel current in this.m_HeroPanels)
        {
            current.SetDisabled(this.m_SelectedUnitCount >= SubMenu_PvpTeamSelect.MAX_UNITS);
        }
        bool canStart = m_SelectedUnitCount >= MIN_UNITS;
        m_StartGameButton.enabled = canStart;
        m_StartGameButton.GetComponent<UIDesaturater>().SetGreyscaled(!canStart);
    }

    /// <summary>
    /// Picks a filled slot's unit up so it can be dragged. Selecting the slot first makes
    /// ButtonClearSlot take its clearing branch. UnLoadUnit then returns the unit's panel, and
    /// UnitDragStartEvent hides that panel again and attaches the unit to the drag tile. The ID is
    /// read before the slot is cleared, because clearing sets it to INVALID_ID.
    /// </summary>
    private void OnWindowDrag(int slotIndex)
    {
        if (tutorialFightLock)
            return;

        if (tutorialLock && slotIndex != 0)
            return;

        //Unit Exists?
        if (this.m_SelectedUnits[slotIndex] == SubMenu_PvpTeamSelect.INVALID_ID)
            return;

        int mapHeroIndex = Array.FindIndex(this.m_HeroPanels, x => x.GetUnitID() == this.m_SelectedUnits[slotIndex]);
        if (mapHeroIndex == -1)
        {
            Debug.LogError(string.Format("MapHeroPicker.OnWindowDrag: Trying to clear slot filled by a unit with an ID({0}) which does not exist in the list of owned units.", m_SelectedUnits[slotIndex]));
            return;
        }

        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
        int unitId = m_SelectedUnits[slotIndex];
        m_PlayerUnits[slotIndex].Select();
        ButtonClearSlot(slotIndex);
        UnLoadUnit(mapHeroIndex, slotIndex, unitId);
        Character unit = BlitzHelper.currentUser.units[unitId];
        UnitDragStartEvent(unit, mapHeroIndex);
    }

    /// <summary>
    /// Starts a drag from the hero list. Scrolling is disabled so that the pointer movement moves
    /// the tile and does not scroll the list. Update is called at once so the tile is placed under
    /// the pointer in the same frame.
    /// </summary>
    private void UnitDragStartEvent(Character character, int unitIndex)
    {
        m_HeroPanels[unitIndex].SetSelected(true);
        m_HeroPanels[unitIndex].gameObject.SetActive(false);
        m_ScrollRect.enabled = false;
        m_DraggableUnitTile.Initialize(character, string.Empty);
        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, true, null);
        m_DraggingUnitIndex = unitIndex;
        Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_pickup");
        Update();
    }

    private void Update(){
        // Colours the refresh cost with the out-of-resources colour whenever the user cannot
        // currently pay it.
        if( !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, Mathf.CeilToInt(m_RefreshCost), false ) )
        {
            m_NewEnemyCost.color = ColorConstants.outOfResources;
        }else
        {
            m_NewEnemyCost.color = Color.white;
        }

        // A window's spinner appears only after it has been loading longer than the threshold,
        // which avoids a flash on quick loads. It is hidden once loading ends and any running zoop
        // animation has finished.
        for (int i = 0; i < m_WindowsLoading.Length; ++i)
        {
            if (m_WindowsLoading[i] && (!m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.gameObject.activeSelf) && 
                (Time.realtimeSinceStartup - m_LoadStartTimes[i] > GameUtil.LOADING_SPINNER_THRESHOLD_DURATION))
            {
                m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.ZoopEvent(true);
            }
            if (!m_WindowsLoading[i] && m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.gameObject.activeSelf &&
                !m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.IsZooping())
            {
                m_MapHeroWindows.m_Windows[i].m_LoadingSpinner.ZoopEvent(false);
            }
        }
		// A new press over a slot window starts a possible drag. Only the first window containing
		// the pointer is taken.
		if(Input.GetMouseButtonDown(0)){
			for(int i = 0; i < m_PlayerUnits.Length; i++){
				if(((RectTransform)m_PlayerUnits[i].transform).ScreenRectForRectTransform().Contains(Input.mousePosition)){
					m_InTouch = true;
					m_TouchedWindowIndex = i;
					m_InitialTouchPosition = Input.mousePosition;
					break;
				}
			}
		}

		if(m_InTouch){
			// Releasing the press ends the touch. Moving more than 1% of the screen width (about
			// 19 pixels on a 1920-wide screen) or leaving the window turns it into a drag, unless
			// the window is locked. Later frames of the same press return early in OnWindowDrag,
			// because the slot is already empty by then.
			if(!Input.GetMouseButton(0))
				m_InTouch = false;
			else if(Vector3.Distance(Input.mousePosition, m_InitialTouchPosition) > (Screen.width*0.01f) || !((RectTransform)m_PlayerUnits[m_TouchedWindowIndex].transform).ScreenRectForRectTransform().Contains(Input.mousePosition))
            {
                if (!m_PlayerUnits[m_TouchedWindowIndex].isLocked)
                {
                    OnWindowDrag(m_TouchedWindowIndex);
                }
            }
		}
		if (this.m_DraggingUnitIndex >= 0)
		{
            // Dividing by the canvas scale converts screen pixels into the canvas units used by
            // anchoredPosition, so the tile stays under the pointer at any resolution.
            m_DraggableUnitTile.GetRectTransform().anchoredPosition = Input.mousePosition / m_DraggableUnitTile.GetRectTransform().GetCanvasScale();
			// Releasing the press completes the drop. UnitDroppedEvent resets m_DraggingUnitIndex,
			// so the non-dragging branch runs from the next frame.
			if (!Input.GetMouseButton(0))
			{
				this.UnitDroppedEvent();
			}
            m_Dragging = true; 
            for (int i = 0; i < m_PlayerUnits.Length; i++)
            {
                m_PlayerUnits[i].Unselect();
                m_PlayerUnits[i].SetDragging(m_Dragging);
            }
		}else
		{
            m_Dragging = false;
            for (int i = 0; i < m_PlayerUnits.Length; i++)
            {
                m_PlayerUnits[i].SetDragging(m_Dragging);
            }
		}
		if (this.m_FriendIconTimer > 0f)
		{
			this.m_FriendIconTimer -= Time.deltaTime;
			if (this.m_FriendIconTimer <= 0f)
			{
				Image[] friendIcons = this.m_FriendIcons;
				for (int j = 0; j < friendIcons.Length; j++)
				{
					Image image = friendIcons[j];
					image.gameObject.SetActive(false);
				}
			}
		}
		if (this.m_ScrollRect == null)
		{
			this.m_ScrollRect = base.GetComponentInChildren<ScrollRect>();
		}
		if (this.m_ScrollRect != null)
		{
			// Edge gradients hint that more content can be scrolled into view. Both are hidden
			// when everything fits in the viewport; otherwise each one is shown unless the list is
			// scrolled to its end, within an epsilon.
			if (this.m_ScrollRect.viewport.rect.width > this.m_ScrollRect.content.rect.width)
			{
				this.m_LeftEdgeGradient.gameObject.SetActive(false);
				this.m_RightEdgeGradient.gameObject.SetActive(false);
			}
			else
			{
				this.m_LeftEdgeGradient.gameObject.SetActive(this.m_ScrollRect.normalizedPosition.x > 0f + Util.SUPER_LOW_PRECISION_EPSILON);
				this.m_RightEdgeGradient.gameObject.SetActive(this.m_ScrollRect.normalizedPosition.x < 1f - Util.SUPER_LOW_PRECISION_EPSILON);
			}
		}

        // This flag is set once three or more slots are filled, and nothing in this class clears
        // it.
        if (!tutorialSlotDone && m_SelectedUnitCount >= 3)
        {
            tutorialSlotDone = true;
        }
    }


    /// <summary>
    /// Finishes a drag by hit-testing the pointer against the slot windows and then the enemy
    /// panels. Dropping on a slot replaces whatever unit is there. Dropping anywhere else returns
    /// the hero to the list, with a tooltip when it lands on an enemy. In every case that gets past
    /// the tutorial guards, the drag tile is hidden and scrolling is restored.
    /// </summary>
    private void UnitDroppedEvent()
    {
        int slotIndex = Array.FindIndex(this.m_PlayerUnits, x => ((RectTransform)x.transform).ScreenRectForRectTransform().Contains(Input.mousePosition));
        int enemyIndex = Array.FindIndex(this.m_EnemyUnits, x => ((RectTransform)x.transform).ScreenRectForRectTransform().Contains(Input.mousePosition));

        if (tutorialFightLock)
            return;

        if (tutorialLock && slotIndex != 0)
            return;

        if (slotIndex >= 0)
        {
          // The current occupant is unloaded first, so the slot is empty and the count correct
          // before the dragged unit goes in.
          if(m_SelectedUnits[slotIndex] != INVALID_ID)
          {
                int mapHeroIndex = Array.FindIndex(this.m_HeroPanels, x => m_SelectedUnits[slotIndex] == x.GetUnitID());
                if (mapHeroIndex == -1)
                {
                    Debug.LogError(string.Format("MapHeroPicker.UnitDroppedEvent: Cannot find index of map hero panel with id {0}.", m_SelectedUnits[slotIndex]));
                    return;
                }
                UnLoadUnit(mapHeroIndex, slotIndex, m_SelectedUnits[slotIndex]); 
          }
            LoadUnit(this.m_DraggingUnitIndex, slotIndex, this.m_HeroPanels[this.m_DraggingUnitIndex].GetUnitID());
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
        }
        else
        {
            this.m_HeroPanels[this.m_DraggingUnitIndex].SetSelected(false);
            this.m_HeroPanels[this.m_DraggingUnitIndex].gameObject.SetActive(true);
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
            if (enemyIndex >= 0)
            {
                Tooltip.Get().OpenTooltip("PvpEnemies");
            }
        }
        ZoopAnimation.StartZoop(m_DraggableUnitTile.gameObject, false, null);
        this.m_DraggingUnitIndex = -1;
        this.UpdateUnitScrollRect();
    }

    /// <summary>
    /// Re-lays out the hero list after panels were shown or hidden, and re-enables the scrolling
    /// that was turned off when the drag started.
    /// </summary>
    private void UpdateUnitScrollRect()
    {
        m_ScrollRect.content.GetComponent<UILayout>().ApplyLayout();
        m_ScrollRect.enabled = true;
        m_ScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(m_ScrollRect.horizontalNormalizedPosition);
    }

    /// <summary>
    /// Puts a unit into a slot and then redraws every filled slot, not only this one, while
    /// recounting the filled slots and the team power. Saved IDs that the user no longer owns are
    /// skipped in the display and the count, but they stay in the slot. The unit's panel is hidden
    /// from the list, and its slot window and the panel limits are refreshed.
    /// </summary>
    private void LoadUnit(int unitIndex, int selectionIndex, int unitId)
    {
        this.m_SelectedUnits[selectionIndex] = unitId;
        //Sum power
        int totalPower = 0;
        m_SelectedUnitCount = 0;
        for (int i = 0; i < m_SelectedUnits.Length; i++)
        {
            if (m_SelectedUnits[i] != INVALID_ID)
            {
                if (BlitzHelper.currentUser.units.ContainsKey(m_SelectedUnits[i]) == false)
                {
                    continue;
                }
                gameObject.GetComponent<ScaleBounce>().m_TargetTransforms[i].gameObject.SetActive(false);
                int power = Mathf.RoundToInt(BlitzHelper.currentUser.units[m_SelectedUnits[i]].displayPower);

                //Show portrait
                m_PlayerUnits[i].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(true);
                m_PlayerUnits[i].SimpleSetUp(BlitzHelper.currentUser.units[m_SelectedUnits[i]].classID, power);
                m_PlayerUnits[i].m_HeroPower.transform.parent.gameObject.SetActive(true);
                m_PlayerUnits[i].Unselect();
                m_PlayerUnits[i].m_HeroPower.text = power.ToString();
                totalPower += power;
                m_SelectedUnitCount++;
            }
        }
        m_PlayerPowerTotal.text = totalPower.ToString();


        this.m_HeroPanels[unitIndex].SetSelected(true);
        this.m_HeroPanels[unitIndex].gameObject.SetActive(false);
        this.UpdateUnitWindowState(selectionIndex);
        this.UpdateCount();

        if (m_HeroObjects != null)
        {
            Destroy(m_HeroObjects[selectionIndex]);
        }
    }

    /// <summary>
    /// Releases the prefab asset bundle for the given class's resource. It does nothing when the
    /// bundle manager is missing or the class ID is unknown.
    /// </summary>
    private void UnloadUnit(int classID)
    {
        GSCharacter character = GSCharacter.ByClassID(classID);
        if ((ABM.Instance != null) && (character != null))
        {
            ABM.Instance.unloadPrefabsAssetBundle(character.resourceName, true, false, true);
        }
    }

    /// <summary>
    /// Destroys every panel GameObject and leaves an empty array. It also clears m_Init, so the
    /// next InitHeroes call rebuilds the panels.
    /// </summary>
    private void ClearHeroPanels()
    {
        this.m_Init = false;
        if (m_HeroPanels == null)
        {
            return;
        }
        foreach (MapHeroPanel current in this.m_HeroPanels)
        {
            if (current != null)
            {
                Destroy(current.gameObject);
            }
        }
        this.m_HeroPanels = new MapHeroPanel[0];
    }

    /// <summary>
    /// Called when the screen opens with the server's opponent response. It first resets all slots,
    /// then restores the saved picks, and only then recounts, so remembered units are not counted
    /// twice. The refresh cost and opponent panels are computed here as they are in
    /// ButtonNewOpponent.
    /// </summary>
    public void Initialize(ServerObj_Response opponentData)
    {
        int refreshAbleCount = 0;
        // The refresh-opponent button frame is shown only when the user holds every key in
        // s_PlacementMatchkeys.
        for (int i=0;i<DB.PvpDB.s_PlacementMatchkeys.Length;i++)
        {
            if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[i]))
            {
                refreshAbleCount++;
            }
        }
        m_NewEnemyButtonFrame.SetActive(refreshAbleCount >= DB.PvpDB.s_PlacementMatchkeys.Length);
        
        this.m_MapHeroWindows = VillageManager.Instance.m_MapHeroWindows;
        for (int i = 0; i < m_SelectedUnits.Length; i++ )
        {
            m_SelectedUnits[i] = INVALID_ID;
            m_LoadingKeys[i] = INVALID_ID;
        }
        this.m_DraggableUnitTile.gameObject.SetActive(false);
        VillageManager.Instance.SetTopVisible(true, false, true, false);
        this.InitHeroes();

        m_PlayerName.text = BlitzHelper.currentUser.GetUsername();
        m_PlayerTrophyCount.text = BlitzHelper.currentUser.pvpTrophies.ToString();
        m_PlayerLevel.text = BlitzHelper.currentUser.GetLevel().ToString();
        int playerPower = 0;
        //Load cached units.

        List<UserSideQuest> heroSideQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        // Collects the unit IDs on side quests whose complete flag is 0. Null quests and quests
        // with no unit list contribute nothing.
        List<int> unavailable = heroSideQuests != null ? heroSideQuests.SelectMany(x => x != null && x.units != null && x.complete == 0 ? x.units : new int[0]).ToList() : new List<int>();
        
        for (int j = 0; j < this.m_SelectedUnits.Length; j++ )
        {
            // A remembered unit is restored only if it is not away on a quest and still has a
            // panel. Otherwise its slot stays empty.
            int unitID = PlayerPrefs.GetInt(string.Format(SubMenu_PvpTeamSelect.REMEMBER_SELECTED_UNIT_KEY, j), SubMenu_PvpTeamSelect.INVALID_ID);
            //Unavailable units do not get loaded.
            if (unitID == INVALID_ID || unavailable.Contains(unitID))
                continue;
            int mapHeroIndex = Array.FindIndex(this.m_HeroPanels, x => x.GetUnitID() == unitID);
            //Couldn't find
            if (mapHeroIndex < 0)
                continue;
            this.LoadUnit(mapHeroIndex, j, unitID);
        }
        m_SelectedUnitCount = 0;
       for (int i = 0; i < m_SelectedUnits.Length; i++) 
        {
            if (m_SelectedUnits[i] != INVALID_ID)
            {
                int power = Mathf.RoundToInt(BlitzHelper.currentUser.units[m_SelectedUnits[i]].displayPower);
                playerPower += power;
                m_SelectedUnitCount++;
            }
            else
            {

                // Empty slots get the placeholder and the empty-slot portrait, because LoadUnit
                // only redraws filled slots.
                this.m_PlayerUnits[i].m_HeroPower.transform.parent.gameObject.SetActive(false);
                gameObject.GetComponent<ScaleBounce>().m_TargetTransforms[i].gameObject.SetActive(true);
                this.m_PlayerUnits[i].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
                this.m_PlayerUnits[i].m_CharacterPortrait.m_CharacterImage.SetSprite("PvP_Empty_Slot");
            }
            this.m_PlayerUnits[i].Unselect();
        }
        m_PlayerPowerTotal.text = playerPower.ToString();

        float refreshCostExponent = GSProperties.ByIdAsFloat("pvp refresh cost exponent");
        float refreshCostMin = GSProperties.ByIdAsFloat("pvp refresh cost min");
        float levelMultiplier = GSProperties.ByIdAsFloat("pvp refresh cost player level multiplier");
        //calculate cost to refresh
        float cost = Mathf.Ceil((Mathf.Pow(opponentData.refreshCount, refreshCostExponent) + refreshCostMin) 
                  * (1 + (BlitzHelper.currentUser.GetLevel() - 1) * levelMultiplier));
        m_RefreshCost = cost;
        // Unlike ButtonNewOpponent, this shows the ceiled float directly rather than a rounded
        // int.
        m_NewEnemyCost.text = cost.ToString();
        Singleton<LoadingManager>.Instance.DisableInputBlocker();

        cachedOppData = opponentData.oppData;

        enemyUnits = new List<Character>();
        for (int i = 0; i < m_EnemyUnits.Length; i++)
        {
            m_EnemyUnits[i].gameObject.SetActive(false);
        }
        int totalPower = 0;
        foreach (pvpUnitObj oppUnit in cachedOppData[0].units.Values)
        {
            if (oppUnit == null || oppUnit.classID == INVALID_ID)
                continue;

            GSCharacter classIDBasedCharacter = GSCharacter.ByClassID(oppUnit.classID);
            if (classIDBasedCharacter == null)
                continue;

            int exp = oppUnit.exp;
            Character enemyCharacter = Character.FromCharacter(classIDBasedCharacter, exp, oppUnit.unitID);
            enemyCharacter.rank = oppUnit.rank;
            enemyCharacter.multiplier = GSProperties.ByIdAsFloat("pvp opponent power multiplier");

            if (oppUnit.unitKeys != null)
                enemyCharacter.unitKeys = oppUnit.unitKeys;

            enemyUnits.Add(enemyCharacter);
        }
        for (int idx = 0; idx < enemyUnits.Count; idx++)
        {
            m_EnemyUnits[idx].gameObject.SetActive(true);
            int power = Mathf.RoundToInt(enemyUnits[idx].displayPower);
            m_EnemyUnits[idx].SimpleSetUp(enemyUnits[idx].classID, power);
            m_EnemyUnits[idx].m_HeroPower.text = power.ToString();
            m_EnemyUnits[idx].Unselect();
            totalPower += power;
        }
        if (cachedOppData[0].username != string.Empty)
        {
            m_OpponentName.text = cachedOppData[0].username;
        }
        else
        {
            m_OpponentName.text = ScriptLocalization.TXT_SCRIPTS_Generic_UnknownUser;
        }
        m_OppoenentLevel.text = cachedOppData[0].level.ToString();
        m_OpponentTrophyCount.text = cachedOppData[0].numTrophies.ToString();
        m_OpponentPowerTotal.text = totalPower.ToString();

        // The brawl marker is hidden until the asynchronous brawl lookup confirms that the first
        // opponent belongs to the player's brawl.
        m_InYourBrawl.SetActive(false);
        Singleton<BrawlManager>.Instance.GetBrawl(brawl =>
        {
            m_InYourBrawl.SetActive(brawl.users.Any(x => x.userID == cachedOppData[0].userID));
        }, false);

        this.m_Init = false;
    }

    /// <summary>
    /// Builds one panel per owned unit. The units are sorted by ascending power and walked from the
    /// end, so panel 0 holds the strongest hero. Panels for units on an unfinished side quest are
    /// marked as away, and panels for units already in a slot are marked as selected.
    /// </summary>
    public void InitHeroes()
    {
        // Returns early while m_Init is set; callers that need a rebuild clear it first, as
        // ButtonClearSlot does.
        if (this.m_Init)
        {
            return;
        }
        this.m_Init = true;
        this.ClearHeroPanels();
        for (int i = 0; i < m_PlayerUnits.Length; i++)
        {
            // Unlocks every slot window before the panels are rebuilt.
            m_PlayerUnits[i].isLocked = false;
        }
        int panelIndex = 0;
        List<UserSideQuest> sideQuestSlots = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        var unavailable = sideQuestSlots != null ? sideQuestSlots.SelectMany(x => x != null && x.units != null && x.complete == 0 ? x.units : new int[0]).ToList() : new List<int>();
        List<Character> availableHeroes = BlitzHelper.currentUser.units.Values.OrderBy(x => x.displayPower).ToList();

        this.m_HeroPanels = new MapHeroPanel[availableHeroes.Count];
        for (int i = availableHeroes.Count - 1; i >= 0; i--)
        {
            MapHeroPanel mapHeroPanel = UnityEngine.Object.Instantiate<MapHeroPanel>(this.m_UnitPanelPrefab);
            mapHeroPanel.AdvancedSetUp(panelIndex, availableHeroes[i], new Action<int>(this.ButtonUnitSelected), new Action<Character, int>(this.UnitDragStartEvent));

            //Set unavailable (away on a quest) units
            var questIndex = unavailable.FindIndex(x => x == availableHeroes[i].unitID);
            if (questIndex > -1)
            {
                Debug.Log("Away in quest!!!");
                var awayUnitID = unavailable[questIndex];
                Debug.Log("Found hero ? " + (awayUnitID) == null ? "it's null" : "we found it");
                var questForThisHero = sideQuestSlots.FirstOrDefault(x => x != null && x.units.Contains(awayUnitID));
                if (questForThisHero != null)
                {
                    Debug.Log("Got heroSideQuest");
                    mapHeroPanel.AwayOnQuest(questForThisHero);
                }
                else
                    Debug.Log("Couldn't find userSideQuest where the hero is WTF");
            
            }


            int[] selected = this.m_SelectedUnits;
            for (int j = 0; j < selected.Length; j++)
            {
                int selectedId = selected[j];
                if (selectedId == availableHeroes[i].unitID)
                {
                    mapHeroPanel.SetSelected(true);
                    break;
                }
            }
            // panelIndex grows while i counts down, which keeps m_HeroPanels in descending power
            // order and in line with the indices the panels were set up with.
            this.m_HeroPanels[panelIndex] = mapHeroPanel;
            mapHeroPanel.GetComponent<RectTransform>().SetParent(this.m_ScrollRect.content, false);
            panelIndex++;
        }
        this.UpdateCount();
        // Scrolls the list back to its start, where the strongest heroes are.
        this.m_ScrollRect.horizontalNormalizedPosition = 0f;
    }

     /// <summary>
     /// Saves every slot, empty ones as INVALID_ID, so the next Initialize restores the same team.
     /// </summary>
     private void OnDisable()
     {
         for (int i = 0; i < m_SelectedUnits.Length; i++)
         {
             PlayerPrefs.SetInt(string.Format(SubMenu_PvpTeamSelect.REMEMBER_SELECTED_UNIT_KEY, i), m_SelectedUnits[i]);
         }
     }

    /// <summary>
    /// A tap on a panel toggles that unit. If it is already in a slot, that slot is emptied. If
    /// not, the unit goes into the first empty slot. When all slots are full, the tap does nothing.
    /// </summary>
    private void ButtonUnitSelected(int unitIndex)
    {
        if (tutorialFightLock)
            return;

        if (tutorialLock && unitIndex != 0)
            return;

        int panelUnitId = this.m_HeroPanels[unitIndex].GetUnitID();
        for (int i = 0; i < this.m_SelectedUnits.Length && i < this.m_HeroObjects.Length; i++)
        {
            int unitId = this.m_SelectedUnits[i];
            if (unitId == panelUnitId)
            {
                this.UnLoadUnit(unitIndex, i, unitId);
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                this.UpdateUnitScrollRect();
                return;
            }
        }
        int l = 0;
        for (; l < this.m_SelectedUnits.Length && l < this.m_HeroObjects.Length; l++)
        {
            int slotUnitId = this.m_SelectedUnits[l];
            if (slotUnitId == INVALID_ID)
            {
                this.LoadUnit(unitIndex, l, panelUnitId);
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_drop");
                Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_loadout_hero_assign");
                this.UpdateUnitScrollRect();
                return;
            }
        }

    }

    /// <summary>
    /// Guards against a second start and against an empty team. The flag is set before the requests
    /// are sent, so repeated presses do nothing even while the server reply is pending.
    /// </summary>
    public void StartBattle()
    {
        if (matchStarted) return;

        //Emergency safeguard to catch an empty squad.
        bool empty = true;
        for (int i = 0; i < m_SelectedUnits.Length; ++i)
        if (m_SelectedUnits[i] != INVALID_ID)
        {
            empty = false;
            break;
        }
        if (empty)
            return;

        matchStarted = true;

        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        List<int> defenders = new List<int>();
        
        foreach (int unitID in m_SelectedUnits)
        {
            if (unitID == INVALID_ID) continue;
            defenders.Add(unitID);
        }

        // Each defender's rounded display power is sent alongside its ID, in slot order with the
        // empty slots left out.
        int[] defenderPower = new int[defenders.Count];
        int[] defenderIds = new int[defenders.Count];
        if (defenders != null)
        {
            for (int i = 0; i < defenders.Count; ++i)
            {
                defenderPower[i] = Mathf.RoundToInt(BlitzHelper.currentUser.units[defenders[i]].displayPower);
                defenderIds[i] = defenders[i];
            }
            ServerManager.Instance.SendMSG_pvpSetPVPDefender(defenderIds, defenderPower);
        }

        pvpOppData opponent = cachedOppData[0];
        // The match is started against the first cached opponent only. The battle is launched only
        // when the reply carries a non-zero pvpID and the enemy list built earlier is non-empty.
        ServerManager.Instance.SendMSG_pvpStartMatch(opponent.userID, respObj =>
        {
            if (respObj.pvpID != 0)
            {
                if (enemyUnits == null || enemyUnits.Count <= 0)
                {
                    Debug.LogError("[menu_PvpMatchFound.cs]: ERROR! a server-confirmed battle is starting with an empty list of enemies.");
                    return;
                }
                List<Character> playerUnits = new List<Character>();
                foreach (var id in defenderIds)
                    playerUnits.Add(BlitzHelper.currentUser.units[id]);

                Singleton<AnalyticsManager>.Instance.DoBattleStart(respObj, null, "pvp", opponent.userID, defenders, 0);

                BattleStart.StartMultBattle(playerUnits, enemyUnits, respObj.pvpID, opponent);
            }
        });
    }
}
