/*
 * Runs the village scene: it downloads the asset bundles the village and its menus need, then
 * loads, opens, closes and unloads menu prefabs, keeping at most one instance per MenuType in an
 * array indexed by the enum value. Start is a staged coroutine: bundle download with progress,
 * village model, the persistent summoner menu, then a priority chain of menus to show on arrival
 * (challenge event, map, shop preview, daily rewards, pvp, new buyer pack). Only after that does
 * it set m_VillageReady, which most button handlers check before acting. Every menu load goes
 * through LoadMenu, which records in-flight types in m_LoadingMenus so that a second request for
 * the same type waits for the first instead of loading twice. Static manager events drive the main
 * menu's currency, level and stamina displays while the scene lives, and Update drives the
 * free-summon reset timer and the level-up popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using VALBEVIK;
using PaperPlaneTools;
using I2.Loc;

using Vector3 = UnityEngine.Vector3;

public class VillageManager : MonoBehaviour
{
    /// <summary>
    /// Each value's name is also the prefab name passed to ABM to load and unload the menu, and
    /// Start requests every name's bundle. Each value's integer is its slot in m_GameMenus, so a
    /// new value needs a prefab of the same name.
    /// </summary>
    public enum MenuType
    {
        Menu_None,
        Menu_HeroSummoner,
        Menu_HeroCollection,
        Menu_HeroVault,
        Menu_Options,
        Menu_Options02,
        Menu_Shop,
        Menu_Mine,
        Menu_UserLevelPopup,
        Menu_Pvp,
        Menu_PvpMatchFound,
        Menu_PvpMatchFoundOLD,
        Menu_PvpBattleLogs,
        Menu_PvpBattleStats,
        Menu_PvpLeaderboard,
        Menu_HeroGrid,
        Menu_Map,
        Menu_Mail,
        Menu_DailyQuests,
        Menu_AccountName,
        Menu_EventChallenge,
        Menu_DailyRewards,
        Menu_ReceiveRewards,
        Menu_IAPOffer,
        Menu_ShowRewards,
        Menu_ShopPackPreview,
        menu_SideQuests,
		Menu_OutOfPVEStamina,
        menu_PvpVersusMenu,
		Menu_OutOfCoins,
		Menu_OutOfCrowns,
		Menu_OutOfKitsuneChips,
        Menu_RewardSequence
    }
    /// <summary>
    /// Enum.GetValues returns the values in ascending numeric order, so index x here holds the
    /// value x for this enum; the array sizes m_GameMenus and drives the close-all and unload-all
    /// loops.
    /// </summary>
    public static readonly MenuType[] ALL_MENU_TYPES = System.Enum.GetValues(typeof(MenuType)) as MenuType[];
    /// <summary>
    /// UnloadMenu rebuilds the village model's visibility from this list: the model stays hidden
    /// while any of these menus is active in the hierarchy.
    /// </summary>
    private static readonly MenuType[] HIDE_VILLAGE_MODEL_MENUS = new MenuType[]
    {
        MenuType.Menu_HeroCollection, 
        MenuType.Menu_Shop, 
        MenuType.Menu_Pvp, 
        MenuType.Menu_HeroGrid, 
        MenuType.Menu_Map, 
        MenuType.Menu_PvpMatchFound,
        MenuType.menu_PvpVersusMenu
    };
    /// <summary>
    /// InstantiateMenu parents these under m_PopupParent; this list is checked before the overlay
    /// list, so a type in both would end up a popup.
    /// </summary>
    private static readonly List<MenuType> POPUP_MENUS = new List<MenuType>()
    {
        MenuType.Menu_UserLevelPopup, 
        MenuType.Menu_ShopPackPreview
    };
    /// <summary>
    /// InstantiateMenu parents these under m_OverlayParent.
    /// </summary>
    private static readonly List<MenuType> OVERLAY_MENUS = new List<MenuType>()
    {
		MenuType.Menu_OutOfPVEStamina,
		MenuType.Menu_OutOfCoins,
		MenuType.Menu_OutOfCrowns,
		MenuType.Menu_OutOfKitsuneChips
    };
    /// <summary>
    /// LoadMenu shows the small loading screen for these types and waits for its fade before
    /// requesting the prefab, unless the caller passes showSmallLoad false.
    /// </summary>
    private static readonly List<MenuType> SHOW_LOADING_MENUS = new List<MenuType>()
    {
        MenuType.Menu_Shop, 
        MenuType.Menu_HeroGrid, 
        MenuType.Menu_Map
    };
    /// <summary>
    /// InstantiateMenu leaves these without a parent, so they stay at the scene root instead of
    /// under a UI transform.
    /// </summary>
    private static readonly List<MenuType> WORLD_SPACE_MENUS = new List<MenuType>()
    {
        MenuType.Menu_RewardSequence	
    };
	/// <summary>
	/// CloseMenu only deactivates these menus, so the instance stays in m_GameMenus and reopening
	/// skips loading; every other type is destroyed and its bundle is unloaded.
	/// </summary>
	private static readonly List<MenuType> DONT_DESTROY_MENUS = new List<MenuType>()
	{
		MenuType.Menu_HeroSummoner,
		MenuType.Menu_ShopPackPreview
	};
    
    /// <summary>
    /// Parents chosen by InstantiateMenu from the lists above; menus that are not popups, overlays
    /// or world-space go under m_MenuParent.
    /// </summary>
    public Transform m_MenuParent;
    public Transform m_PopupParent;
	public Transform m_OverlayParent;
	public Transform m_HeroModelAnchor;

	/// <summary>
	/// Awake deactivates these three hero windows before any menu can use them.
	/// </summary>
	public MapHeroWindows			m_MapHeroWindows;
	public DailyRewardsHeroWindow	m_DailyRewardsHeroWindow;
	public ShopPackPreviewHeroWindow m_ShopPreviewHeroWindow;

    public SummonKeyNotifier m_SummonAlertKey;
    public VillageModelAssetHandler m_assetHandler;
    public IdleCharacterManager m_IdleCharacterManager;

    public Transform m_CharacterCamera;

    public GameObject m_TargetCoin;
    public GameObject m_TargetCrown;
    public GameObject m_TargetQuickLoot;
    public GameObject m_TargetStamina;
    public GameObject bottomUI;
    public GameObject m_DarkSummonBG;

    [SerializeField]
    menu_VillageTop topBarMenu;
    [SerializeField]
    GameObject topBar2;

    public menu_VillageMain m_villageMain;
    static VillageManager instance;
    public Canvas mainCanvas;
    public GameObject m_SummonerClickBox;
    public Camera villageCamera;
    public Camera summonCamera;
    public Camera fxCamera;
	public SpriteRenderer cameraCoverSprite;
    public Button m_ButtonWorld;
    public Button m_ButtonHeroes;
    public Button m_ButtonSummon;
    public Button m_ButtonStore;
    public Button m_ButtonArena;
    public Button m_ButtonGoals;
    public Button m_ButtonQuests;

    /// <summary>
    /// Set true only at the end of Start, once every in-flight menu load has finished; the button
    /// handlers and the level-up check in Update do nothing until then.
    /// </summary>
    public bool
		m_VillageReady	= false;

	public TrackingBadgeListController m_TrackingBadgeList;
	public bool hasSeenRateUsThisSession = false;
	
	/// <summary>
	/// One slot per MenuType, null while that menu is not loaded; Awake replaces the empty array
	/// with one sized to the enum.
	/// </summary>
	private GameMenu[] m_GameMenus			= new GameMenu[0];
	/// <summary>
	/// Types whose prefab request is in flight: added before the request and removed inside its
	/// callback, which LoadMenu, WaitForMenuLoad and the end of Start poll.
	/// </summary>
	private List<MenuType> m_LoadingMenus	= new List<MenuType>();
	/// <summary>
	/// Loaded once in Start; because the summoner is in DONT_DESTROY_MENUS, closing it keeps this
	/// reference valid.
	/// </summary>
	menu_HeroSummoner		mHeroSummonerMenu;

    /// <summary>
    /// Static, so it survives scene reloads: it stays true until the first VillageManager is
    /// destroyed, after which IsFirstVillageLoad is false for later instances.
    /// </summary>
    private static bool firstSessionVillageLoad = true;
    public bool IsFirstVillageLoad { get { return firstSessionVillageLoad; } }

    /// <summary>
    /// Static, so the new buyer pack opens automatically at most once per application run, not once
    /// per village load.
    /// </summary>
    private static bool newBuyerPackShown = false;
    
    /// <summary>
    /// Awake resets it. Once the village is ready, Update calls CheckForUserLevelUp every frame
    /// until a missing level key is found and this becomes true.
    /// </summary>
    private static bool levelupChecked = false;

    /// <summary>
    /// Countdown to the next free-summon reset: StartTimedKeyTimer arms it, and Update counts it
    /// down in unscaled seconds.
    /// </summary>
    bool checkTimedKey = false;
    float timedKeyTimer = -1;

    public static VillageManager Instance
    {
        get { return instance; }
    } 

    /// <summary>
    /// Sizes the menu array before Start can fill it. It also holds sprite swaps back until Start
    /// has the sprite bundles, and clears the static level-up flag left over from a previous scene.
    /// </summary>
    void Awake()
    {
        m_GameMenus = new GameMenu[ALL_MENU_TYPES.Length];
        SpriteSwapper.s_DelaySwap = true;
        
		m_MapHeroWindows.gameObject.SetActive(false);
		m_DailyRewardsHeroWindow.gameObject.SetActive(false);
		m_ShopPreviewHeroWindow.gameObject.SetActive(false);

        levelupChecked = false;
    }

    public bool IsReady()
    {
		return m_VillageReady;

    }

    public bool IsLoaded(MenuType menuType)
    {
        return GetMenu(menuType) != null;
    }

    public bool IsLoading(MenuType menuType)
    {
        return m_LoadingMenus.Contains(menuType);
    }

    /// <summary>
    /// Returns true when no loaded menu is active in the hierarchy; a deactivated persistent menu
    /// counts as closed, but the summoner menu counts as open while shown.
    /// </summary>
    public bool AtVillageHome()
    {
        foreach (GameMenu menu in m_GameMenus)
        {
            if (menu != null && menu.gameObject.activeInHierarchy)
                return false;
        }
        return true;
    }

    public bool IsMenuOpen(MenuType menuType)
    {
        return GetMenu(menuType) != null && GetMenu(menuType).gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Indexes the array by the enum's integer; returns null for a type that was never loaded or
    /// has been unloaded.
    /// </summary>
    public GameMenu GetMenu(MenuType menuType)
    {
        return m_GameMenus[(int) menuType];
    }

    /// <summary>
    /// A null slot casts to null; a loaded menu whose component is not a T throws
    /// InvalidCastException.
    /// </summary>
    public T GetMenu<T>(MenuType menuType) where T : GameMenu
    {
        return (T) m_GameMenus[(int) menuType];
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so it stops if the village object is destroyed
    /// before the load completes.
    /// </summary>
    public void OpenMenuAsync(MenuType menuType)
    {
        StartCoroutine(OpenMenu<GameMenu>(menuType));
    }

    /// <summary>
    /// setupCall runs after the menu's OpenMenu, with the menu cast to T, and only if the load
    /// produced an instance.
    /// </summary>
    public void OpenMenuAsync<T>(MenuType menuType, System.Action<T> setupCall) where T : GameMenu
    {
        StartCoroutine(OpenMenu(menuType, setupCall));
    }

    /// <summary>
    /// For a type that is not loaded, this only logs, so closing every type is harmless. For a
    /// loaded menu it switches audio back to the village state, lets the menu run OnMenuClose, then
    /// either hides or unloads it.
    /// </summary>
    public void CloseMenu(MenuType menuType)
    {
        GameMenu menu = GetMenu(menuType);
        if (menu == null)
        {
            Debug.Log("menu was null " + menuType);
            return;
        }

		Debug.LogWarning("CLOSE MENU: " + menuType);

        AudioManager.Instance.SetGameState(AudioManager.GameState.VILLAGE);

		menu.OnMenuClose();

        if (DONT_DESTROY_MENUS.Contains(menuType))
            menu.gameObject.SetActive(false);
        else
            UnloadMenu(menuType);
    }

    /// <summary>
    /// Safe to call for a type that is not loaded: the destroy step is skipped, but the visibility
    /// check and the bundle unload still run, as the unload-all loop in Start relies on.
    /// </summary>
    public void UnloadMenu(MenuType menuType)
    {
        if (menuType == MenuType.Menu_None)
            return;

        if (IsLoaded(menuType))
        {
            Destroy(GetMenu(menuType).gameObject);
            m_GameMenus[(int) menuType] = null;
        }

        // Recomputed after the destroy so that the menu being unloaded no longer counts; if a map
        // is still open when the shop unloads, the model stays hidden.
        bool showVillageModel = true;
        foreach (MenuType hideVillageMenuType in HIDE_VILLAGE_MODEL_MENUS)
        {
            if (IsMenuOpen(hideVillageMenuType))
            {
                showVillageModel = false;
                break;
            }
        }

        SetVillageModelVisible(showVillageModel);

        // Unloads the bundle named after the enum value, then has Unity free assets that nothing
        // references any more.
        ABM.Instance.unloadPrefabsAssetBundle(menuType.ToString());
        Resources.UnloadUnusedAssets();
    }

    public void LoadMenuAsync(MenuType menuType)
    {
        StartCoroutine(LoadMenu(menuType));
    }

    /// <summary>
    /// If the menu is already loaded, OpenMenu is called on the existing instance again, which is
    /// how a deactivated persistent menu reopens. If the slot is still empty after loading, the
    /// player gets a fatal popup that restarts the game.
    /// </summary>
    IEnumerator OpenMenu<T>(MenuType menuType, System.Action<T> setupCall = null) where T : GameMenu
    {
        yield return LoadMenu(menuType, () =>
            {
                if (IsLoaded(menuType))
                {
                    GetMenu(menuType).OpenMenu();
                    if (setupCall != null)
                        setupCall(GetMenu<T>(menuType));
                }
                else
                {
                    PopupManager.Instance().NewOkayPopup("Fatal Error", string.Format("Failed loading menu {0}.", menuType.ToString()), () =>
                        {
                            StartSceneManager.RestartGame();
                        });
                }
            });
    }

    /// <summary>
    /// When the type is already loaded or loading, no second request is made: the caller waits for
    /// the first load, then runs its own action. Otherwise the type is marked loading and input is
    /// blocked; the coroutine waits for the optional small-load fade and any bundle downloads, then
    /// requests the prefab. It finishes when the callback removes the type from m_LoadingMenus.
    /// </summary>
    IEnumerator LoadMenu(MenuType menuType, System.Action menuLoadedAction = null, bool showSmallLoad = true)
    {
        if (IsLoaded(menuType) || IsLoading(menuType))
        {
            yield return WaitForMenuLoad(menuType);

            if (menuLoadedAction != null)
                menuLoadedAction();

            yield break;
        }
            
        m_LoadingMenus.Add(menuType);
        LoadingManager.Instance.EnableInputBlocker();

        if (SHOW_LOADING_MENUS.Contains(menuType) && showSmallLoad)
        {
            LoadingManager.Instance.ShowSmallLoad(0.8f);

            while (LoadingManager.Instance.isFading)
                yield return null;
        }

		while (ABM.Instance.areDownloadsInProgress())
			yield return null;

		// Runs when ABM delivers the prefab. menuLoadedAction runs before the type leaves
		// m_LoadingMenus, so during a setup callback IsLoading still reports true, and a
		// WaitForMenuLoad caller resumes only after setup has run. The input blocker is released
		// last.
		System.Action<GameObject> prefabLoadedAction = (GameObject menuPrefab) =>
		{
			m_GameMenus[(int)menuType] = InstantiateMenu(menuPrefab, menuType);
			
			if (menuLoadedAction != null)
				menuLoadedAction();
			
			Singleton<AnalyticsManager>.Instance.area = menuType.ToString();
			m_LoadingMenus.Remove(menuType);
			LoadingManager.Instance.DisableInputBlocker();
	
		};
		ABM.Instance.GetPrefabAsync(menuType.ToString(), prefabLoadedAction);

		while (m_LoadingMenus.Contains(menuType))
			yield return null;
    }

    IEnumerator WaitForMenuLoad(MenuType menuType)
    {
        while (IsLoading(menuType))
            yield return null;
    }

    /// <summary>
    /// Returns null for a missing prefab or one without a GameMenu component; OpenMenu treats
    /// either as a failed load.
    /// </summary>
    GameMenu InstantiateMenu(GameObject menuPrefab, MenuType menuType)
    {
        if (menuPrefab == null)
            return null;

        // Deactivating the prefab first makes the clone start inactive, so none of its Awake or
        // OnEnable code runs until the menu is opened.
        menuPrefab.SetActive(false);
        GameObject menu = Instantiate(menuPrefab);

		// SetParent with false keeps the prefab's local layout under the new parent, not its world
		// position.
		if (POPUP_MENUS.Contains(menuType))
			menu.transform.SetParent(m_PopupParent, false);
		else if (OVERLAY_MENUS.Contains(menuType))
			menu.transform.SetParent(m_OverlayParent, false);
		else if (!WORLD_SPACE_MENUS.Contains(menuType))
			menu.transform.SetParent(m_MenuParent, false);

        GameMenu menuComponent = menu.GetComponent<GameMenu>();
        if (menuComponent == null)
        {
            Debug.LogError(string.Format("VillageManager.InstantiateMenu: There is no GameMenu component on {0}.", menu.name));
            return null;
        }

        // Stores the key on the menu itself, so the menu knows which slot it occupies.
        menuComponent.m_MenuType = menuType;

        return menuComponent;
    }
    
    // Use this for initialization
    IEnumerator Start()
    {
        // Start is a coroutine, so each yield below spreads the village load over frames;
        // m_VillageReady is cleared first so buttons stay inert throughout.
        m_VillageReady = false;

        Singleton<LoadingManager>.Instance.progress = 0;

		// Fixed village bundles, joined below by the bundle of every menu prefab and of the
		// village model. The HashSet drops duplicates when several prefabs share one bundle.
		HashSet<string> assetBundlesToDownload = new HashSet<string>()
		{
			// Village Essential
			"sprite_hero_bundle",
			"sprite_storyavatar_bundle",
            "sprite_background_bundle",
			"sprite_property_bundle",
			"sprite_itemandcurrency_bundle",
			"sprite_skill_bundle",
			"shared_ui",
			"shared_menus_village",
			"sprite_storeicon_bundle",
			"sprite_healthbars_bundle",
            "sprite_pet_bundle",
            "prefab_summonkeys",
            "event_challenge"
		};

        List<string> prefabsToDownload = new List<string>();
        foreach (MenuType mt in ALL_MENU_TYPES)
        {
            prefabsToDownload.Add(mt.ToString());
        }
        prefabsToDownload.Add(VillageModelAssetHandler.villageModelAssetName);
        foreach (string assetBundleName in ABM.Instance.GetAssetBundleNamesForPrefabNames(prefabsToDownload))
        {
            assetBundlesToDownload.Add(assetBundleName);
        }

		LoadingManager.Instance.SetBytesTextActive(true);
		// Download progress fills the first 70% of the bar: halfway through, the bar shows 0.35.
		// Byte counts are shown in kilobytes by integer division, so 1,536,000 bytes display as
		// 1500.
		yield return ABM.Instance.batchDownloadAssetBundlesCoroutine(assetBundlesToDownload.ToList(), (float progress) =>
		        {
			        LoadingManager.Instance.progress = progress * 0.7f;
		        },
		        null,
		        null,
		        (long bytes, long total) =>
		{
			LoadingManager.Instance.SetBytesText(GameUtil.FormatNumber(bytes / 1024) + " / " + GameUtil.FormatNumber(total / 1024) + " " + ScriptLocalization.TXT_SCRIPTS_Bytes_Kilobytes);
		});
		LoadingManager.Instance.SetBytesTextActive(false);

		// No menu is loaded yet, so this only runs the village model visibility check and the ABM
		// unload for each menu's bundle name.
		foreach (MenuType menuType in ALL_MENU_TYPES)
		    UnloadMenu(menuType);
        
		LoadingManager.Instance.ApproachProgress(1f, 2f);

		// Sprite bundles are present now, so delayed sprite swaps may run.
		SpriteSwapper.s_DelaySwap = false;
		// Instance is assigned only here, after the downloads, and stays null until then.
		instance = this;

		// LoadScene takes effect on a later frame, so the rest of Start keeps running until this
		// scene is replaced.
		if (!BlitzHelper.startSceneRan)
		{
            UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene");
		}

		// Static event subscriptions, removed in OnDestroy so that a destroyed village is not
		// called back.
		CurrencyManager.OnCurrencyUpdate += CurrencyUpdated;
		LevelManager.OnLevelUpdate += lvlUpdated;
		StaminaManager.OnStaminaUpdate += staminaUpdated;
		UnitManager.OnUnitsUpdate += unitsUpdated;
		ItemManager.OnItemsUpdate += itemsUpdated;
        QuickLootStaminaManager.OnQuickLootStaminaUpdate += quicklootStaminaUpdated;
        
        // Primes the top bar with the current values; both handlers ignore their arguments.
        CurrencyUpdated(0, 0, null);
        itemsUpdated(null, null);

        ELog.startTimer("village load assets");
        yield return m_assetHandler.InstantiateAssets();
        ELog.endTimer("village load assets");

        // The summoner menu is loaded eagerly and, being persistent, is only ever shown or hidden
        // afterwards by ButtonSummoner and CloseMenu.
        yield return LoadMenu(MenuType.Menu_HeroSummoner);
        mHeroSummonerMenu = GetMenu<menu_HeroSummoner>(MenuType.Menu_HeroSummoner);
        mHeroSummonerMenu.Initialize();

        AudioManager.Instance.SetGameState(AudioManager.GameState.VILLAGE);

        // Records whether an arrival menu has opened; each later step checks it, so the order of
        // the blocks below sets their priority.
        bool aMenuWasOpened = false;
        if (!aMenuWasOpened && BattleInitData.GetLastBattleID() > 0 && !IntroTutorialManager.isTutorial)
        {
            // Returning from a battle that belongs to the current challenge event reopens the
            // event; any other battle goes to the map unless the battle asked to return home.
            if (ChallengeEvent.currentEvent != null && ChallengeEvent.currentEvent.battles.Any(x => x != null && x.battleID == BattleInitData.GetLastBattleID()))
            {
                aMenuWasOpened = true;
				Instance.OpenMenuAsync<menu_EventChallenge>(MenuType.Menu_EventChallenge, aMenu => { aMenu.Setup(ChallengeEvent.currentEvent); });
                yield return WaitForMenuLoad(MenuType.Menu_EventChallenge);
            } 
            else if (!BattleInitData.returnToVillageHome)
            {
                aMenuWasOpened = true;
                Instance.OpenMenuAsync(MenuType.Menu_Map);
                yield return WaitForMenuLoad(MenuType.Menu_Map);
            }

            if (CanShowPreviewPack() && !IntroTutorialManager.isTutorial)
            {
                // Stores the next allowed showing time, 8 hours ahead, which CanShowPreviewPack
                // reads back.
                System.DateTime temp = System.DateTime.Now.AddHours(8);
                BlitzPlayerPrefs.SetString("lastSeenShopPreview", temp.ToString());
                ShowShopPackPreview();
                aMenuWasOpened = true;
            }
        }
        
		Singleton<AnalyticsManager>.Instance.area = "village";

		// Chained callbacks: side quests first, then mail, then the brawl fetch, which happens
		// only once the user's level reaches the pvp unlock level.
		Singleton<SideQuestManager>.Instance.GetSideQuests((List<ServerObjects.UserSideQuest> userSideQuests) =>
        {
            MailManager.CheckForMail(() =>
            {
                if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("pvp"))
                {
                    Singleton<BrawlManager>.Instance.GetBrawl();
                }
            });
        });
        
		float aspect = (float)Screen.width / Screen.height;
        Matrix4x4 newProjectionMatrix = villageCamera.projectionMatrix;
        // The horizontal scale is fixed, and m11 is m00 times the aspect, so horizontal framing
        // stays the same on every screen while taller or wider screens change the vertical view.
        newProjectionMatrix.m00 = 3.38422870636f;
        newProjectionMatrix.m11 = newProjectionMatrix.m00 * aspect;
        // This is 2·atan(1/m11) in degrees: at a 16:9 aspect, m11 ≈ 6.016 and the angle is about
        // 18.9°.
        float baseFOV = Mathf.Atan(1f / newProjectionMatrix.m11) * 360f / Mathf.PI;
        villageCamera.projectionMatrix = newProjectionMatrix;
        villageCamera.fieldOfView = baseFOV;
        fxCamera.projectionMatrix = newProjectionMatrix;
        fxCamera.fieldOfView = baseFOV;
        summonCamera.projectionMatrix = newProjectionMatrix;
        summonCamera.fieldOfView = baseFOV;

        List<ActiveQuest> newQuests = QuestManager.Instance.GetNewQuests();
        QuestManager.Instance.UpdateNotifications(newQuests);
		NotificationManager.UpdateUpgradeNotifications();

        IntroTutorialManager.pendingConditionalCheck = true;
		m_TrackingBadgeList.SetReadyToTrack();

        // Daily rewards open only outside the tutorial, when nothing else has opened, once the
        // first easy battle is beaten, when not returning from pvp, and if not yet seen today.
        if (!IntroTutorialManager.isTutorial && !aMenuWasOpened && DB.BattleDB.BattleIsBeaten(DB.BattleDB.EASY_BATTLE_ID_CAERNHOLME_1) &&
			BattleInitData.pvpID <= 0 && !menu_DailyRewards.SeenToday())
        {
            aMenuWasOpened = true;
			Instance.OpenMenuAsync< menu_DailyRewards >( MenuType.Menu_DailyRewards, delegate( menu_DailyRewards menu ) { menu.Setup(); } );

            // Keep loading big load until Daily Rewards menu loads
            menu_DailyRewards dailyRewRef = null;
			Singleton<LoadingManager>.Instance.HideBigLoad(false);

			// Polls until the menu exists, then until it is closed; it is not persistent, so
			// closing destroys it and the Unity null check ends the loop.
			while (dailyRewRef == null)
            {
                dailyRewRef = FindObjectOfType<menu_DailyRewards>();
                yield return null;
            }

            while (dailyRewRef != null && dailyRewRef.isActiveAndEnabled)
                yield return null;

            // Open event after daily rewards are closed, because we don't need to show both
            if (!IntroTutorialManager.isTutorial && ChallengeEvent.currentEvent != null && !ChallengeEvent.currentEvent.SeenToday)
            {
				Instance.OpenMenuAsync<menu_EventChallenge>(MenuType.Menu_EventChallenge, aMenu => { aMenu.Setup(ChallengeEvent.currentEvent); });
				yield return WaitForMenuLoad(MenuType.Menu_EventChallenge);
            }
        }

        // This path does not set aMenuWasOpened, so the pvp check below still runs after it.
        if (!IntroTutorialManager.isTutorial && !aMenuWasOpened && ChallengeEvent.currentEvent != null && !ChallengeEvent.currentEvent.SeenToday)
        {
			Instance.OpenMenuAsync<menu_EventChallenge>(MenuType.Menu_EventChallenge, aMenu => { aMenu.Setup(ChallengeEvent.currentEvent); });
            yield return WaitForMenuLoad(MenuType.Menu_EventChallenge);
        }

        if (!IntroTutorialManager.isTutorial && !aMenuWasOpened && BattleInitData.pvpID > 0)
        {
            aMenuWasOpened = true;
			// When returning from pvp, the big loading screen is hidden only after the pvp menu
			// has been set up; on every other path it is hidden at once.
			Instance.OpenMenuAsync< menu_Pvp >( MenuType.Menu_Pvp, delegate( menu_Pvp menu ) { menu.Setup(); Singleton<LoadingManager>.Instance.HideBigLoad(false); } );
		}
        else
            Singleton<LoadingManager>.Instance.HideBigLoad(false);
        
        float iapInitTimeout = 2f;
        Debug.Log("Initializing IAPPurchaser");
        if (IAPPurchaser.Instance != null)
        {
            // Waits at most about 2 seconds of frame time for the store to initialise, then
            // carries on either way.
            while (!IAPPurchaser.Instance.IsInitialized() && iapInitTimeout > 0)
            {
                iapInitTimeout -= Time.deltaTime;
                if (iapInitTimeout <= 0)
                    Debug.LogWarning("IAPPurchaser failed to initialize within 2 seconds");
                yield return null;
            }
        }

        int newBuyerTimeLeft = ResetTimerManager.GetNewBuyerPackTimeLeft();
        if (!IntroTutorialManager.isTutorial && IAPPurchaser.Instance.IsInitialized())
        {
            IAPPurchaser.Instance.ProcessQueuedPurchasesFromBeforeLogin();
            // The new buyer pack opens only while its timer has time left and not yet in this run.
            // The shop preview is persistent, so the wait ends when it is deactivated.
            if (!aMenuWasOpened && newBuyerTimeLeft > 0 && !newBuyerPackShown)
            {
                ShowShopPackPreview(newBuyerTimeLeft);
                aMenuWasOpened = true;
                newBuyerPackShown = true;

                menu_ShopPackPreview specOfferRef = null;
                while (specOfferRef == null)
                {
                    specOfferRef = FindObjectOfType<menu_ShopPackPreview>();
                    yield return null;
                }

                while (specOfferRef != null && specOfferRef.isActiveAndEnabled)
                {
                    yield return null;
                }
            }
        }

        // Any menu load still in flight must finish before the village is marked ready.
        while (m_LoadingMenus.Count > 0)
            yield return null;
        
        m_VillageReady = true;
        m_villageMain.VillageLoadingDone();

        ELog.endTimer("villageLoad");

        //Conditional Tutorials
        if (!IntroTutorialManager.isTutorial && IntroTutorialManager.Instance != null)
            IntroTutorialManager.Instance.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.HARDMODE);

		StartTimedKeyTimer();
    }

	/// <summary>
	/// Skipped while a level-up is already showing or daily rewards are open or loading. Update
	/// retries each frame until a missing key is found.
	/// </summary>
	private void CheckForUserLevelUp()
	{
        if (IntroTutorialManager.isShowingLevelUp || IsMenuOpen(MenuType.Menu_DailyRewards) || IsLoading(MenuType.Menu_DailyRewards))
            return;

		bool foundMissingKey = false;
		// Start at 2 because key 1 is always given to the player
		int newLevel = 2;
        // Scans levels 2 through the current level and keeps the highest one whose reward key the
        // user lacks. At level 6, with the keys for levels 3 and 5 missing, newLevel is 5. Levels
        // with keyID of 0 or below grant no key and are skipped.
        for (int x = 2; x <= BlitzHelper.currentUser.GetLevel() && BlitzHelper.currentUser.GetLevel() > 1; x++)
        {
            int keyID = DB.AccountLevelDB.GetAccountLevelData(x).keyID;
            if (keyID <= 0)
                continue;

            if (!BlitzHelper.currentUser.keys.ContainsKey(keyID))
            {
				foundMissingKey = true;
				newLevel = x;
            }
        }
            
        if (foundMissingKey)
		{
			// Set before the asynchronous brawl fetch so that later frames do not start a second
			// sequence; the tier falls back to 1 when there is no brawl.
			levelupChecked = true;
			Singleton<BrawlManager>.Instance.GetBrawl(delegate(Brawl brawl)
			{
                StartCoroutine(PlayUserLevelUpSequence(newLevel, brawl != null ? brawl.tier : 1));
			});
		}
	}

    /// <summary>
    /// Closes every menu, shows the level popup, and waits until it is found and then closed, since
    /// closing destroys it. The rate box can follow at levels 4 and 10.
    /// </summary>
    IEnumerator PlayUserLevelUpSequence(int newLevel, int tier)
    {
        IntroTutorialManager.isShowingLevelUp = true;
        ButtonContextualBack();

        Instance.OpenMenuAsync<menu_UserLevelPopup>(MenuType.Menu_UserLevelPopup, aMenu => { aMenu.Setup(newLevel, tier); });

        yield return WaitForMenuLoad(MenuType.Menu_UserLevelPopup);
        menu_UserLevelPopup lvlRef = null;
        while (lvlRef == null)
        {
            lvlRef = FindObjectOfType<menu_UserLevelPopup>();
            yield return null;
        }
        while (lvlRef != null && lvlRef.isActiveAndEnabled)
        {
            yield return null;
        }

        // Show the review box on character level 4 and 10 at most once per session
        if (!hasSeenRateUsThisSession)
        {
            if (BlitzHelper.currentUser.GetLevel() == 4)
            {
                RateBox.Instance.Show(ScriptLocalization.TXT_SCRIPTS_RateBox_ThanksForPlaying, ScriptLocalization.TXT_SCRIPTS_RateBox_EpicBossAhead, ScriptLocalization.TXT_SCRIPTS_RateBox_RateUs, ScriptLocalization.TXT_SCRIPTS_RateBox_NotNow);
                hasSeenRateUsThisSession = true;
            }
            else if (BlitzHelper.currentUser.GetLevel() == 10)
            {
                RateBox.Instance.Show(ScriptLocalization.TXT_SCRIPTS_RateBox_LevelTen, ScriptLocalization.TXT_SCRIPTS_RateBox_LetUsKnow, ScriptLocalization.TXT_SCRIPTS_RateBox_RateUs, ScriptLocalization.TXT_SCRIPTS_RateBox_NotNow);
                hasSeenRateUsThisSession = true;
            }
        }
    }

    /// <summary>
    /// The model is created by the asset handler during Start, and UnloadMenu calls this before
    /// then, so both null checks are needed.
    /// </summary>
    void SetVillageModelVisible(bool b)
    {
        if (m_assetHandler != null && m_assetHandler.m_VillageModel != null)
            m_assetHandler.m_VillageModel.SetActive(b);
    }

	public void TryOpenDailyReward()
	{
		if (!menu_DailyRewards.SeenToday())
		{
			Instance.OpenMenuAsync< menu_DailyRewards >(MenuType.Menu_DailyRewards, delegate(menu_DailyRewards menu) { menu.Setup(); });
		}
	}
    
    /// <summary>
    /// Unscaled time keeps the countdown independent of Time.timeScale. When it drops below
    /// epsilon, the check runs once and stays off until StartTimedKeyTimer is called again.
    /// </summary>
    void Update()
    {
        if (checkTimedKey)
        {
            timedKeyTimer -= Time.unscaledDeltaTime;
            if (timedKeyTimer < Core.Util.EPSILON)
            {
                checkTimedKey = false;
                ResetTimerManager.DailyKeyTimeCheck();
            }
        }
		// Searches the scene each frame until a MotherKey exists, then attaches the notifier once
		// and keeps it.
		if ( m_SummonAlertKey == null && FindObjectOfType<MotherKey>() != null )
			m_SummonAlertKey = FindObjectOfType<MotherKey>().gameObject.AddComponent< SummonKeyNotifier >();
        
        if (IsReady() && !levelupChecked)
        {
            CheckForUserLevelUp();
        }
	}

    /// <summary>
    /// Unsubscribing keeps the static events from holding a destroyed village. Clearing the
    /// first-load flag makes IsFirstVillageLoad false for later village instances.
    /// </summary>
    void OnDestroy()
    {
        CurrencyManager.OnCurrencyUpdate -= CurrencyUpdated;
        LevelManager.OnLevelUpdate -= lvlUpdated;
        StaminaManager.OnStaminaUpdate -= staminaUpdated;
        UnitManager.OnUnitsUpdate -= unitsUpdated;
        ItemManager.OnItemsUpdate -= itemsUpdated;
        QuickLootStaminaManager.OnQuickLootStaminaUpdate -= quicklootStaminaUpdated;
		firstSessionVillageLoad = false;
        instance = null;
    }

    /// <summary>
    /// The event arguments are ignored; the handler reads the current balances, hard currency
    /// first, then soft.
    /// </summary>
    void CurrencyUpdated(long crownChange, long coinChange, string source)
    {
        m_villageMain.CurrencyUpdated(CurrencyManager.getCurrency(CurrencyManager.HARD_CURRENCY_TYPE), CurrencyManager.getCurrency(CurrencyManager.SOFT_CURRENCY_TYPE));
    }

    void lvlUpdated(bool isNew)
    {
        m_villageMain.LevelUpdated(BlitzHelper.currentUser.GetLevel(), BlitzHelper.currentUser.exp);

        if (IntroTutorialManager.Instance != null)
            IntroTutorialManager.Instance.ConditionalTutorialsCheck();
    }

    void staminaUpdated(float before, float after, string source)
    {
        m_villageMain.StaminaUpdated(Singleton<StaminaManager>.Instance.GetStamina(), Singleton<StaminaManager>.Instance.GetStaminaMax());
       
    }

    void quicklootStaminaUpdated(float before, float after, string source)
    {
        m_villageMain.QuicklootStaminaUpdated(Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina(), "quickLootStaminaUpdated");
    }

    /// <summary>
    /// Refreshes the hero collection only when it is loaded and active; the first argument is
    /// whether any units were reported.
    /// </summary>
    void unitsUpdated(Character[] newUnits, string source)
    {
        // UPDATE UNIT LIST
        if (GetMenu(MenuType.Menu_HeroCollection) != null && GetMenu(MenuType.Menu_HeroCollection).isActiveAndEnabled)
            GetMenu<menu_HeroCollections>(MenuType.Menu_HeroCollection).Setup(newUnits.Length > 0, -10);
    }

    void itemsUpdated(Dictionary<int, int> newItems, string source)
    {
    }

    /// <summary>
    /// During the tutorial, the summoner click box is left as it is while a hero picker exists.
    /// </summary>
    public void SetBottomVisible(bool b)
    {
        if (m_SummonerClickBox != null)
        {
            if (!IntroTutorialManager.isTutorial || (IntroTutorialManager.isTutorial && FindObjectOfType<subMenu_HeroPicker>() == null))
                m_SummonerClickBox.SetActive(b);
        }
        bottomUI.SetActive(b);
    }

    public void SetTopVisible(bool b, bool showUsername = true, bool showCurrency = true, bool showOptions = true, bool showQuestButton = true, bool showPVEStam = true, bool showChat = true, bool showQuickLoot = false)
    {
        // Hiding the top bar always hides the quest bar too, whatever showQuestButton says.
        if (b == false)
            showQuestButton = false;
        if (topBarMenu != null)
            topBarMenu.Setup(b, showUsername, showCurrency, showOptions, showPVEStam, showChat, showUsername, showQuickLoot);
        if (topBar2 != null)
            topBar2.gameObject.SetActive(showQuestButton);
    }

    public void ButtonMap()
    {
        if (!IsReady()) return;

        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        OpenMenuAsync(MenuType.Menu_Map);
    }

    public void ButtonPvp()
    {
        if (!IsReady()) return;

        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        Instance.OpenMenuAsync<menu_Pvp>(MenuType.Menu_Pvp, delegate( menu_Pvp menu ) { menu.Setup(); } );
    }

    public void ButtonQuests()
    {
        if (!IsReady()) return;
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        Instance.OpenMenuAsync<menu_SideQuests>(MenuType.menu_SideQuests, delegate( menu_SideQuests menu ) { menu.Setup(); } );
    }

    /// <summary>
    /// Casts the int straight to the enum with no range check.
    /// </summary>
    public void ButtonShopCurrencies(int forceScrollType)
    {
        ButtonShopCurrencies((LocalUser.UserResoureType)forceScrollType);
    }

    public void ButtonShopCurrencies(LocalUser.UserResoureType forceScrollType)
    {
        if (!IsReady()) return;
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        // An open shop is set up again in place on the currencies tab; otherwise a new shop opens,
        // and the others are closed in its setup callback, after the shop itself has opened.
        if (IsMenuOpen(MenuType.Menu_Shop))
		{	// Setup again, keep old delegate
			GetMenu< menu_Shop >(MenuType.Menu_Shop).Setup(menu_Shop.StoreCategory.currencies, false, true, forceScrollType);
		}
		else
		{	// Open new shop window
			Instance.OpenMenuAsync< menu_Shop >( MenuType.Menu_Shop, delegate( menu_Shop menu )
			{ 
				CloseAllMenusExcept(MenuType.Menu_Shop);
				menu.Setup(menu_Shop.StoreCategory.currencies, false, false, forceScrollType);
			} );
		}
    }

    public void ButtonShop()
    {
        if (!IsReady()) return;
        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

		// A shop that is already open is destroyed here, because it is not persistent, and then
		// loaded again on the deals tab.
		CloseAllMenus();

		Instance.OpenMenuAsync< menu_Shop >( MenuType.Menu_Shop, delegate( menu_Shop menu ) { menu.Setup(menu_Shop.StoreCategory.deals); } );
    }
    
	public void StartTimedKeyTimer()
	{
        checkTimedKey = true;
        timedKeyTimer = ResetTimerManager.TimeTillNextReset(ResetTimerManager.ResetType.freeSummon);
	}

    public void CloseAllMenus()
    {
        CloseAllMenusExcept();
    }

	/// <summary>
	/// Walks every menu type, Menu_None included, and skips the listed ones. CloseMenu only logs
	/// for unloaded types, while persistent menus such as the summoner are hidden rather than
	/// destroyed.
	/// </summary>
	public void CloseAllMenusExcept(params MenuType[] args)
	{
		for (int x = 0; x < ALL_MENU_TYPES.Length; x++)
		{
			bool closeMenu = true;
			
			for ( int y = 0; y < args.Length; y++ )
            {
				if ( ALL_MENU_TYPES[x] == args[y] )
				{
					closeMenu = false;
					break;
				}
            }

			if ( !closeMenu )
				continue;

			CloseMenu( ALL_MENU_TYPES[x] );
		}
	}

    public void ButtonOptions()
    {
        if (!IsReady()) return;
        
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

		OpenMenuAsync(MenuType.Menu_Options);
    }

    public void ButtonOptions02()
    {
        if (!IsReady()) return;
        
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        OpenMenuAsync(MenuType.Menu_Options02);
    }

    public void ButtonHeroCollection()
    {
        if (!IsReady()) return;
        
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		Instance.OpenMenuAsync< menu_HeroGrid >( MenuType.Menu_HeroGrid, delegate( menu_HeroGrid menu ) { menu.Setup(); } );
    }

    public void ButtonAwakening()
    {
        if (!IsReady()) return;

        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
    }
	
	public void ButtonDailyQusts()
    {
        if (!IsReady()) return;

        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        OpenMenuAsync(MenuType.Menu_DailyQuests);
    }

    /// <summary>
    /// Shows the persistent summoner menu directly, without OpenMenu or a button sound. The
    /// reference is set in Start before the village becomes ready.
    /// </summary>
    public void ButtonSummoner()
    {
        if (!IsReady())
            return;

        if (IsReady())
        {
            mHeroSummonerMenu.gameObject.SetActive(true);
        }
    }

    public void ButtonMail()
    {
        if (!IsReady())
            return;

        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        Instance.OpenMenuAsync< menu_Mail >( MenuType.Menu_Mail, delegate( menu_Mail menu ) { menu.Setup(); } );
    }

    public void ButtonChangeAccountName()
    {
        if (!IsReady())
            return;

        AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        Instance.OpenMenuAsync< menu_AccountName >( MenuType.Menu_AccountName, delegate( menu_AccountName menu ) { menu.Setup(true); } );
    }

    /// <summary>
    /// Unlike the other handlers, this does not check IsReady; PlayUserLevelUpSequence uses it to
    /// clear the screen.
    /// </summary>
    public void ButtonContextualBack()
    {
        CloseAllMenus();
    }

	/// <summary>
	/// The stored value is the next allowed showing time, and an empty value always allows one.
	/// Five hours after a showing, the difference is +10800 seconds, so the result is false; from 8
	/// hours on it is 0 or less, so true.
	/// </summary>
	public bool CanShowPreviewPack()
	{
		if (!string.IsNullOrEmpty(BlitzPlayerPrefs.GetString("lastSeenShopPreview")))
		{
			System.DateTime shopTimer = System.Convert.ToDateTime(BlitzPlayerPrefs.GetString("lastSeenShopPreview"));
			double difference = (shopTimer - System.DateTime.Now).TotalSeconds;

			return (difference <= 0);
		}
		else
			return true;
	}

    /// <summary>
    /// Users in general A/B group 'A' see pack A and every other group sees pack B. A
    /// newBuyerTimeLeft of 0 is used for the periodic preview.
    /// </summary>
    public void ShowShopPackPreview(int newBuyerTimeLeft = 0)
    {
        if (BlitzHelper.currentUser.GetABGeneralGroup() == 'A')
        {
            Instance.OpenMenuAsync< menu_ShopPackPreview >( MenuType.Menu_ShopPackPreview, delegate( menu_ShopPackPreview menu ) {
                menu.Setup(DB.StoreDB.GetStoreItem(DB.StoreDB.s_CurrentNewBuyPackA), newBuyerTimeLeft, null, DB.StoreDB.GetAndroidIAP(DB.StoreDB.s_CurrentNewBuyPackA));
            });
        }
        else
        {
            Instance.OpenMenuAsync< menu_ShopPackPreview >( MenuType.Menu_ShopPackPreview, delegate( menu_ShopPackPreview menu ) {
                menu.Setup(DB.StoreDB.GetStoreItem(DB.StoreDB.s_CurrentNewBuyPackB), newBuyerTimeLeft, null, DB.StoreDB.GetAndroidIAP(DB.StoreDB.s_CurrentNewBuyPackB));
            });
        }
    }
}
