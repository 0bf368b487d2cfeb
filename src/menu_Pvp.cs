/*
 * Drives the PvP arena main screen. Setup counts the placement-match keys the current user holds:
 * with some still missing it shows the placement menu and tier-1 chest progress, otherwise it
 * fetches the brawl and SetupWithBrawl fills rank, tooltips, reward items, ended-tournament popups
 * and the mini leaderboard. Update counts down the daily chest reset and refetches the brawl
 * whenever nextRefresh passes. StartMatchmaking waits for both the opponent list and the side
 * quests before ShowVersusMenu opens the versus screen. Rewards not yet collected are kept as JSON
 * in PlayerPrefs and replayed through the gauntlet chest button.
 */
using System.Collections.Generic;
using System.Linq;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class menu_Pvp : GameMenu
{
	/// <summary>
	/// PlayerPrefs key for a serialized ServerObj_Response of pending rewards; Setup reads it and
	/// StartRewardSequence clears it.
	/// </summary>
	public static readonly string UNCOLLECTED_REWARDS_JSON_KEY = "UncollectedPvpRewards";

	/// <summary>
	/// Shown only once every placement match is done; Setup toggles these.
	/// </summary>
	public GameObject[] disabledPrePlacementObjects;
	/// <summary>
	/// Interactable only once every placement match is done.
	/// </summary>
	public Button[] notInteractablePrePlacementObjects;
	public GameObject mainWindow;
	public Text playerNameText;
	public Text playerGuildText;
	public Image playerGuildImage;
	public Image playerLeagueIcon;
	public Text playerLevelText;
	public Text trophyCountText;
	public Text chestNextResetText;
	public Text gauntletProgressText;
	public GameObject gauntletProgressLines;

	public listItem_LeagueHeader leagueHeader;
	public Text rankNameText;
	public Text rankNumberText;
	public SpriteSwapper rankImage;
	public GameObject chestNextResetGo;
	public Text progressBarText;
	public Image progressBar;
	public Button battleLogsButton;
	public Button leaderboardButton;
	public Button fightButton;
	public subMenu_PvpTournamentRewards submenuPvpTournyRewards;
	public ToolTipAnimated toolTipTrophies;
	public ToolTipAnimated toolTipTourny;
	public ToolTipAnimated toolTipArenaChest;
	public Text txtToolTipTourny_CurrentRank;
	public Text txtToolTipTourny_HighestRank;
	public Text txtToolTipTourny_CurrentTrophies;
	public Text txtToolTipTourny_HighestTrophies;
	public subMenu_TournamentEnd subMenuTournamentEnd;
	public RectTransform currentRewardsParent;
	public bool endTournyMenuShown;

	public GameObject leagueHeaderPrefab;
	public GameObject leaderboardUserMiniPrefab;

	public menu_PvpPlacementMatches placementMatchMenu;

	public Button gauntletChestButton;
	public UIAnimationSequence gauntletChestAnimation;
	/// <summary>
	/// Parsed from the stored JSON by ActivateGauntletChestButton, passed to the reward screen,
	/// then set to null.
	/// </summary>
	private ServerObj_Response rewardsResponseObj;

	private int playerIndex;
	/// <summary>
	/// Starts above zero so UpdateChestTimer's else branch, which zeroes daily wins, does not run
	/// before ShowDailyChestProgress sets a real value.
	/// </summary>
	private float chestSecondsRemaining = float.PositiveInfinity;
	private bool placementCompleted = true;
	private int placementProgress = 0;

	/// <summary>
	/// DB timestamp after which Update fetches the brawl again; SetupWithBrawl moves it
	/// refreshInterval ahead.
	/// </summary>
	private long nextRefresh;
	private long refreshInterval = 60;

	/// <summary>
	/// True from the start of a fetch until SetupWithBrawl ends, so Update starts no second fetch
	/// meanwhile.
	/// </summary>
	private bool refreshing;
	public bool isClosing;
	/// <summary>
	/// Blocks repeat taps on the fight button; cleared on enable and when matchmaking fails.
	/// </summary>
	public bool isMatchmaking;
	private float testCD = 3;

	public void Awake()
	{

	}

	private void OnEnable()
	{
		// Hides the bottom bar and sets the arena's top-bar flags; CloseMenu turns them back on.
		VillageManager.Instance.SetTopVisible(
			true,
			false,
			true,
			false,
			false,
			false,
			false
		);
		VillageManager.Instance.SetBottomVisible(false);
		isClosing = false;
		isMatchmaking = false;
	}

	public override void CloseMenu()
	{
		VillageManager.Instance.SetTopVisible(
			true,
			true,
			true,
			true,
			true,
			true,
			true,
			false
		);

		VillageManager.Instance.SetBottomVisible(true);

		isClosing = true;
		base.CloseMenu();

		// The skill gem tutorial check is skipped while the intro tutorial is running.
		if (IntroTutorialManager.Instance != null && !IntroTutorialManager.isTutorial)
		{
			IntroTutorialManager.Instance.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.SKILL_GEM);
		}
	}

	public void Setup()
	{
		// Holds off Update's periodic refresh until SetupWithBrawl finishes.
		refreshing = true;

		NotificationManager.Get().ClearNotifications(
			NotificationManager.NotificationType.New,
			NotificationManager.NotificationCategory.Pvp,
			true
		);

		this.playerNameText.text = BlitzHelper.currentUser.GetUsername ();
		this.playerLevelText.text = BlitzHelper.currentUser.GetLevel ().ToString ();
		this.trophyCountText.text = BlitzHelper.currentUser.pvpTrophies.ToString("N0");

		// Counts placement keys the user holds; with 5 keys defined and 3 held, progress is 3 and
		// the placement menu is shown.
		placementProgress = 0;
		for (int i = 0; i < DB.PvpDB.s_PlacementMatchkeys.Length; i++)
		{
			if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[i]))
			{
				placementProgress++;
			}
		}

		// Check/show placement match passes
		if (placementProgress < DB.PvpDB.s_PlacementMatchkeys.Length)
		{
			this.placementMatchMenu.gameObject.SetActive(true);
			// Gets the highest progress shown earlier, then stores the current one, so the
			// placement menu can tell which steps are new.
			this.placementMatchMenu.Setup(placementProgress, PlayerPrefs.GetInt("pvphighestplacementshown", 0));
			PlayerPrefs.SetInt("pvphighestplacementshown", placementProgress);
			ShowDailyChestProgress(1);
		}
		else
		{
			this.placementMatchMenu.gameObject.SetActive(false);
			// Input stays blocked until the brawl arrives; the static OnSetupWithBrawl then finds
			// this menu through VillageManager.
			LoadingManager.Instance.EnableInputBlocker();
			// Setup buttons and timers
			BrawlManager.Instance.GetBrawl((Brawl brawl) =>
			{
				LoadingManager.Instance.DisableInputBlocker();

				OnSetupWithBrawl(brawl, true);
			});
		}

		placementCompleted = placementProgress >= DB.PvpDB.s_PlacementMatchkeys.Length;
		foreach (GameObject obj in this.disabledPrePlacementObjects)
		{
			obj.SetActive(placementCompleted);
		}
		foreach (Button button in this.notInteractablePrePlacementObjects)
		{
			button.interactable = placementCompleted;
		}
		// A missing or empty string means no rewards are waiting.
		string rewardsJson = PlayerPrefs.GetString(UNCOLLECTED_REWARDS_JSON_KEY, null);
		if (!Core.Str.IsEmpty(rewardsJson))
		{
			ActivateGauntletChestButton(rewardsJson);
		}
		else
		{
			this.gauntletChestButton.gameObject.SetActive(false);
		}
	}

	public void ButtonGauntletChest()
	{
		// Ignores taps while the button is hidden or after the first tap.
		if (!this.gauntletChestButton.gameObject.activeSelf || !this.gauntletChestButton.interactable)
			return;

		this.gauntletChestButton.interactable = false;
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		// Starts loading the reward screen in the background while the chest animation plays;
		// InitializeRewardsSequenceEvent then opens it.
		VillageManager.Instance.LoadMenuAsync(VillageManager.MenuType.Menu_RewardSequence);
		this.gauntletChestAnimation.Play();
	}

	public void InitializeRewardsSequenceEvent()
	{
		// Shows a small loader only if the screen is still loading; StartRewardSequence hides it.
		if (VillageManager.Instance.IsLoading(VillageManager.MenuType.Menu_RewardSequence))
		{
			LoadingManager.Instance.ShowSmallLoad(0.6f);
		}

		VillageManager.Instance.OpenMenuAsync<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, StartRewardSequence);
	}

	private void ActivateGauntletChestButton(string rewardsJson)
	{
		// Same parsing settings as server replies: the ServerManager bool converter and nulls
		// ignored.
		Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
		settings.Converters.Add(new ServerManager.BoolConverter());
		settings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;

		this.rewardsResponseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerObj_Response>(rewardsJson, settings);
		this.gauntletChestButton.interactable = true;
		this.gauntletChestButton.gameObject.SetActive(true);
	}

	private void StartRewardSequence(RewardSequenceScreen rewardSequenceScreen)
	{
		LoadingManager.Instance.HideSmallLoad();
		rewardSequenceScreen.Setup(this.rewardsResponseObj, RewardSequenceScreen.Skintype.PVP, EndRewardSequence);
		// Clears the stored rewards once handed over, so the chest is not offered again.
		PlayerPrefs.SetString(UNCOLLECTED_REWARDS_JSON_KEY, null);
		this.gauntletChestButton.gameObject.SetActive(false);
		this.rewardsResponseObj = null;
	}

	private void EndRewardSequence()
	{
	}

	private void SetupWithBrawl(Brawl brawl, bool animated)
	{
		// Schedules the next periodic refresh from the current DB time.
		nextRefresh = DBTimeHelper.GetCurrentDBTimestamp() + refreshInterval;

		// A brawl that does not hold the current user counts as not being in a tournament;
		// FillMiniLeaderboard also logs that case.
		BrawlUser user = brawl != null ? brawl.UserByID(BlitzHelper.currentUser.ID) : null;
		// Tournament details need a brawl with tier above 0, a user list and the current user in
		// it; otherwise the leaderboard button is disabled and tier-1 chest progress is shown.
		if (brawl != null && brawl.tier > 0 && brawl.users != null && user != null)
		{

			ShowDailyChestProgress(brawl.tier);

			//highest ranked points
			if (user.rank < PlayerPrefs.GetInt("highestPVPRank", 100))
			{
				PlayerPrefs.SetInt("highestPVPRank", user.rank);
			}

			//High Trophies earned
			if (BlitzHelper.currentUser.pvpTrophies > PlayerPrefs.GetInt("highestPVPTrophies", 0))
			{
				PlayerPrefs.SetInt("highestPVPTrophies", BlitzHelper.currentUser.pvpTrophies);
			}


			int highestTrophies = PlayerPrefs.GetInt("highestPVPTrophies", 0);
			int highestRank = PlayerPrefs.GetInt("highestPVPRank", 100);

			this.txtToolTipTourny_CurrentRank.text = user.rank.ToString();
			this.txtToolTipTourny_HighestRank.text = highestRank.ToString();
			this.txtToolTipTourny_CurrentTrophies.text = BlitzHelper.currentUser.pvpTrophies.ToString();
			this.txtToolTipTourny_HighestTrophies.text = highestTrophies.ToString();


            // Killed all children as I don't think we really need to retain instances with them.
			foreach (RectTransform child in currentRewardsParent)
            {
                Destroy(child.gameObject);
            }

			List<DB.PvpDB.pvpTournyReward> rewardTiers = DB.PvpDB.GetTournamentRewards(brawl.tier);
			// Picks the first band whose inclusive range holds the rank, e.g. rank 7 matches 4–10;
			// with no match no reward items are shown.
			DB.PvpDB.pvpTournyReward reward = rewardTiers.FirstOrDefault(x => user.rank >= x.rankMin && user.rank <= x.rankMax);
			if (reward != null)
			{
				// Each reward item is expanded by CraftingDB into its items and all lists are
				// joined into one.
				var list = reward.rewards.Select(x => DB.CraftingDB.FlattenItem(x.itemID)).SelectMany(x => x).ToList();
                foreach (var item in list)
                {
                    listItem_PvpMainHorizontalReward curRewardItem = listItem_PvpMainHorizontalReward.InstantiateAsItem(item, 1);
                    var newPos = curRewardItem.quantityText.rectTransform.localPosition;
                    newPos.x = 90;
                    curRewardItem.transform.SetParent(currentRewardsParent, false);
                    curRewardItem.transform.localScale = Vector3.one;
                    curRewardItem.transform.rotation = Quaternion.identity;
				}
			}
		}
		else
		{
			leaderboardButton.interactable = false;
			ShowDailyChestProgress(1);
		}

		// Show unseen tournament end menu
		List<Brawl> brawls = BrawlManager.Instance.GetEndedBrawls();
		if (brawls != null)
		{
			System.Action onClose = () => {
				BrawlManager.Instance.ClearEndedBrawls();
			};
			for (int i = brawls.Count - 1; i >= 1; i--)
			{
				// Copied so each closure keeps its own index instead of sharing the loop variable.
				int index = i;
				// Holds the handler built so far before onClose is reassigned.
				System.Action next = onClose;
				onClose = () =>
				{
					subMenuTournamentEnd.Setup(brawls[index], next);
				};
			}
			subMenuTournamentEnd.Setup(brawls[0], onClose);
		}

		// When animated, the window is hidden and zooped in, and the mini leaderboard and tutorial
		// run only after the zoop ends.
		if (animated)
		{
			LoadingManager.Instance.HideSmallLoad();
			mainWindow.gameObject.SetActive(false);
			ZoopAnimation.StartZoop(mainWindow, true, () =>
			{
				FillMiniLeaderboard(brawl, animated);
				DB.StoryDB.DoTutorialStoryIfNotDone("PvP Main Screen");
			});
		}
		else
		{
			LoadingManager.Instance.HideSmallLoad();
			mainWindow.gameObject.SetActive(true);
			FillMiniLeaderboard(brawl, animated);
			DB.StoryDB.DoTutorialStoryIfNotDone("PvP Main Screen");
		}

		// Cleared when the zoop starts, not when it ends.
		refreshing = false;
	}

	/// <summary>
	/// Routes brawl callbacks to the menu instance held by VillageManager; does nothing when that
	/// menu is not found.
	/// </summary>
	public static void OnSetupWithBrawl(Brawl brawl, bool animated = false)
	{
		menu_Pvp menu = VillageManager.Instance.GetMenu<menu_Pvp>(VillageManager.MenuType.Menu_Pvp);

		if (menu != null)
		{
			menu.SetupWithBrawl(brawl, animated);
		}
	}

	private void ShowDailyChestProgress(int tier)
	{
		// Key is current progress and Value the target: 3/5 shows "3/5" and a 0.6 fill.
		KeyValuePair<int,int> v = DB.PvpDB.GetNextWinsRewardsValues(BlitzHelper.currentUser.pvpDailyWins, tier);
		int chestTier = DB.PvpDB.ChestTierForWins(BlitzHelper.currentUser.pvpDailyWins);
		this.progressBarText.text = $"{v.Key}/{v.Value}";
		this.progressBar.fillAmount = (float)v.Key / v.Value;
		// Shows the chest tier out of 5, with tier 0 reading 5/5 once there is at least one daily
		// win.
		this.gauntletProgressText.text = (chestTier == 0 && BlitzHelper.currentUser.pvpDailyWins > 0 ? 5 : chestTier)+ "/5";
		this.gauntletProgressLines.SetActive(v.Value == 5);
		// Both zero means every chest is claimed: the text and fill set above are replaced by the
		// claimed text and a full bar.
		if(v.Value == 0 && v.Key == 0)
		{
			this.progressBarText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Pvp_ChestsClaimed;
			this.progressBar.fillAmount = 1f;
		}
		// A zero reset timestamp sets the timer to 0, so the next UpdateChestTimer hides the
		// countdown and resets progress.
		if (BlitzHelper.currentUser.pvpChestResetTS != 0)
		{
			chestSecondsRemaining = DBTimeHelper.SecondsUntilTimestamp(BlitzHelper.currentUser.pvpChestResetTS);
		}
		else
		{
			chestSecondsRemaining = 0;
		}
	}

	/// <summary>
	/// Does nothing for a null brawl.
	/// </summary>
	private void FillMiniLeaderboard(Brawl brawl, bool animated)
	{
		if (brawl == null)
			return;

		LeagueHeaderData data = new LeagueHeaderData();
		data.brawl = brawl;
		leagueHeader.Setup(data);

		// AccountVLeagueIcon
		rankImage.SetSprite(DB.PvpDB.GetLeagueAccountIcon(data.brawl.tier));

		// The rank number is set only when the current user is in the brawl.
		BrawlUser user = brawl.UserByID(BlitzHelper.currentUser.ID);

		if (user == null)
		{
			Debug.LogError("menu_Pvp.FillMiniLeaderboard: Current user does not exist in the current brawl.");
		}
		else
		{
			rankNumberText.text = user.rank.ToString();
		}

	}

	public void StartMatchmaking()
	{
		if (isMatchmaking)	return;

		LoadingManager.Instance.ShowSmallLoad(0.6f);
		isMatchmaking = true;
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		placementProgress = 0;
		for (int i = 0; i < DB.PvpDB.s_PlacementMatchkeys.Length; i++)
		{
			if (BlitzHelper.currentUser.keys.ContainsKey(DB.PvpDB.s_PlacementMatchkeys[i]))
			{
				placementProgress++;
			}
		}

		// Both requests go out together; whichever callback comes second sees the other flag set
		// and calls ShowVersusMenu.
		ServerObj_Response opponentsResponse = null;
		bool haveSideQuests = false;
		bool haveOpponents = false;
		ServerManager.Instance.SendMSG_pvpGetOpponents(resp =>
		{
			opponentsResponse = resp;
			haveOpponents = true;
			if (haveSideQuests)
				ShowVersusMenu(resp);
		});

		SideQuestManager.Instance.GetSideQuests(resp =>
		{
			haveSideQuests = true;
			if (haveOpponents)
				ShowVersusMenu(opponentsResponse);
		});
	}

	private void ShowVersusMenu (ServerObj_Response resp)
	{
		// On a missing response or missing opponents, matchmaking is reset and a popup shown; the
		// small loader hides when the popup is dismissed.
		if (resp == null || resp.oppData == null)
		{
			LoadingManager.Instance.DisableInputBlocker();
			isMatchmaking = false;

			Debug.LogError(resp == null
				? "menu_Pvp.StartMatchmaking: Matchmaking response is null."
				: "menu_Pvp.StartMatchmaking: Matchmaking opponent data is null.");

			PopupManager.Instance().NewOkayPopup(
				"Arena Issue",
				"We could not find an opponent for you at this time. Please try again later.",
				() => { LoadingManager.Instance.HideSmallLoad(); });
		}
		else
		{
			// Uses the placementProgress counted in StartMatchmaking.
			bool isPlacement = placementProgress < DB.PvpDB.s_PlacementMatchkeys.Length;
			// Server returns pet levels with only one level - corresponding to the rarity (1 for COMMON, 2 for UNCOMMON etc)
			// We will recalculate those levels to be actual ones, depending on the rarity. (10 for common, 20 for uncommon etc)
			foreach (var data in resp.oppData)
			{
				if (data.pets != null)
				{
					data.pets = data.pets
						.Select(pet => global::Pet.FromServer(pet))
						.ToList();
				}
			}
			if (isPlacement)
			{
				ReplaceEnemiesWithFakes(ref resp.oppData);
			}

			// Stores the opponents for battle setup before the versus menu opens.
			BattleInitData.potentialOpponentsData = resp.oppData.ToList();

			VillageManager.Instance.OpenMenuAsync<menu_PvpVersusMenu>(VillageManager.MenuType.menu_PvpVersusMenu, (menu_PvpVersusMenu menu) =>
			{
				menu.Setup(resp);
				// The arena menu is deactivated only after the versus menu is set up.
				this.gameObject.SetActive(false);
			});
		}
	}

	public void ShowBattleLogs()
	{
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		VillageManager.Instance.OpenMenuAsync<menu_PvpBattleLogs>(VillageManager.MenuType.Menu_PvpBattleLogs, (menu_PvpBattleLogs menu) =>
		{
			menu.Setup();
		});
	}

	public void ShowTournamentRewards()
	{
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
		submenuPvpTournyRewards.gameObject.SetActive(true);
	}

	public void ShowLeaderboard()
	{
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

		VillageManager.Instance.OpenMenuAsync<menu_PvpLeaderboard>(VillageManager.MenuType.Menu_PvpLeaderboard, (menu_PvpLeaderboard menu) =>
		{
			menu.Setup();
		});
	}

	public void ButtonOpenToolTipTrophy()
	{
		this.toolTipTrophies.gameObject.SetActive(true);
	}
	public void ButtonOpenToolTipTournament()
	{
		this.toolTipTourny.gameObject.SetActive(true);
	}
	public void ButtonOpenToolTipArenaChest()
	{
		this.toolTipArenaChest.gameObject.SetActive(true);
	}

	private void Update()
	{
		UpdateChestTimer(Time.deltaTime);

		// Refreshing pauses while the tournament-end submenu is open or a fetch is running.
		if (!this.subMenuTournamentEnd.gameObject.activeInHierarchy && !refreshing)
		{
			if (DBTimeHelper.GetCurrentDBTimestamp() >= nextRefresh)
			{
				refreshing = true;
				//refresh it
				BrawlManager.Instance.GetBrawl((Brawl brawl) =>
				{
					OnSetupWithBrawl(brawl, false);
				});
			}
		}
	}

	private void UpdateChestTimer(float deltaTime)
	{
		// While time remains the countdown shows; at zero or below the timer hides and the daily
		// wins, text and bar are reset locally.
		if (chestSecondsRemaining > 0)
		{
			this.chestNextResetGo.SetActive(true);
			chestSecondsRemaining -= deltaTime;
			chestNextResetText.text = TimeStringConverter.SecToString((int)chestSecondsRemaining, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
		}
		else
		{
			this.chestNextResetGo.SetActive(false);
			BlitzHelper.currentUser.pvpDailyWins = 0;
			this.progressBarText.text = $"{0}/{1}";
			this.progressBar.fillAmount = 0;
			this.chestNextResetText.text = string.Empty;
		}
	}

	/// <summary>
	/// If this is placement match, we need to replace data of the given enemy
	/// </summary>
	/// <param name="pvpdata">pvp oppenent data received from the server </param>
	private void ReplaceEnemiesWithFakes (ref pvpOppData[] pvpdata)
	{
		// An empty array is left as is; otherwise only the first opponent is kept, its units
		// replaced by the faked set for the current placement progress.
		if (pvpdata.Length > 0)
		{
			pvpOppData[]  placementOpponent = new pvpOppData[1];
			Dictionary<int, pvpUnitObj>  fakedData = DB.PvpDB.GetFakedOpponents(this.placementProgress);
			// replace since there is just one enemy
			placementOpponent[0] = pvpdata[0];
			placementOpponent[0].units = fakedData;
			pvpdata = placementOpponent;
			Debug.Log("pvp enemy has been faked");
		}
    }
}
