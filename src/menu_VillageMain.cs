/*
 * Keeps the village top bar texts current. Each Updated method rewrites only its own fields and
 * skips any text left unassigned. VillageLoadingDone marks loading as done, hides the blocker and
 * fills every field from the managers at once. After that, Update rewrites the stamina timer on
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The village hub's top bar: player name, level with exp progress, crowns, coins, PvE stamina and
/// quick-loot stamina. VillageManager pushes every change here.
/// </summary>
public class menu_VillageMain : MonoBehaviour
{
	public Text txtUsername;
	public Text txtLevel;
	public Text txtCrowns;
	public Text txtCoins;
	public Text txtStamina;
	public Text txtStaminaTimer;
	public Text txtQuickLoot;
	public ProgressBarBehaviour expBar;
	public GameObject loadingBlocker;

	public bool isLoadingDone { get; private set; }

	/// <summary>
	/// Refreshes the name each time the bar is shown again.
	/// </summary>
	void OnEnable()
	{
		UsernameChanged();
	}

	public void UsernameChanged()
	{
		if (txtUsername != null && BlitzHelper.currentUser != null)
			txtUsername.text = BlitzHelper.currentUser.GetUsername();
	}

	/// <summary>
	/// Crowns are the hard currency and coins the soft one, in the order VillageLoadingDone passes
	/// them.
	/// </summary>
	public void CurrencyUpdated(long crowns, long coins)
	{
		if (txtCrowns != null)
			txtCrowns.text = GameUtil.FormatNumber(crowns);
		if (txtCoins != null)
			txtCoins.text = GameUtil.FormatNumber(coins);
	}

	public void LevelUpdated(int level, long exp)
	{
		if (txtLevel != null)
			txtLevel.text = level.ToString();
		if (expBar != null)
			expBar.SetCurrentFill(DB.AccountLevelDB.GetExpPctToNextLevel());
	}

	public void StaminaUpdated(float stamina, float staminaMax)
	{
		if (txtStamina != null)
			txtStamina.text = Mathf.FloorToInt(stamina) + "/" + Mathf.FloorToInt(staminaMax);
	}

	public void QuicklootStaminaUpdated(float quickLootStamina, string source)
	{
		if (txtQuickLoot != null)
			txtQuickLoot.text = Mathf.FloorToInt(quickLootStamina).ToString();
	}

	/// <summary>The village finished loading: fill every field from the current state.</summary>
	public void VillageLoadingDone()
	{
		isLoadingDone = true;
		if (loadingBlocker != null)
			loadingBlocker.SetActive(false);
		UsernameChanged();
		CurrencyUpdated(CurrencyManager.getCurrency(CurrencyManager.HARD_CURRENCY_TYPE), CurrencyManager.getCurrency(CurrencyManager.SOFT_CURRENCY_TYPE));
		if (BlitzHelper.currentUser != null)
			LevelUpdated(BlitzHelper.currentUser.GetLevel(), BlitzHelper.currentUser.exp);
		StaminaUpdated(Singleton<StaminaManager>.Instance.GetStamina(), Singleton<StaminaManager>.Instance.GetStaminaMax());
		QuicklootStaminaUpdated(Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina(), "villageLoadingDone");
	}

	void Update()
	{
		// The timer text stays unchanged until loading is done and a user is signed in.
		if (txtStaminaTimer == null || !isLoadingDone || BlitzHelper.currentUser == null)
			return;
		float secs = Singleton<StaminaManager>.Instance.GetSecondsUntilFullStam();
		// Zero or fewer seconds means nothing is left to refill, so the text goes blank.
		// Otherwise, for example, 3725.6 seconds is truncated to 3725 before formatting.
		txtStaminaTimer.text = secs > 0 ? TimeStringConverter.SecToString((int)secs, TimeStringConverter.timeFormat.dayHourMinSec_Letters) : string.Empty;
	}
}
