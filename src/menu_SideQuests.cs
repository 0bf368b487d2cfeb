/*
 * Runs a side-quest menu with three views: progress slots, a list of quests to pick from, and a
 * team-select submenu. The views are switched through currentState and which GameObjects are
 * active. Setup wires the buttons, builds three SideQuestFrame instances whose callbacks lead back
 * into this class, and then opens the progress view, which loads the user's quests into those
 * frames. Picking a slot opens the list, a list item's button opens team select, and StartQuest
 * sends the accepted quest with the chosen heroes before returning to progress. Most requests
 * raise the LoadingManager input blocker first and drop it inside their reply callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DB;

/// <summary>
/// Setup must run once before the buttons or frames work, because it creates the frames and assigns
/// the static teamSelect used by the helpers.
/// </summary>
public class menu_SideQuests : GameMenu
{

    /// <summary>
    /// There is one frame per slot, and list index equals slotNumber because Setup adds slots 0, 1
    /// and 2 in order; LoadUserSideQuests relies on this by indexing questFrames[i] for slot i.
    /// </summary>
    [NonSerialized]
    public List<SideQuestFrame> questFrames = new List<SideQuestFrame>();
    /// <summary>
    /// Items are rebuilt from scratch by LoadSideQuests: the old ones are destroyed and the list is
    /// cleared before new items are added.
    /// </summary>
    [NonSerialized]
    public List<SideQuestListItem> questListItems = new List<SideQuestListItem>();

    private SideQuestFrame currentSelected;

    //prefabs
    public GameObject QuestListItemPrefab;
    public GameObject questFramePrefab;

    public Transform QuestFrameSpawn;
    public Transform QuestListItemSpawn;


    /// <summary>
    /// Decides whether ClickedProgressButton and ClickedQuestListButton do any work, and what
    /// ClickBackButton does.
    /// </summary>
    public ScreenState currentState = ScreenState.progress;
    public enum ScreenState
    {
        progress,
        questList,
        teamSelect
    }

    // main menu game objects
    public GameObject progressGO;
    public GameObject questListGO;
    public GameObject teamSelectGO;
    public GameObject refreshTimeGO;

    public Text questRefreshText;
    public Text refreshTimeText;

    public Button progressButton;
    public Button questListButton;
    public Button refreshQuestButton;
    public Button backButton;

    // Green Top Bar Highlights
    // selected image for progress is on by default
    public Image selectedProgressImage;
    public Image selectedQuestListImage;

    /// <summary>
    /// Maps slot number to a difficulty name; each of slots 0 to 2 maps to Easy.
    /// </summary>
    public static Dictionary<int, string> slotDifficulty = new Dictionary<int, string>()
    {
        {0,"Easy" },
        {1,"Easy" },
        {2,"Easy" }
    };



    /// <summary>
    /// Static so the static HasRequiredCharactersForTeamSelect can read the selected units; it
    /// stays null until Setup runs.
    /// </summary>
    private static submenu_sideQuestTeamSelect teamSelect;


    /// <summary>
    /// A value of -1 means no free slot was found, and StartQuest refuses to send in that case.
    /// ClickedQuestListButton also overwrites this.
    /// </summary>
    public static int currentSlot = 0; //set when you click PickQuestButton

    /// <summary>
    /// Recomputed every frame by PrintTime while the countdown runs.
    /// </summary>
    private float refreshSecondsRemaining;

    /// <summary>
    /// Keeps StartPrintTime from launching a second PrintTime coroutine while one is still counting
    /// down.
    /// </summary>
    private bool printingTime;

    /// <summary>
    /// Becomes true after the first LoadUserSideQuests reply, so only that first load shows the
    /// small loading indicator.
    /// </summary>
    private bool firstTimeLoad = false;

    public CanvasGroup questListCanvasGroup;

    /// <summary>
    /// Makes Setup run only once, so listeners and frames are not added twice.
    /// </summary>
    bool initialized = false;

    /// <summary>
    /// Setup ends by forcing the progress view to load, which fills the frames from the server.
    /// </summary>
    public void Setup()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        // The same flag set is applied again when StartQuest finishes and when leaving team
        // select.
        VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false);

        progressButton.onClick.AddListener(() => { ClickedProgressButton(); });
        questListButton.onClick.AddListener(() => { ClickedQuestListButton(); });
        // The refresh button asks for confirmation first, and only a yes answer refetches the
        // list.
        refreshQuestButton.onClick.AddListener(() => { PopupManager.Instance().NewYesNoPopup(I2.Loc.ScriptLocalization.TXT_UI_SideQuests_RefreshQuests.ToUpper(), I2.Loc.ScriptLocalization.TXT_SCRIPTS_SideQuests_RefreshQuestsAreYouSure, (result) => { if (result) { RefreshSideQuestsToPickFrom(); } }); });

        //setup prefab versions for progress and quest list

        teamSelect = teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();

        // Each frame starts at alpha 0 and stays hidden until LoadUserSideQuests initializes it
        // and sets alpha to 1.
        for (var i = 0; i < 3; i++)
        {
            var frame = GameObject.Instantiate(questFramePrefab);
            frame.transform.SetParent(QuestFrameSpawn, false);
            frame.transform.localPosition = Vector3.zero;

            var frameBH = frame.GetComponent<SideQuestFrame>();
            frameBH.pickQuestButtonCb = ClickedPickQuestButton;
            frameBH.openChestButtonCb = ClickedOpenChestButton;
            frameBH.failButtonCb = ClickedFailButton;
            frameBH.speedUpButtonCb = ClickedSpeedUpButton;
            frameBH.progressCb = ClickedProgressButton;  
            frameBH.canvasGroup.alpha = 0;
            questFrames.Add(frameBH);
            frameBH.slotNumber = i;
        }
        // currentState starts as progress, and ClickedProgressButton skips all work when already
        // in progress without forceReload. Setting a different state first makes the call below
        // switch views and load.
        currentState = ScreenState.teamSelect;
        ClickedProgressButton();
    }


    /// <summary>
    /// Called from a list item's button. It does nothing when every unlocked slot is taken;
    /// otherwise it swaps to the team-select view and hooks its fight callback to StartQuest.
    /// </summary>
    private void ClickedGOButton(ServerObjects.UserSideQuest selectedUserSideQuest)
    {
        if(AreQuestSlotsFull())
        {
            return;
        }
        Singleton<LoadingManager>.Instance.EnableInputBlocker();

        Singleton<LoadingManager>.Instance.DisableInputBlocker();

        Debug.Log("Now to assign heros on team Select!");

        progressGO.SetActive(false);
        questListGO.SetActive(false);
        teamSelectGO.SetActive(true);


        if (teamSelect != null)
        {
            currentState = ScreenState.teamSelect;


            VillageManager.Instance.SetTopVisible(false, true, true, true, true, true, true, false);
            //chosen slot already set 
            teamSelect.Initialize(selectedUserSideQuest);

            teamSelect.fightButtonCb = (userSideQuest) => StartQuest(userSideQuest);

        }
    }

    /// <summary>
    /// Called from an empty frame. It stores the frame's slot and opens the list for that slot.
    /// </summary>
    private void ClickedPickQuestButton(int slot)
    {
        Debug.Log("Pick Quest Button " + slot);
        currentSlot = slot;

        // Passing the slot makes ClickedQuestListButton use it instead of searching with
        // GetOpenQuestSlot.
        ClickedQuestListButton(true, slot);
    }

    /// <summary>
    /// ID is the user side quest ID. On success, analytics gets the matching entry from the
    /// response, which is null if no entry has that ID, and the progress view is reloaded.
    /// </summary>
    private void ClickedSpeedUpButton(int ID)
    {
        Debug.Log("Speedup Button " + ID);
        Singleton<LoadingManager>.Instance.ShowSmallLoad(0.8f);
        Singleton<LoadingManager>.Instance.EnableInputBlocker();


        ServerManager.Instance.SendMSG_hurrySideQuest(ID, (resp) =>
        {
            // The loading indicator and the input blocker go whatever the server answered.
            Singleton<LoadingManager>.Instance.HideSmallLoad();
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            if (resp != null)
            {
                if (resp.success)
                {
                    Debug.Log("We had enough crowns and made it!");

                    if (resp.sideQuests != null)
                    {
                        Singleton<AnalyticsManager>.Instance.DoSideQuestEnd(resp.sideQuests.FirstOrDefault(x=>x.ID==ID));
                    }
                    // forceReload is needed because the menu is already in the progress state,
                    // where a plain call would not reload.
                    ClickedProgressButton(true, true);
                }
                else
                {
                    Debug.Log("Speed up request failed!");
                }
            }
        });

    }

    /// <summary>
    /// The difficulty string picks the reward skin: "Hard" or "Medium" select their own skin, and
    /// anything else, including null, uses Corbie.
    /// </summary>
    private void ClickedOpenChestButton(ServerObjects.UserSideQuest userSideQuest, string difficulty)
    {
       
        // This method releases the blocker in every branch below except the one that opens the
        // reward screen.
        Singleton<LoadingManager>.Instance.EnableInputBlocker();

        var skinToUse = RewardSequenceScreen.Skintype.Corbie;
         switch(difficulty)
        {
            case "Hard":
                skinToUse = RewardSequenceScreen.Skintype.Hard;
                break;
            case "Medium":
                skinToUse = RewardSequenceScreen.Skintype.Medium;
                break;
            default:
                skinToUse = RewardSequenceScreen.Skintype.Corbie;
                break;
        }
        
        Debug.Log("Open Chest Button for " + userSideQuest.slot + " ID = " + userSideQuest.ID);

        ServerManager.Instance.SendMSG_collectSideQuest(userSideQuest.ID, (resp) =>
        {
            if (resp != null)
            {
                if (resp.success)
                {
                    Debug.Log("We successfully collected a quest");
                    
                    // The reward screen is only opened if it is not already open; otherwise the
                    // blocker is simply dropped.
                    if (!VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_RewardSequence))
                    {
                        VillageManager.Instance.OpenMenuAsync<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, delegate (RewardSequenceScreen menu)
                        {
                            // When the reward sequence ends, the progress view is force-reloaded
                            // so the frames are refetched from the server.
                            menu.Setup(resp, skinToUse, () =>
                            {
                                Debug.Log("End of REward sequence refreshing progress");
                                ClickedProgressButton(true, true);
                            },SideQuestDB.GetSideQuestById(userSideQuest.sideQuestID));
                        });
                    }
                    else
                    {
                        Singleton<LoadingManager>.Instance.DisableInputBlocker();
                    }
                    
                }
                else
                {
                    Debug.Log("Unsuccessfyl in collecting a quest");
                    Singleton<LoadingManager>.Instance.DisableInputBlocker();
                }
            }
            else
            {
                Singleton<LoadingManager>.Instance.DisableInputBlocker();
            }
        });
    }

    /// <summary>
    /// Sends the same collect message as opening a chest. On success it opens the quest list for
    /// the collected quest's slot; there is no input blocker and no reply handling on failure.
    /// </summary>
    private void ClickedFailButton(ServerObjects.UserSideQuest userSideQuest)
    {
        

        Debug.Log("Open Chest Button for " + userSideQuest.slot + " ID = " + userSideQuest.ID);

        ServerManager.Instance.SendMSG_collectSideQuest(userSideQuest.ID, (resp) =>
        {
            if (resp != null)
            {
                if (resp.success)
                {
                    ClickedQuestListButton(true, userSideQuest.slot);
                    Debug.Log("We successfully collected a quest");
                }
                else
                {
                    Debug.Log("Unsuccessfyl in collecting a quest");
                }
            }
        });
    }

    /// <summary>
    /// Works only when leaving another view or when forceReload is set. With refresh false it only
    /// switches the view. For example, Back from the list calls it with defaults, so the state is
    /// questList, and the view switches and reloads.
    /// </summary>
    private void ClickedProgressButton(bool refresh=true,bool forceReload=false)
    {
        if (forceReload || currentState!=ScreenState.progress)
        {
            currentState = ScreenState.progress;
            progressGO.SetActive(true);
            questListGO.SetActive(false);
            selectedProgressImage.enabled = true;
            selectedQuestListImage.enabled = false;
            if (refresh)
            {
                LoadUserSideQuests();
            }
        }
    }

    /// <summary>
    /// Has no force option: if the list is already shown, nothing happens and currentSlot is not
    /// updated. A slot of -1 picks the first free unlocked slot. With refresh, both the frames and
    /// the pickable list are reloaded.
    /// </summary>
    private void ClickedQuestListButton(bool refresh=true, int slot = -1)
    {
        if (currentState !=ScreenState.questList)
        {
            currentState = ScreenState.questList;
            progressGO.SetActive(false);
            questListGO.SetActive(true);
            selectedProgressImage.enabled = false;
            selectedQuestListImage.enabled = true;

            currentSlot = slot > -1 ? slot : GetOpenQuestSlot();

            if (refresh)
            {
                LoadUserSideQuests();
                LoadSideQuestsToPickFrom();
            }
        }
    }

    /// <summary>
    /// Walks the frames in slot order and returns the first empty one whose unlock level the user
    /// has reached. The feature name uses slotNumber + 1. Example: slot 0 is occupied, and the
    /// level meets "side quest slot 2" but not "side quest slot 3", so the result is 1. It returns
    /// -1 when no slot qualifies.
    /// </summary>
    public int GetOpenQuestSlot()
    {
        foreach(var questFrame in questFrames)
        {
            if(questFrame.currentUserSideQuest==null && BlitzHelper.currentUser.GetLevel()>=GSLevelUnlock.ByFeature("side quest slot "+(questFrame.slotNumber+1)))
            {
                return questFrame.slotNumber;
            }
        }

        return -1;
    }




    /// <summary>
    /// Fills each of the three frames from the user's quests. A slot with no quest, or a null
    /// reply, leaves the frame empty through Initialize(null), and every frame is made visible.
    /// </summary>
    private void LoadUserSideQuests()
    {
        if (!firstTimeLoad)
        {
            Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f);
        }


        Singleton<LoadingManager>.Instance.EnableInputBlocker();

        Singleton<SideQuestManager>.Instance.GetSideQuests((userSideQuests) =>
        {
            
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            if (userSideQuests != null)
            {
                for (var i = 0; i < 3; i++)
                {
                    // Quests are matched by their slot field, so list order does not matter.
                    // Quests with a slot outside 0 to 2 are never shown, and with duplicate slots
                    // the first match wins.
                    var userSideQuest = userSideQuests.Find(x => x.slot == i);
                    if (userSideQuest == null)
                    {
                        questFrames[i].Initialize(null);
                    }
                    else
                    {
                        questFrames[i].Initialize(userSideQuest);
                    }
                    questFrames[i].canvasGroup.alpha = 1;
                }
            }
            else
            {
                for (var i = 0; i < 3; i++)
                {
                    questFrames[i].Initialize(null);
                    questFrames[i].canvasGroup.alpha = 1;
                }
            }

            if (!firstTimeLoad)
            {
                Singleton<LoadingManager>.Instance.HideSmallLoad();
                firstTimeLoad = true;
            }

            // The tutorial check runs after the frames are filled, and only when a tutorial
            // manager exists.
            if(IntroTutorialManager.Instance!=null)
            {
                IntroTutorialManager.Instance.ConditionalTutorialsCheck();
            }

        }, true);

    }

     /// <summary>
     /// The list is hidden until the reply arrives, so old items are not seen mixed with the
     /// reload.
     /// </summary>
     private void LoadSideQuestsToPickFrom()
    {
        questListCanvasGroup.alpha = 0;
        Singleton<LoadingManager>.Instance.EnableInputBlocker();

        Singleton<SideQuestManager>.Instance.GetSideQuestsToPickFrom((userSideQuests) =>
        {
            LoadSideQuests(userSideQuests);
            questListCanvasGroup.alpha = 1;
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
        }, true, false);
    }

    /// <summary>
    /// Differs from LoadSideQuestsToPickFrom in its last request argument and in always starting
    /// the countdown. The printingTime flag makes the second StartPrintTime call inside
    /// LoadSideQuests harmless.
    /// </summary>
    public void RefreshSideQuestsToPickFrom()
    {
        Debug.Log("RefreshSideQuestsToPickFrom********** ");
        Singleton<LoadingManager>.Instance.EnableInputBlocker();

        Singleton<SideQuestManager>.Instance.GetSideQuestsToPickFrom((userSideQuests) =>
        {
            LoadSideQuests(userSideQuests);
            StartPrintTime();
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
        }, true,true);
    }

    /// <summary>
    /// A null list keeps the current items. Otherwise every old item is destroyed, new items are
    /// built in the order given, and null entries are logged and skipped.
    /// </summary>
    public void LoadSideQuests(List<ServerObjects.UserSideQuest> userSideQuests)
    {
        // The countdown only runs once the manager holds a refresh timestamp.
        if(Singleton<SideQuestManager>.Instance.refreshTimestamp>0)
        {
            StartPrintTime();
        }

        if (userSideQuests != null)
        {
            foreach (var item in questListItems)
            {
                // Items already destroyed compare equal to null under Unity's equality and are
                // skipped.
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            questListItems.Clear();


            foreach (var userSideQuest in userSideQuests)
            {
                if (userSideQuest != null)
                {
                    var sideQuest = SideQuestDB.GetSideQuestById(userSideQuest.sideQuestID);
                    GameObject g = GameObject.Instantiate(QuestListItemPrefab);
                    g.transform.localScale = Vector3.one;
                    // With worldPositionStays false, the local values are kept, so the scale of
                    // one set above survives parenting.
                    g.transform.SetParent(QuestListItemSpawn, false);

                    var item = g.GetComponent<SideQuestListItem>();
                    if (item != null)
                    {
                        item.Initialize(userSideQuest);
                        // Clicking an item leads to ClickedGOButton, which opens team select for
                        // that quest.
                        item.buttonClickCb = ClickedGOButton;
                        questListItems.Add(item);
                    }
                }
                else
                {
                    Debug.LogError("A Quest in UserSideQuests does not exist!");
                }
            }
        }
        else
        {
            Debug.Log("userSideQuests is NULL! so no reloading");
        }

    }

    /// <summary>
    /// Sends the chosen heroes for the slot in currentSlot. itemScore is the sum of their
    /// displayPower, for example 120 + 80 gives 200. Analytics records the start whatever the
    /// reply, and the top bar is reset and team select hidden in every case.
    /// </summary>
    public void StartQuest(ServerObjects.UserSideQuest userSideQuest)
    {
       //currentslot already set when you look for quests

        if(currentSlot == -1)
        {
            Debug.Log("Cannot selected a quest when all slots are full!");
            return;
        }

        var selectedHeroes = teamSelect.GetHeroIDsForQuest();
        if(selectedHeroes==null)
        {
            Debug.LogError("Trying to send in IDS with 0!");
            return;
        }

        var unitIDs = teamSelect.GetHeroIDsForQuest();
        float itemScore = unitIDs.Sum(x => BlitzHelper.currentUser.units[x].displayPower);


        ServerManager.Instance.SendMSG_acceptSideQuest(userSideQuest.ID, unitIDs.ToArray(), itemScore, currentSlot, (resp) =>
        {
            Singleton<AnalyticsManager>.Instance.DoSideQuestStart(userSideQuest, unitIDs);


            if (resp != null && resp.success)
            {
                teamSelect.ClearUnitIDs();
                ClickedProgressButton(true,true);
            }
            else
            {
                Debug.Log("Something went wrong :(");
                // On failure the list is shown again without reloading; the state is still
                // teamSelect, so the switch takes place.
                ClickedQuestListButton(false);
            }
            VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false);
            teamSelectGO.SetActive(false);
        });
    }

    /// <summary>
    /// In progress, Back restores the top bar and destroys the whole menu. In the list it returns
    /// to progress with a reload. In team select it clears the chosen units and returns to the list
    /// without reloading.
    /// </summary>
    public void ClickBackButton()
    {
        switch(currentState)
        {
            case ScreenState.progress:
                VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false);
                Destroy(this.gameObject);
                break;
            case ScreenState.questList:
                ClickedProgressButton();
                break;
            case ScreenState.teamSelect:
                VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false);
                teamSelect.ClearUnitIDs();
                teamSelectGO.SetActive(false);
                ClickedQuestListButton(false);
                break;
        }
    }

    /// <summary>
    /// Returns false if the quest is unknown or every selected position holds INVALID_ID, and true
    /// if the quest has no requirements. Otherwise requirement i is checked against the unit in
    /// selected position i. Example: requirements [affinity X, classID 3] need the first unit to
    /// have affinity X and the second to have class 3.
    /// </summary>
    public static bool HasRequiredCharactersForTeamSelect(ServerObjects.UserSideQuest userSideQuest)
    {
        var quest = SideQuestDB.GetSideQuestById(userSideQuest.sideQuestID);
        if(quest==null)
        {
            return false;
        }

        var noneEquipped=0;
        foreach(var slot in teamSelect.m_SelectedUnits)
        {
            if(slot==submenu_sideQuestTeamSelect.INVALID_ID)
            {
                noneEquipped++;
            }
        }
        if(noneEquipped==teamSelect.m_SelectedUnits.Length)
        {
            return false;
        }


        if(quest.reqs==null || quest.reqs.Count==0)
        {
            return true;
        }

        for (int i=0; i<quest.reqs.Count; i++)
        {
            Character unit = null;
            // A selected ID that is not among the user's units, including INVALID_ID, leaves unit
            // null and fails the check.
            BlitzHelper.currentUser.units.TryGetValue(teamSelect.m_SelectedUnits[i], out unit);
            if (unit == null)
            {
                return false;
            }
            
            //if does not match requirements
            if (quest.reqs[i].type == "affinity")
            {
                if(unit.affinity!= quest.reqs[i].valueAsString)
                {
                    return false;
                }
            }
           
            else if(quest.reqs[i].type == "classID")
            {
                if(unit.classID != quest.reqs[i].valueAsInt)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Checks the pool of available heroes rather than a chosen team. Each requirement only needs
    /// some hero that matches it, so one hero can meet several requirements. Unknown requirement
    /// types count as met.
    /// </summary>
    public static bool HasRequiredCharactersForSideQuest(ServerObjects.UserSideQuest userSideQuest, List<Character> availableHeroes)
    {
        var quest = SideQuestDB.GetSideQuestById(userSideQuest.sideQuestID);

        if (quest == null)
        {
            return false;
        }

        if (quest.reqs == null || quest.reqs.Count == 0)
        {
            return true;
        }

        for (int i = 0; i < quest.reqs.Count;i++)
        {
            Character unit = null;
            if(quest.reqs[i].type == "affinity")
            {
                unit = availableHeroes.FirstOrDefault(x => x.affinity==quest.reqs[i].valueAsString);
                if (unit==null)
                {
                    return false;
                }

                //if does not match requirements
                if (unit.affinity != quest.reqs[i].valueAsString)
                {
                    return false;
                }
                
            }
            else if(quest.reqs[i].type == "classID")
            {
                unit = availableHeroes.FirstOrDefault(x => x.classID == quest.reqs[i].valueAsInt);
                if (unit == null)
                {
                    return false;
                }

                //if does not match requirements
                if (unit.classID != quest.reqs[i].valueAsInt)
                {
                    return false;
                }
            }

        }

        return true;
    }


    /// <summary>
    /// A null cache counts as not full. One slot is always allowed, plus one for each of the slot 2
    /// and slot 3 unlocks reached. Example: a level that unlocks slot 2 but not slot 3 gives 2
    /// slots, so two cached quests means full.
    /// </summary>
    public static bool AreQuestSlotsFull()
    {
        var cacheQuests = Singleton<SideQuestManager>.Instance.GetCachedUserSideQuests();
        if (cacheQuests == null)
        {
            return false;
        }

        int maxSlots = 1;
        if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("side quest slot 2")) {
            maxSlots++;
        }
        if(BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("side quest slot 3")) {
            maxSlots++;
        }

        return cacheQuests.Count >= maxSlots;

    }
    /// <summary>
    /// Flattens the quest's reward item into its possible items and drops those in the CookingINIT
    /// category. It then opens the shared reward tooltip with the rest, after telling the tooltip
    /// which quest it belongs to.
    /// </summary>
    public static void RewardChestClicked(SideQuestDB.SideQuest quest)
    {
        if (quest != null)
        {
            var rewardItems = CraftingDB.FlattenItemQC(quest.rewardItemID);    
            List<CraftingDB.QuantityChanceItem> filteredItems = rewardItems.Where(x => x.item.category != (int)global::ItemCategory.CookingINIT).ToList();

            if (filteredItems != null)
            {
                RewardTooltip.Get().currentSideQuest = quest;
                RewardTooltip.Get().OpenTooltip(filteredItems);
            }
        }
    }


    /// <summary>
    /// The printingTime flag allows only one countdown to run at a time.
    /// </summary>
    private void StartPrintTime()
    {
        if (!printingTime)
        {
            StartCoroutine(PrintTime());
        }
    }

    /// <summary>
    /// While it counts down, the refresh button is greyed and disabled, the refresh prompt is
    /// hidden and the timer is shown; all of this is undone when the time reaches zero. If the
    /// refresh time has already passed, the loop is skipped and the button is restored at once.
    /// </summary>
    IEnumerator PrintTime()
    {
        printingTime = true;
        questRefreshText.gameObject.SetActive(false);
        refreshTimeGO.SetActive(true);
        //Set the refresh Button greyed out and inactive
        var buttonImage = refreshQuestButton.GetComponent<Image>();
        // The original color is kept so it can be put back when the countdown ends.
        var previous = buttonImage.color;
        buttonImage.color = ColorConstants.buttonGrey;
        refreshQuestButton.enabled = false;

        // The seconds left are the manager's refreshTimestamp minus the current DB time. For
        // example, 1000 − 940 leaves a 60 second countdown.
        refreshSecondsRemaining = Singleton<SideQuestManager>.Instance.refreshTimestamp - DBTimeHelper.GetCurrentDBTimestamp();
        // Starting at 0 means the first positive whole-second value always writes the text.
        float previousSeconds = 0;
        while (refreshSecondsRemaining > 0)
        {
            refreshSecondsRemaining = Singleton<SideQuestManager>.Instance.refreshTimestamp-DBTimeHelper.GetCurrentDBTimestamp();

                var totalSeconds = Mathf.CeilToInt(refreshSecondsRemaining);
            // The text is rewritten only when the rounded-up second changes, so it updates about
            // once a second rather than every frame.
            if (previousSeconds != totalSeconds)
            {
                previousSeconds = totalSeconds;
                refreshTimeText.text = TimeStringConverter.SecToString((int)refreshSecondsRemaining, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
            }

            // Waits one frame before recomputing the time left.
            yield return null;
        }
        //when done then show questREfresh text
        questRefreshText.gameObject.SetActive(true);
        refreshTimeGO.SetActive(false);
        refreshQuestButton.enabled = true;
        buttonImage.color = previous;
        printingTime = false;
        yield break;
    }
}
