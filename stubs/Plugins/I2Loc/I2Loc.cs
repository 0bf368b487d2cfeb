// Stand-in for the I2 Localization plug-in (I2.Loc): terms come from the data file
// data/Resources/I2Terms.json, read through Resources.Load<TextAsset>("I2Terms"). The file is one flat
// JSON object of term to text, e.g. {"TXT_UI_Generic_Yes": "Yes"}, in the one language English ("en").
// A term the file lacks (or a missing file) comes back as the term itself.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc {
	/// <summary>
	/// Holds no terms in this stub, unlike I2 Localization, where a LanguageSource carries the term
	/// table; terms here come only from the I2Terms resource.
	/// </summary>
	public class LanguageSource : MonoBehaviour {
	}

	public static class LocalizationManager {
		static Dictionary<string, string> s_Terms;
		public static readonly List<LanguageSource> Sources = new List<LanguageSource>();

		static LocalizationManager() {
			Engine.WorldReset += () => { s_Terms = null; Sources.Clear(); };
		}

		/// <summary>
		/// Fixed to "en" in this stub, whereas I2 Localization reports the language in use, which
		/// can be changed at run time.
		/// </summary>
		public static string CurrentLanguageCode { get { return "en"; } }

		/// <summary>
		/// Sources are only listed here: GetTranslation never reads them, unlike I2 Localization,
		/// which looks terms up in its registered sources.
		/// </summary>
		public static void AddSource(LanguageSource source) {
			if (source != null && !Sources.Contains(source)) Sources.Add(source);
		}

		public static void RemoveSource(LanguageSource source) { Sources.Remove(source); }

		public static string GetTranslation(string Term) {
			// A null term gives null, before the term table is touched or loaded.
			if (Term == null) return null;
			string text;
			return Terms.TryGetValue(Term, out text) ? text : Term;
		}

		static Dictionary<string, string> Terms {
			get {
				if (s_Terms != null) return s_Terms;
				// The table is cached on first use, so a missing or blank resource leaves it empty
				// until the next WorldReset, and every term then comes back unchanged.
				s_Terms = new Dictionary<string, string>();
				TextAsset asset = Resources.Load<TextAsset>("I2Terms");
				if (asset != null && !string.IsNullOrWhiteSpace(asset.text)) {
					foreach (KeyValuePair<string, JToken> p in JObject.Parse(asset.text)) {
						// Keys whose JSON value is not a string, such as a number or nested
						// object, are skipped, so those terms also come back as the term itself.
						if (p.Value.Type == JTokenType.String) s_Terms[p.Key] = (string)p.Value;
					}
				}
				return s_Terms;
			}
		}
	}

	// One property for each term the game's scripts name.
	public static class ScriptLocalization {
		public static string Data_GSTooltip_infoText_Energy { get { return LocalizationManager.GetTranslation("Data_GSTooltip_infoText_Energy"); } }
		public static string TXT_SCRIPTS_AccountConflict_FoundWantToLoad { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountConflict_FoundWantToLoad"); } }
		public static string TXT_SCRIPTS_AccountConflict_ReplaceAccount { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountConflict_ReplaceAccount"); } }
		public static string TXT_SCRIPTS_AccountConflict_ReplaceStoredProgress { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountConflict_ReplaceStoredProgress"); } }
		public static string TXT_SCRIPTS_AccountName_InvalidName { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountName_InvalidName"); } }
		public static string TXT_SCRIPTS_AccountName_NameContainsProfanity { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountName_NameContainsProfanity"); } }
		public static string TXT_SCRIPTS_AccountName_NameHasInvalid { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountName_NameHasInvalid"); } }
		public static string TXT_SCRIPTS_AccountName_NameTooLong { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountName_NameTooLong"); } }
		public static string TXT_SCRIPTS_AccountName_NameTooShort { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AccountName_NameTooShort"); } }
		public static string TXT_SCRIPTS_AudioManager_Music { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AudioManager_Music"); } }
		public static string TXT_SCRIPTS_AudioManager_Off { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AudioManager_Off"); } }
		public static string TXT_SCRIPTS_AudioManager_On { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AudioManager_On"); } }
		public static string TXT_SCRIPTS_AudioManager_SFX { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_AudioManager_SFX"); } }
		public static string TXT_SCRIPTS_Bytes_Kilobytes { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Bytes_Kilobytes"); } }
		public static string TXT_SCRIPTS_CombatInfo_NoPossibleTargets { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_CombatInfo_NoPossibleTargets"); } }
		public static string TXT_SCRIPTS_DefaultPlayerName { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_DefaultPlayerName"); } }
		public static string TXT_SCRIPTS_Generic_LV { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Generic_LV"); } }
		public static string TXT_SCRIPTS_Generic_UnknownUser { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Generic_UnknownUser"); } }
		public static string TXT_SCRIPTS_HeroCollection_SkillLocked { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_HeroCollection_SkillLocked"); } }
		public static string TXT_SCRIPTS_HeroPicker_UnlocksAt { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_HeroPicker_UnlocksAt"); } }
		public static string TXT_SCRIPTS_Heroes_HeroInfo { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Heroes_HeroInfo"); } }
		public static string TXT_SCRIPTS_LocalNotifications_BrawlEndingSoon { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_BrawlEndingSoon"); } }
		public static string TXT_SCRIPTS_LocalNotifications_BrawlRewardsAvailable { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_BrawlRewardsAvailable"); } }
		public static string TXT_SCRIPTS_LocalNotifications_DailyGoalsTimeIsAlmostUp { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_DailyGoalsTimeIsAlmostUp"); } }
		public static string TXT_SCRIPTS_LocalNotifications_DailyRewardsAvailable { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_DailyRewardsAvailable"); } }
		public static string TXT_SCRIPTS_LocalNotifications_EnergyIsFull { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_EnergyIsFull"); } }
		public static string TXT_SCRIPTS_LocalNotifications_ForgotToClaimDailyGoal { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_ForgotToClaimDailyGoal"); } }
		public static string TXT_SCRIPTS_LocalNotifications_ForgotToSummon { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_ForgotToSummon"); } }
		public static string TXT_SCRIPTS_LocalNotifications_FreeSummonKey { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_FreeSummonKey"); } }
		public static string TXT_SCRIPTS_LocalNotifications_MysteriousLetter { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_MysteriousLetter"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginCaerholme { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginCaerholme"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginFenlands { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginFenlands"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginGeneric { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginGeneric"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginIbrim { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginIbrim"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginSkein { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginSkein"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginStormfurBay { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginStormfurBay"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginTrelis { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginTrelis"); } }
		public static string TXT_SCRIPTS_LocalNotifications_NoLoginTumledowns { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_NoLoginTumledowns"); } }
		public static string TXT_SCRIPTS_LocalNotifications_QuestCompleted { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_LocalNotifications_QuestCompleted"); } }
		public static string TXT_SCRIPTS_MapMissionPanel_Boss { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_MapMissionPanel_Boss"); } }
		public static string TXT_SCRIPTS_PetStatName_Attack { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_Attack"); } }
		public static string TXT_SCRIPTS_PetStatName_Crit { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_Crit"); } }
		public static string TXT_SCRIPTS_PetStatName_CritDamage { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_CritDamage"); } }
		public static string TXT_SCRIPTS_PetStatName_Defense { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_Defense"); } }
		public static string TXT_SCRIPTS_PetStatName_Health { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_Health"); } }
		public static string TXT_SCRIPTS_PetStatName_Skill { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_Skill"); } }
		public static string TXT_SCRIPTS_PetStatName_Speed { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_PetStatName_Speed"); } }
		public static string TXT_SCRIPTS_Pvp_AllChestsClaimed { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Pvp_AllChestsClaimed"); } }
		public static string TXT_SCRIPTS_Pvp_ChestsClaimed { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Pvp_ChestsClaimed"); } }
		public static string TXT_SCRIPTS_Pvp_NoBrawl { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Pvp_NoBrawl"); } }
		public static string TXT_SCRIPTS_RateBox_EpicBossAhead { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_EpicBossAhead"); } }
		public static string TXT_SCRIPTS_RateBox_LetUsKnow { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_LetUsKnow"); } }
		public static string TXT_SCRIPTS_RateBox_LevelTen { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_LevelTen"); } }
		public static string TXT_SCRIPTS_RateBox_LikeDarkMoon { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_LikeDarkMoon"); } }
		public static string TXT_SCRIPTS_RateBox_NotNow { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_NotNow"); } }
		public static string TXT_SCRIPTS_RateBox_RateUs { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_RateUs"); } }
		public static string TXT_SCRIPTS_RateBox_ThanksForPlaying { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_RateBox_ThanksForPlaying"); } }
		public static string TXT_SCRIPTS_Rewards_Resources { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Rewards_Resources"); } }
		public static string TXT_SCRIPTS_Rewards_Summoner { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Rewards_Summoner"); } }
		public static string TXT_SCRIPTS_Rewards_Unlock { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Rewards_Unlock"); } }
		public static string TXT_SCRIPTS_Rewards_XPDescription { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Rewards_XPDescription"); } }
		public static string TXT_SCRIPTS_Rewards_XPResource { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Rewards_XPResource"); } }
		public static string TXT_SCRIPTS_Shop_Buys { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_Buys"); } }
		public static string TXT_SCRIPTS_Shop_EndsIn { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_EndsIn"); } }
		public static string TXT_SCRIPTS_Shop_GoToShop { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_GoToShop"); } }
		public static string TXT_SCRIPTS_Shop_HeroTokensAvailable { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_HeroTokensAvailable"); } }
		public static string TXT_SCRIPTS_Shop_LastChance { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_LastChance"); } }
		public static string TXT_SCRIPTS_Shop_Limit { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_Limit"); } }
		public static string TXT_SCRIPTS_Shop_NotEnough { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Shop_NotEnough"); } }
		public static string TXT_SCRIPTS_SideQuests_HeroesOnQuestsCantBeUsed { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_SideQuests_HeroesOnQuestsCantBeUsed"); } }
		public static string TXT_SCRIPTS_SideQuests_QuestDone { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_SideQuests_QuestDone"); } }
		public static string TXT_SCRIPTS_SideQuests_RefreshQuestsAreYouSure { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_SideQuests_RefreshQuestsAreYouSure"); } }
		public static string TXT_SCRIPTS_Summoner_Summon { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Summoner_Summon"); } }
		public static string TXT_SCRIPTS_Time_Day { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Time_Day"); } }
		public static string TXT_SCRIPTS_Time_Hour { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Time_Hour"); } }
		public static string TXT_SCRIPTS_Time_Minute { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Time_Minute"); } }
		public static string TXT_SCRIPTS_Time_Second { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Time_Second"); } }
		public static string TXT_SCRIPTS_Tutorial_HealNatalia { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Tutorial_HealNatalia"); } }
		public static string TXT_SCRIPTS_Tutorial_UseYourHeal { get { return LocalizationManager.GetTranslation("TXT_SCRIPTS_Tutorial_UseYourHeal"); } }
		public static string TXT_UI_AccountConflict_AccountFound { get { return LocalizationManager.GetTranslation("TXT_UI_AccountConflict_AccountFound"); } }
		public static string TXT_UI_GameName_DarkMoon { get { return LocalizationManager.GetTranslation("TXT_UI_GameName_DarkMoon"); } }
		public static string TXT_UI_Generic_Level { get { return LocalizationManager.GetTranslation("TXT_UI_Generic_Level"); } }
		public static string TXT_UI_Generic_No { get { return LocalizationManager.GetTranslation("TXT_UI_Generic_No"); } }
		public static string TXT_UI_Generic_OKAY { get { return LocalizationManager.GetTranslation("TXT_UI_Generic_OKAY"); } }
		public static string TXT_UI_Generic_Yes { get { return LocalizationManager.GetTranslation("TXT_UI_Generic_Yes"); } }
		public static string TXT_UI_Shop_Coins { get { return LocalizationManager.GetTranslation("TXT_UI_Shop_Coins"); } }
		public static string TXT_UI_Shop_Crowns { get { return LocalizationManager.GetTranslation("TXT_UI_Shop_Crowns"); } }
		public static string TXT_UI_SideQuests_RefreshQuests { get { return LocalizationManager.GetTranslation("TXT_UI_SideQuests_RefreshQuests"); } }
		public static string Tutorial_PROPERTIES_CheckOutProperties { get { return LocalizationManager.GetTranslation("Tutorial_PROPERTIES_CheckOutProperties"); } }
	}
}
