/*
 * Boots the game in two passes of Start. On the first pass, when the player is not yet logged in,
 * it fetches server endpoints into the static Settings and sends the player to the social account
 * check. When the check is done it loads the asset bundles, audio and language sources and then
 * opens LoginScene or CustomSettings. After login the scene runs again, spawns the intro tutorial,
 * applies dev-start shortcuts, waits for achievement progress and does one-time setup. The static
 * basicReqsDone, BlitzHelper.startSceneRan and Settings fields carry state between these passes.
 * RestartGame clears them, and nearly all objects, so a fresh boot can start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manager for the start scene that resolves the endpoints and preloads all necessary assetbundles.
/// </summary>
public class StartSceneManager : MonoBehaviour
{
	private bool loadSettingsScene = false;
	public DebugCanvasManager debugCanvas;
	
	public BlitzPlayerPrefs.GameMode gameMode;

	public static int m_buildNum = 6225;

	public SettingsScriptableObject settings;

	public bool autoLoadDemoBattle;
	/// <summary>
	/// Becomes true only when autoLoadDemoBattle stops Start after loading; startBattlePressed
	/// needs it and clears it, so a second press does nothing.
	/// </summary>
	private bool readyToPlay = false;

	public bool useStreamingAssetBundles;

	public GameObject rockAura;
	public GameObject rockSpiral;
	public Animator rockAnimator;
	public float rockAuraDelay = 3f;

	public GameObject loadingManager;
	public GameObject introTutorialPrefab;

	/// <summary>
	/// Static so it survives scene reloads, letting the logged-in pass skip reloading bundles;
	/// RestartGame sets it back to false.
	/// </summary>
	static bool basicReqsDone = false;

	/// <summary>
	/// Passed as the callback to EndpointManager.Initialize; it copies the endpoint URLs into the
	/// static Settings that every later loading step reads.
	/// </summary>
	private void InitializeFromEndpoints(string url, EndpointsObject endpointsObj)
	{
		Settings.serverAddress = endpointsObj.gameServer;
		Settings.assetBundleAddress = endpointsObj.assetBundleLocation;
		Settings.jsonAddress = endpointsObj.jsonLocation;
		Settings.enviroment = endpointsObj.enviroment;

		Debug.LogWarning(":::::::::::::::::::::" + $" login settings :::::::::::::::::::::");
		Debug.LogWarning(": " + $"{Settings.serverAddress}");
		Debug.LogWarning(": " + $"{Settings.assetBundleAddress}");
		Debug.LogWarning(": " + $"{Settings.jsonAddress}");
		Debug.LogWarning(": " + $"{Settings.enviroment}");
		Debug.LogWarning($"::::::::::::::::::::::::::::::::::::::::::::::::::::::::::");

		// This local hides the public gameMode field, which stays unchanged; "release", "stable"
		// and "rc" pick their modes, and any other value, null included, stays Dev.
		BlitzPlayerPrefs.GameMode gameMode = BlitzPlayerPrefs.GameMode.Dev;
		if (Settings.enviroment == "release") { gameMode = BlitzPlayerPrefs.GameMode.Release; }
		else if (Settings.enviroment == "stable") { gameMode = BlitzPlayerPrefs.GameMode.Stable; }
		else if (Settings.enviroment == "rc") { gameMode = BlitzPlayerPrefs.GameMode.RC; }
		BlitzPlayerPrefs.setupGameMode(gameMode);
		Analytics.Instance.UpdateCommonAttribute("environment", Settings.enviroment);
		Analytics.Instance.UpdateCommonAttribute("game_server", Settings.serverAddress);
		Analytics.Instance.UpdateCommonAttribute("assetbundle", Settings.assetBundleAddress);
		AnalyticsManager.Instance.SetUrl(endpointsObj.analyticsServer);
		AnalyticsManager.Instance.DoEndpoints(url, Settings.assetBundleAddress, Settings.serverAddress, Settings.jsonAddress, Settings.enviroment);
	}

	/// <summary>
	/// Set resolution based on existing resolution / aspect ratio
	/// </summary>
	private void SetResolution() {
		// Resolutions
		int width = 1280;
		// The target is 1280x720 unless quality level 1 picks 1920x1080, so ApplyQualitySettings
		// must set the quality level before calling this.
		int height = 720;
		
		// 1080p for medium/high quality
		if (QualitySettings.GetQualityLevel() == 1) {
			width = 1920;
			height = 1080;
		}
		
		Debug.Log("TESTEST Mem: " + SystemInfo.graphicsMemorySize + " Level: " + SystemInfo.graphicsShaderLevel);
		
		// See if we should downscale
		if ((Screen.width*Screen.height) > width*height) {
			// Attempt to maintain aspect.
			// Don't use Screen.aspect, as on some platforms (iOS) it will report the default res aspect.
			float aspect = (float)Screen.width/Screen.height;
			
			// Keeps the native shape by growing one side in proportion: a screen twice as wide as
			// ASPECT_16_9 gives width 1280 × 2 = 2560. A screen half as wide gives height 720 × 2
			// = 1440.
			if (!Mathf.Approximately(aspect, Core.Util.ASPECT_16_9)) {
				if (aspect > Core.Util.ASPECT_16_9) {
					aspect = aspect/Core.Util.ASPECT_16_9;
					width = Mathf.CeilToInt(aspect*width);
					Debug.Log("QualityManager: Stretching horizontally");
				}
				else {
					aspect = aspect/Core.Util.ASPECT_16_9;
					height = Mathf.CeilToInt((1f/aspect)*height);
					Debug.Log("QualityManager: Stretching vertically");
				}
			}
			
			Debug.Log("QualityManager: Setting resolution to " + width + "x" + height + ", native " + Screen.width + "x" + Screen.height);
			// Screens whose pixel count is at or below the target keep their native resolution,
			// because this call sits inside the pixel-count check.
			Screen.SetResolution(width, height, true);
		}
	}

	private void ApplyQualitySettings()
	{
		string log;
		QualitySettings.SetQualityLevel(GSQuality.GetDeviceQuality(out log));
		// Quality level 1 caps the frame rate at 30; every other level uses -1, the platform
		// default.
		Application.targetFrameRate = QualitySettings.GetQualityLevel() == 1 ? 30 : -1;
		this.SetResolution();
		QualitySettings.antiAliasing = 0; // Anti-aliasing: Off

        Debug.Log("StartSceneManager.Start: Set quality level to " + UnityEngine.QualitySettings.GetQualityLevel() + ".\n" + log + "\nModel Name: \"" + UnityEngine.SystemInfo.deviceModel + "\"\nGPU Name: \"" + UnityEngine.SystemInfo.graphicsDeviceName + "\"");
        
	}

	IEnumerator Start()
	{
		Debug.LogWarning("StartScene scene loaded");
		
		// On iOS the reflection serializer is disabled by default and will fail when trying to serialize an object.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }
		
		Input.multiTouchEnabled = false;

        // Clear notifications
        LocalNotificationManager.Instance.ClearNotificationQueue();

		// First pass: the player is not logged in yet. Every branch inside ends the coroutine by
		// loading another scene or stopping.
		if(!LoginManager.loggedIn)
		{
			// Endpoints are fetched only while serverAddress is empty, which holds at launch and
			// again after RestartGame clears it.
			if(string.IsNullOrEmpty(Settings.serverAddress)) {
                // The loading manager survives scene loads, so it is reused when StartScene runs
                // again rather than spawned a second time.
                LoadingManager pre_existingLoadingManager = FindObjectOfType<LoadingManager>();
                if (pre_existingLoadingManager == null)
                {
                    GameObject loadingManagerGO = Instantiate(loadingManager);
                    DontDestroyOnLoad(loadingManagerGO);
                }

                LoadingManager.Instance.ApproachProgress(0.6f, 50f);
                yield return null;

                while (LoadingManager.Instance.isFading)
                    yield return null;

                yield return null;

                // Load endpoints from server and then setup the assetbundle URL
                yield return EndpointManager.Instance.Initialize(this.InitializeFromEndpoints);
                yield return null;

                if(string.IsNullOrEmpty(Settings.serverAddress))
                    yield break;// Initialize failed.  Error should be presented to player.
                yield return null;
			}

            bool doSocialCheck = true;

            // The account check scene finishes in Proceed, which sets userCheckinDone and then
            // reloads StartScene or restarts the game, so this pass is entered again.
            if(doSocialCheck && !SocialManager.Instance.userCheckinDone)
            {
                SceneManager.LoadScene("SocialAccountCheck");

                yield break;
            }

            // Marks the install as a new user only once; the logged-in pass reads this flag for
            // its dev shortcuts.
            if (!PlayerPrefs.HasKey("devStart_newUser"))
            {
                PlayerPrefs.SetInt("devStart_newUser", 1);
            }
            
            BlitzHelper.internalVersion = settings.internalGameVersion.ToString();
            
			LoadingManager.Instance.ShowBigLoad();
            yield return null;
            yield return null;

            loadSettingsScene = Settings.loadCustomSettingsScene;

            readyToPlay = false;

            yield return null;

            yield return doBasicRequirements();

            // Demo mode stops here with the bundles loaded; from then on only startBattlePressed
            // moves the game forward.
            if (autoLoadDemoBattle)
            {
                readyToPlay = true;
                yield break;
            }
            if (loadSettingsScene)
            {
                yield return new WaitForSeconds(0.5f);
                SceneManager.LoadScene("CustomSettings");
            }
			else
			{
				SceneManager.LoadScene("LoginScene");
			}
			yield break;
		}

        // Logged-in pass: bundles are loaded again only if the static flag was cleared since the
        // first pass.
        if(!basicReqsDone)
        {
            yield return doBasicRequirements();
        }

        bool introTakeOver = false;

        
        // introTakeOver is set true right after the tutorial object is spawned, so the Village
        // load at the end does not run on this path.
        Instantiate(introTutorialPrefab);
        introTakeOver = true;
    
        // Dev shortcut for a new user with devStart_doIntro set to 0: the user gets the experience
        // for level 5 and the win key of every battle whose mapID is 2000.
        if(PlayerPrefs.HasKey("devStart_newUser") && PlayerPrefs.GetInt("devStart_newUser") == 1)
        {
            if (PlayerPrefs.HasKey("devStart_doIntro") && PlayerPrefs.GetInt("devStart_doIntro") == 0)
            {
                ServerManager.Instance.SendMSG_giveUserExp(DB.AccountLevelDB.ExpToLevel(5));

                List<int> KEYS = new List<int>() { };

                foreach (DB.BattleDB.BattleDBItem battle in DB.BattleDB.GetAllBattles().Values)
                {
                    if (battle.mapID == 2000)
                    {
                        KEYS.Add(battle.winKey);
                    }
                }

                // The add-keys request is sent only when at least one matching battle was found.
                if (KEYS.Count > 0)
                {
                    ServerManager.Instance.SendMSG_addKeys(KEYS.ToArray(), true);
                }
            }
        }


	    // Reads BlitzHelper.currentUser, so a user must already be loaded by the time this pass
	    // runs.
	    if (PlayerPrefs.HasKey("devStart_doIntro")
		    && PlayerPrefs.GetInt("devStart_doIntro") == 0
		    && !BlitzHelper.currentUser.keys.ContainsKey(IntroTutorialManager.KEY_TUTORIAL_END_1))
	    {
		    // skip tutorial
		    TutorialProgressManager.tutorialCompleted ();
	    }

	    Singleton<AchievementManager>.Instance.LoadPlayerAchievementProgress();
        // Waits with no time limit until achievement progress reports loaded.
        while (!Singleton<AchievementManager>.Instance.IsPlayerProgressLoaded())
        {
            yield return null;
        }

		ELog.startTimer("onceOffStuff");
		
        // One-time setup runs only on the first logged-in pass of a run, because startSceneRan is
        // set just after it and cleared only by RestartGame.
        if (!BlitzHelper.startSceneRan)
        {
            yield return StartCoroutine(doOnceOffStuff());
        }
		
		ELog.endTimer("onceOffStuff");

        Resources.UnloadUnusedAssets();

		BlitzHelper.startSceneRan = true;

		//Update progress bar
		LoadingManager.Instance.MarkPartialProgress(0.6f);

		//Load village
		if (!introTakeOver) {
			ELog.startTimer("villageLoad");
			SceneManager.LoadScene("Village");
		}
        yield return null;
	}

	/// <summary>
	/// Loads the three bundle managers in three phases. It first gets sizes and prefab lists for
	/// each, then loads each manifest, and then preloads the audio and language prefabs and waits
	/// for all downloads. The quality settings are applied at the end.
	/// </summary>
	private IEnumerator doBasicRequirements()
	{
		string[] managers = new string[]
		{
				"environments",
				"menus",
				"characters"
		};


		// Load prefabs from the annoying asynchronous nonsense to a simple-to-access persistent variable
		int sizesComplete = 0;
		// Each counter is raised by one callback per manager, and the wait below ends only when
		// both reach managers.Length, which is 3.
		int prefabsComplete = 0;

		foreach(string manager in managers)
		{
			// Streaming bundles are read from a local folder and never fire the size or prefab
			// callbacks, so they are counted as complete right away.
			if(useStreamingAssetBundles)
			{
				AssetBundleManager.getInstance(manager).SetSourceAssetBundleDirectory("file://" + Application.dataPath + "/AssetBundles/" + manager + "/Windows/");
				sizesComplete++;
				prefabsComplete++;
			}
			else
			{
				// For example, the "menus" manager reads from the asset bundle address with
				// "menus" added to its end.
				string location = Settings.assetBundleAddress + manager;
				AssetBundleManager.getInstance(manager).SetSourceAssetBundleURL(location);

				AssetBundleManager.getInstance(manager).GetSizes(() =>
				{
					sizesComplete++;
				});
				AssetBundleManager.getInstance(manager).GetPrefabs(() =>
				{
					prefabsComplete++;
				});
			}
		}


		while (sizesComplete < managers.Length || prefabsComplete < managers.Length) 
		{
			yield return null;
		}
			
		bool wasError;
		// For each bundle, load its manifest, which will load the asset bundle itself if neccesary
		foreach(string manager in managers)
		{
			// Reset for each manager; the error callback below sets it through the closure.
			wasError = false;
			AssetBundleLoadManifestOperation request = AssetBundleManager.getInstance(manager).Initialize(
				delegate(string error)
				{
					PopupManager.Instance().NewOkayPopup("Connection Issue", "Unable to download assets.  Please ensure you are connected and try again later.",
                        () => { RestartGame(); }
                        );
					Debug.LogError("StartScene: error downloading asset bundle manifest: " + error);
					wasError = true;
				});
			
			
			if (request != null) 
			{
				yield return StartCoroutine(request);
			}
			
			// After a manifest error this coroutine yields forever so no later step runs; the
			// popup's RestartGame stops it along with every other coroutine.
			if (wasError) {
				while (true) {
					// Stop doing shit
					yield return null;
				}
			}
			
			if (!AssetBundleManager.getInstance(manager).allowSimulation) 
			{
				// Outside simulation mode the manifest object must exist before later lookups use
				// this manager.
				while (AssetBundleManager.getInstance(manager).AssetBundleManifestObject == null) 
				{
					yield return null;
				}
			}
		
			// Entries are written as "manager;bundle"; the bindata, language source and audio
			// source bundles of menus are the ones kept loaded.
			AssetBundleManager.getInstance(manager).UnloadAllExcept(new List<string>() { "menus;bindata", "menus;languagesource", "menus;audiosource" }, false);
		}
		
		
		/* ASSET BUNDLE ASYNC PRELOAD */
		// Preload the assetbundle that contains the audio controller and a language source, pre-setting them so that anything that references them
		// later will have them preinitialized i.e. will have their start() functions called and properly instantiated.
		ELog.startTimer("preload AssetBundles");
		// The audio prefab finishes loading before the language prefab starts; when an operation
		// is null, its wait is skipped.
		AssetBundleLoadAssetOperation audioManagerLoadOp = ABM.Instance.GetPrefabAsync("MasterAudio", LoadedAudioSource);
		while (audioManagerLoadOp != null && !audioManagerLoadOp.IsDone())
		{
			yield return null;
		}
			
		AssetBundleLoadAssetOperation languageLoadOp = ABM.Instance.GetPrefabAsync("LanguageSourceMain", LoadedLanguageSource);
		while (languageLoadOp != null && !languageLoadOp.IsDone())
		{
			yield return null;
		}

		// This must be done before any json loading happens - SheetAsset and this are implicitly dependent on one another
		AssetBundleManager.GetAssetBundle("bindata");

		// The count taken before the loop is the baseline for a progress fraction; the loop ends
		// only when no download is in progress.
		int startingAssetBundleDownloadsInProgress = ABM.Instance.getNumDownloadsInProgress();
		while(ABM.Instance.areDownloadsInProgress())
		{
			ABM.Instance.unloadAllAssetBundlesExcept(new List<string>() { "menus;bindata", "menus;languagesource", "menus;audiosource" }, false);

			int currentDownloads = ABM.Instance.getNumDownloadsInProgress();
			float pct = ((float)startingAssetBundleDownloadsInProgress - currentDownloads) / startingAssetBundleDownloadsInProgress;
			
			yield return null;
		}
		ELog.endTimer("preload AssetBundles");
		yield return null;

		// The class data is built only after the bindata bundle has been requested and all
		// downloads have finished.
		DB.ClassDB.init ();
		yield return null;

		ApplyQualitySettings();
		
        basicReqsDone = true;
	}

	public static void LoadedAudioSource(GameObject asset)
	{
		// A null asset is only logged, and loading goes on without an audio controller.
		if (asset == null) {
			Debug.LogError("Audio Source could not be loaded from asset bundle!");
			return;
		}

		GameObject instAsset = GameObject.Instantiate(asset);
		// Kept across scene loads so the audio controller outlives StartScene.
		GameObject.DontDestroyOnLoad(instAsset);

		Debug.Log("Successfully loaded " + asset.name);
	}
	
	public static void LoadedLanguageSource(GameObject asset)
	{
		if (asset == null)
		{
			Debug.LogError("Language Source could not be loaded from asset bundle!");
			return;
		}

		var langSrc = asset.GetComponent<I2.Loc.LanguageSource>();

		if (langSrc != null)
		{
            // The source is removed before it is added again, so a reload does not register it
            // twice.
            if (I2.Loc.LocalizationManager.Sources.Contains(langSrc))
            {
                I2.Loc.LocalizationManager.RemoveSource(langSrc);
            }
            I2.Loc.LocalizationManager.AddSource (langSrc);

			Debug.Log ("Successfully loaded " + asset.name);
		}
		else
		{
			Debug.LogError("No language source on bundled asset " + asset.name + ".");
		}
	}
	
	private IEnumerator doOnceOffStuff()
	{
        LocalNotificationManager.Instance.RequestPermission ();
		
		DG.Tweening.DOTween.Init();
		
		// Only the first debug canvas is set up; when one already exists, this scene's copy is
		// destroyed.
		if (D.dcm == null)
		{
			debugCanvas.init();
			D.LogToScreen ("debug box initialized");
		}
		else
		{
			Destroy(debugCanvas.gameObject.gameObject);
		}

		DB.BattleDB.init ();
		DB.CraftingDB.init ();
        DB.StoryDB.Init();
        Singleton<BackgroundDownloadQueue>.Instance.Init();
		
		yield return null;
	}

	public void startBattlePressed()
	{
		// Only start if the load finished already.
		if (!readyToPlay) {
			return;
		}
		readyToPlay = false;

		// Both presets are fixed JSON strings parsed into Character objects.
		var heroes = JsonConvert.DeserializeObject<List<Character>>(getHeroPreset());
		var enemyWaves = JsonConvert.DeserializeObject<Dictionary<int, List<Character>>>(getEnemyPreset());

		BattleInitData.mapID = 1;
		BattleInitData.heroes = heroes.ToArray();
		BattleInitData.enemies = new List<Character[]>();

		// Wave keys are sorted so waves are added in key order, for example keys 0, 1 and 2 become
		// waves one to three, whatever order the dictionary returns them in.
		List<int> keys = enemyWaves.Keys.ToList();
		keys.Sort();

		foreach(int key in keys) {
			BattleInitData.enemies.Add(enemyWaves[key].ToArray());
		}

		rockAnimator.SetTrigger("tap to start");
		StartCoroutine(startAura());
	}

	private IEnumerator startAura() {
		// Waits rockAuraDelay seconds (3 by default), spawns the aura, then waits 0.5 seconds more
		// before loading Battle.
		yield return new WaitForSeconds(rockAuraDelay);
		Instantiate(rockAura);
		yield return new WaitForSeconds(0.5f);

		SceneManager.LoadScene("Battle");
	}

	public string getEnemyPreset() {
		return "{\"0\":[{\"name\":\"Blob\",\"classID\":4,\"maxHP\":15,\"speed\":10,\"skillIDs\":[13],\"id\":0,\"passiveIDs\":[],\"isBoss\":false},{\"name\":\"Blob 2\",\"classID\":4,\"maxHP\":15,\"speed\":10,\"skillIDs\":[13],\"id\":0,\"passiveIDs\":[],\"isBoss\":false},{\"name\":\"Crab\",\"classID\":2,\"maxHP\":25,\"speed\":10,\"skillIDs\":[4],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}],\"1\":[{\"name\":\"Blob\",\"classID\":4,\"maxHP\":15,\"speed\":10,\"skillIDs\":[13],\"id\":0,\"passiveIDs\":[],\"isBoss\":false},{\"name\":\"Evil Barb\",\"classID\":5,\"maxHP\":35,\"speed\":10,\"skillIDs\":[5],\"id\":0,\"passiveIDs\":[],\"isBoss\":false},{\"name\":\"Crab\",\"classID\":2,\"maxHP\":20,\"speed\":10,\"skillIDs\":[4],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}],\"2\":[{\"name\":\"Sand Golem\",\"classID\":13,\"maxHP\":80,\"speed\":10,\"skillIDs\":[1],\"id\":0,\"passiveIDs\":[],\"isBoss\":true}]}";
	}
	
	public string getHeroPreset() {
		return "[{\"name\":\"Bear\",\"classID\":10,\"maxHP\":100,\"speed\":10,\"skillIDs\":[10,11],\"id\":0,\"passiveIDs\":[],\"isBoss\":false},{\"name\":\"Ivy Druid\",\"classID\":3,\"maxHP\":100,\"speed\":10,\"skillIDs\":[12,14],\"id\":0,\"passiveIDs\":[],\"isBoss\":false},{\"name\":\"Barbarian\",\"classID\":1,\"maxHP\":100,\"speed\":10,\"skillIDs\":[9,2],\"id\":0,\"passiveIDs\":[],\"isBoss\":false}]";
	}
	
	public static void RestartGame()
	{
		Debug.Log("-------------RESETTING THE GAME-------------");
		// Coroutines are stopped first so no loading step writes shared state while it is being
		// reset.
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
	    {
	        mb.StopAllCoroutines();
	    }
		
	    // Clearing these flags makes the next StartScene run take the first, logged-out pass again
	    // and redo the endpoint fetch and one-time setup.
	    LoginManager.loggedIn = false; // resets internal state of the login manager.
	    BlitzHelper.startSceneRan = false; // resets internal state of the start scene (required for some other stuff)
		BlitzHelper.currentUser = null;

        basicReqsDone = false;

	    ServerManager.Instance.ClearData(); // remove all timers.
	    
		Settings.assetBundleAddress = null;
        Settings.jsonAddress = null;
        Settings.language = "EN";
        Settings.loadCustomSettingsScene = false;
        Settings.serverAddress = null;

		DG.Tweening.DOTween.KillAll(true);
		DG.Tweening.DOTween.Clear(true);

	    IntroTutorialManager.checkpointsCleared = 0;

	    DBTimeHelper.initialized = false;

		AssetBundleManager.Reset ();

		DB.AccountLevelDB.Reset();
        DB.AwakenDB.Reset();
		DB.BattleDB.Reset();
		DB.ClassDB.Reset();
		DB.CraftingDB.Reset();
		DB.FriendshipDB.Reset();
		DB.GoldMineDB.Reset();
		DB.ItemDB.Reset();
		DB.LocTextDB.Reset();
		DB.MapDB.Reset();
		DB.NewUserKeyDB.Reset();
		DB.PetDB.Reset();
		DB.PvpDB.Reset();
		DB.QuestDB.Reset();
		DB.ResetTimeDB.Reset();
		DB.SideQuestDB.Reset();
		DB.StaminaDB.Reset();
		DB.StoreDB.Reset();
		DB.StoryAvatarDB.Reset();
		DB.StoryDB.Reset();
		DBTimeHelper.Reset();
		
		BattleInitData.Reset();
		BattleOverData.Clear();

	    Singleton[] sl = FindObjectsOfType<Singleton>();
	    foreach(Singleton s in sl)
	    {
            s.Reset();
	    }

	    // Destroys every object found except those holding logging or push notification
	    // components.
	    GameObject[] gol = FindObjectsOfType<GameObject>();
	    foreach (GameObject go in gol)
	    {
	        if (go.GetComponent<ELog>() != null)
	            continue;

            if (go.GetComponent<Pushwoosh>() != null)
                continue;

            if (go.GetComponent<PushNotificationsIOS>() != null)
                continue;

            if (go.GetComponent<PushNotificationsAndroid>() != null)
                continue;

	        Destroy(go);
	    }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

	    // The boot scene then starts the whole loading chain again from a clean state.
	    SceneManager.LoadScene("real_start_scene");
	}
}
