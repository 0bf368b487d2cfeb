/*
 * Builds and runs a map panel that lists a selected battle's possible rewards and lets the player
 * collect them at once for stamina and a quick-loot resource. Setup collects drop tables from
 * BattleDB, CraftingDB and area properties into panels under the scrolling parent and locks the
 * map carousel, and OnDisable destroys those panels and unlocks it. Update tints both cost labels
 * each frame, counts down hero-piece reset timers and shows scroll-edge gradients. ButtonGO leads
 * through WaitForBattleID and PerformQuickLoot to QuickLootRoutine, whose server reply opens the
 * reward sequence screen. When that screen finishes, quests are told of the battle and
 * RewardListItemAnimate rebuilds the list.
 */
using Core;
using DB;
using Debug = UnityEngine.Debug;
using I2.Loc;
using ServerObjects;
using UI.Controllers;
using UI.Models;
using UI.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DB
{
	public class SubMenu_QuickLoot : MonoBehaviour
	{ 
		public GameObject m_QuickLootPopUp;
		public GameObject m_ScrollingPanelParent; //panel filled with reward items
		public Text m_EnergyCost;
		public Text m_TimeScrollCost;
		public GameObject m_GenericItemPanel;
		public GameObject m_HeroPiecePanel;
		public GameObject m_GradientRight;
		public GameObject m_GradientLeft;
		public Button m_ButtonStart;
		public menu_Map m_MenuMap;
		public MapMissionPicker m_MissionPicker;

		private GameObject mChestInstance = null;
		private bool m_Opened;
        public GameObject m_ChestPrefab;
        private List<GameObject> m_HeroPieces = new List<GameObject>();
		private List<GameObject> m_RewardObjects = new List<GameObject>();
		public AnimationCurve m_AnimationCurve;

		//Animation stuff
		private List<RectTransform> m_HeroPieceRewardsItems = new List<RectTransform>();
		private List<listItem_RewardUnit> m_RewardUnits = new List<listItem_RewardUnit>();
		private List<listItem_HeroPiece> m_RewardHeroPieces = new List<listItem_HeroPiece>();
		private List<listItem_GenericItem> m_RewardItems = new List<listItem_GenericItem>();
		private List<listItem_GenericItem> m_RewardPets = new List<listItem_GenericItem>();
		public Transform m_ItemRewardArea;
		private bool skipRewardSequence = false;
		private bool quickLootPressed = false;

		public GameObject m_RewardsBG;
		public GameObject m_TapToClose;
		public GameObject m_OpenedFX;
		/// <summary>
		/// Set by ButtonTapToClose and cleared again at the start of RewardListItemAnimate.
		/// </summary>
		public bool m_close = false;

		/// <summary>
		/// Both costs are cached by Setup and read every frame by Update; until Setup runs they are
		/// zero, so both labels show white.
		/// </summary>
		private int m_QuickCost;
		private int m_StamCost;

		/// <summary>
		/// Reached only from WaitForBattleID after both resource checks pass; BattleInitData is
		/// reset before the server request starts.
		/// </summary>
		public void PerformQuickLoot()
		{
			this.quickLootPressed = true;
			BattleInitData.Reset ();
			this.StartCoroutine(this.QuickLootRoutine());
		}

		public void ButtonHideItem(GameObject obj)
		{
			ZoopAnimation.StartZoop(obj, false);
		}

		/// <summary>
		/// The two panels are templates that Setup clones, so the originals stay hidden. The reward
		/// area and opened effect are moved under the village fx camera and given fixed local
		/// poses, so they render in that camera's space.
		/// </summary>
		public void Start()
		{
			m_GenericItemPanel.SetActive(false);
			m_HeroPiecePanel.SetActive(false);
			m_RewardsBG.SetActive(false);

			// Keeping the world pose here has no lasting effect, because the local position,
			// rotation and scale are overwritten right after.
			m_ItemRewardArea.SetParent(VillageManager.Instance.fxCamera.transform, true);
			Util.SetLayer(m_ItemRewardArea.gameObject, "fx");
			m_ItemRewardArea.GetComponent<RectTransform> ().localPosition = new Vector3 (0.0f, 2.0f, 100.0f);
			m_ItemRewardArea.GetComponent<RectTransform> ().localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
			m_ItemRewardArea.GetComponent<RectTransform> ().localScale = new Vector3 (0.1f, 0.1f, 0.1f);
			m_OpenedFX.transform.SetParent(VillageManager.Instance.fxCamera.transform, false);
			Util.SetLayer(m_OpenedFX.gameObject, "fx");
			m_OpenedFX.transform.localPosition = new Vector3(0.0f, -8.0f, 65.0f);
			m_OpenedFX.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
			m_OpenedFX.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}

		/// <summary>
		/// Expects m_MenuMap.GetBattleID() to name the battle already; it is not checked here. The
		/// carousel stays locked until OnDisable unlocks it.
		/// </summary>
		public void Setup()
		{
			m_MenuMap.m_CarouselReady = false;
			m_MenuMap.m_LocationCarousel.Lock();
			BattleDB.BattleRewardObj battleRewards = BattleDB.GetBattleRewards(m_MenuMap.GetBattleID());
			List<CraftingDB.QuantityChanceItem> allRewards = CraftingDB.FlattenCraftQC(battleRewards.heroPieceCraftingID);
			foreach(CraftingDB.QuantityChanceItem item in allRewards)
			{
				// Only the hero-piece table is scaled by the battle's drop percent, for example
				// chance 0.5 with heroPieceDropPct 0.2 becomes 0.1; the tables from craftingID2
				// and craftingID3 keep their own chances.
				item.chance = (item.chance*battleRewards.heroPieceDropPct);
			}
			allRewards.AddRange(CraftingDB.FlattenCraftQC(battleRewards.craftingID2));
			allRewards.AddRange(CraftingDB.FlattenCraftQC(battleRewards.craftingID3));
			
			//PETS!
			List<string> petRarities = new List<string>();
			// Takes four rarity names, from indices 1 to 4; index 0 is left out.
			for (int i = 1; i < 5; i++)
			{
				petRarities.Add(GSCharacter.rarityNames[i]);
			}
			//Reverse rarity list so we start with the most rare so its ontop in carousel
			int area = m_MenuMap.GetBattleID () / 10;
			petRarities.Reverse ();
			foreach (string rare in petRarities)
			{
				float tempValue = GSProperties.ByIdAsFloat("area rewards pets " + area.ToString() + " " + rare);
				// The configured value only switches this rarity on or off; the value itself is
				// not used as a chance, and the same holds for gems, keys and potions below.
				if (tempValue > 0.0f)
				{
					int itemIDStart = GSProperties.ByIdAsInt("area rewards pets " + area.ToString() + " item id start") * 10;
					// For example an item id start of 5 and a rarity number of 3 give item 53.
					int petItemID = itemIDStart + GSCharacter.rarityNumberForName(rare);
					List<CraftingDB.QuantityChanceItem> tempPets = CraftingDB.FlattenItemQC(petItemID);
					allRewards.AddRange(tempPets);
				}
			}
			//Gems
			List<string> gems = new List<string>(){"dark","gaea","mirror","elemental","wyld"};
			foreach(string gem in gems)
			{
				float tempValue = GSProperties.ByIdAsFloat("area rewards gems " + area.ToString() + " " + gem);
				if (tempValue > 0.0f)
				{
					int gemItemID = GSProperties.ByIdAsInt("area rewards gems " + area.ToString() + " " + gem + " itemID");
					List<CraftingDB.QuantityChanceItem> tempGems = CraftingDB.FlattenItemQC(gemItemID);
					allRewards.AddRange(tempGems);
				}
			}
			//Keys
			List<string> vaultKeys = new List<string>(){"golden","silver","basic"};
			// Paired with vaultKeys by index, so both lists must stay in the same order and
			// length.
			List<int> vaultKeyIds = new List<int>(){ 202, 204, 201 };
			for (int i = 0; i < vaultKeys.Count; i++)
			{
				float tempChance = GSProperties.ByIdAsFloat("area rewards keys " + area.ToString() + " " + vaultKeys[i]);
				if (tempChance > 0.0f)
				{
					List<CraftingDB.QuantityChanceItem> tempKeys = CraftingDB.FlattenItemQC(vaultKeyIds[i]);
					allRewards.AddRange(tempKeys);
				}
			}
			//Potions
			float tempPotion = GSProperties.ByIdAsFloat("area rewards potions " + area.ToString() + " all");
			if (tempPotion > 0.0f)
			{
				int potionItemID = GSProperties.ByIdAsInt("area rewards potions " + area.ToString() + " all itemID");
				List<CraftingDB.QuantityChanceItem> tempPotions= CraftingDB.FlattenItemQC(potionItemID);
				allRewards.AddRange(tempPotions);
			}

			int battleRewardType = battleRewards.currencyType;
			// The currency panel is always added first, ahead of every drop, and shows the
			// battle's min to max currency range.
			GameObject generic = GameObject.Instantiate(m_GenericItemPanel);
			generic.gameObject.transform.SetParent(m_ScrollingPanelParent.transform, false);
			generic.gameObject.SetActive(true);
			generic.GetComponent<listItem_GenericItem>().SetupCurrency(battleRewardType, battleRewards.minCurrency, battleRewards.maxCurrency, false, true);

			foreach (CraftingDB.QuantityChanceItem drop in allRewards)
			{
				// Entries with zero chance are never shown. A hero piece gets a
				// reset timer; the other branches build the same generic panel.
				if (ItemDB.GetItem(drop.item.ID).category == (int)ItemCategory.HeroPiece && drop.chance > 0.0f)
				{
					bool resetTime = false;
					int timestamp = BattleDB.GetBattlePieceResetTime(m_MenuMap.GetBattleID());
					// With no positive reset timestamp, the piece is shown without a timer and
					// with seconds of -1.
					float seconds = -1;
					if (timestamp > 0)
					{
						resetTime = true;
						seconds = DBTimeHelper.SecondsUntilTimestamp(timestamp);
					}

					GameObject tempObject = GameObject.Instantiate(m_HeroPiecePanel);
					tempObject.gameObject.transform.SetParent(m_ScrollingPanelParent.transform, false);
					tempObject.gameObject.SetActive(true);
					string quantity = string.Empty;
					// Equal bounds give a label like "x3"; otherwise a range such as "2-5".
					if (drop.minQuantity == drop.maxQuantity)
					{
						quantity = "x" + drop.minQuantity; ;
					}
					else
					{
						quantity = drop.minQuantity + "-" + drop.maxQuantity;
					}
					tempObject.GetComponent<listItem_HeroPiece>().Setup(drop.item, quantity, resetTime, seconds, true, true);
					// Only hero-piece panels are tracked, because Update refreshes their reset
					// timers.
					m_HeroPieces.Add(tempObject);

				}
				else if (ItemDB.GetItem(drop.item.ID).category == (int)ItemCategory.Pet && drop.chance > 0.0f)
				{
					GameObject tempObject = GameObject.Instantiate(m_GenericItemPanel);
					tempObject.gameObject.transform.SetParent(m_ScrollingPanelParent.transform, false);
					tempObject.gameObject.SetActive(true);
					tempObject.GetComponent<listItem_GenericItem>().Setup(drop.item, drop.minQuantity, drop.maxQuantity, false, true);

				}
				else if (ItemDB.GetItem(drop.item.ID).category == (int)ItemCategory.GuildPermissions && drop.chance > 0.0f)
				{
					GameObject tempObject = GameObject.Instantiate(m_GenericItemPanel);
					tempObject.gameObject.transform.SetParent(m_ScrollingPanelParent.transform, false);
					tempObject.gameObject.SetActive(true);
					tempObject.GetComponent<listItem_GenericItem>().Setup(drop.item, drop.minQuantity, drop.maxQuantity, false, true);

				}
				else if (drop.chance > 0.0f)
				{
					GameObject tempObject = GameObject.Instantiate(m_GenericItemPanel);
					tempObject.gameObject.transform.SetParent(m_ScrollingPanelParent.transform, false);
					tempObject.gameObject.SetActive(true);
					tempObject.GetComponent<listItem_GenericItem>().Setup(drop.item, drop.minQuantity, drop.maxQuantity, false, true);

				}
			}

			// Cached for Update's affordability tint and shown on the cost labels.
			m_QuickCost = BattleDB.GetQuickLootCost(m_MenuMap.GetBattleID());
			m_StamCost = BattleDB.GetBattleStaminaCost(m_MenuMap.GetBattleID());
			m_TimeScrollCost.text = m_QuickCost.ToString();
			m_EnergyCost.text = m_StamCost.ToString();
		}

		public void ButtonGO()
		{
			m_ButtonStart.interactable = false;
			StartCoroutine(WaitForBattleID());	
		}

		/// <summary>
		/// Undoes Setup: clears the drop panels and the hero-piece list and unlocks the carousel.
		/// </summary>
		void OnDisable()
		{
			foreach (Transform child in m_ScrollingPanelParent.transform) Destroy(child.gameObject);
			// Destroy only takes effect at the end of the frame, so detaching empties the parent
			// at once.
			m_ScrollingPanelParent.transform.DetachChildren();
			m_HeroPieces.Clear();
			m_MenuMap.m_LocationCarousel.Unlock();
			m_MenuMap.m_CarouselReady = true;
		}

		void Update()
		{
			// White when the player can afford the cost, for example stamina 5 against a cost of
			// 5; otherwise the out-of-resources colour.
			if (Singleton<StaminaManager>.Instance.GetStamina() >= m_StamCost)
			{
				m_EnergyCost.color = Color.white;
			}
			else
			{
				m_EnergyCost.color = ColorConstants.outOfResources;
			}

			if (Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina() >= m_QuickCost)
			{
				m_TimeScrollCost.color = Color.white;
			}
			else
			{
				m_TimeScrollCost.color = ColorConstants.outOfResources;
			}
			// Timers are only refreshed while the battle has a positive reset timestamp.
			int battlePieceResetTime = BattleDB.GetBattlePieceResetTime(m_MenuMap.GetBattleID());
			if(battlePieceResetTime > 0)
			{
				foreach (GameObject go in m_HeroPieces)
				{
					listItem_HeroPiece heroPiece = go.GetComponent<listItem_HeroPiece>();
					if (heroPiece.m_ResetTimer != null)
					{
						// While time remains, the label is recomputed from the timestamp. Once
						// m_ResetTime reaches zero or below, it is no longer recomputed, and the
						// reset panel is hidden and the greyscale removed.
						if (heroPiece.m_ResetTime > 0)
						{
							heroPiece.m_ResetTime = DBTimeHelper.SecondsUntilTimestamp(battlePieceResetTime);
							heroPiece.m_ResetTimer.text = TimeStringConverter.SecToString((int)heroPiece.m_ResetTime, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
						}
						else
						{
							heroPiece.m_LootResetPanel.SetActive(false);
							heroPiece.m_Desaturater.SetGreyscaled(false);
						}

					}
				}
			}
			// The ScrollRect is looked up two levels above the scrolling parent; if it is not
			// there, the gradients are left as they are.
			ScrollRect parentScrollRect = m_ScrollingPanelParent.transform.parent.parent.GetComponent<ScrollRect>();
			if (parentScrollRect != null)
			{
				// Content narrower than the viewport cannot scroll, so both edges hide. Otherwise
				// the left gradient shows once scrolled past the start, and the right one until
				// the end is reached.
				if (parentScrollRect.viewport.rect.width > parentScrollRect.content.rect.width)
				{
					m_GradientLeft.SetActive(false);
					m_GradientRight.SetActive(false);
				}
				else 
				{
					m_GradientLeft.gameObject.SetActive(parentScrollRect.normalizedPosition.x > Util.SUPER_LOW_PRECISION_EPSILON);
					m_GradientRight.SetActive(parentScrollRect.normalizedPosition.x < 1 - Util.SUPER_LOW_PRECISION_EPSILON);
				}
			}
		}

		private bool OpenChest()
		{
			m_Opened = true;
			Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_battlechest_open");
			m_ItemRewardArea.gameObject.SetActive (true);
			if (mChestInstance != null)
			{
				Animator[] anims = mChestInstance.GetComponentsInChildren<Animator>();
				foreach (Animator anim in anims)
				{
					if (anim != null)
						anim.SetBool("death", true);
				}

				return true;
			}
			return true;
		}

		public void ButtonTapToClose()
		{
			m_close = true;
		}

		/// <summary>
		/// Polls every frame until a battle is selected. Stamina is checked before the quick-loot
		/// resource, and on either failure the start button is enabled again. On success it stays
		/// disabled until RewardListItemAnimate enables it.
		/// </summary>
		IEnumerator WaitForBattleID()
		{
			yield return new WaitUntil(() => m_MenuMap.GetBattleID() > 0);
			int quickCost = BattleDB.GetQuickLootCost(m_MenuMap.GetBattleID());
			int stamCost = BattleDB.GetBattleStaminaCost(m_MenuMap.GetBattleID());

			if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.staminaPVE, stamCost, true))
			{
				m_ButtonStart.interactable = true;
				yield break;
			}
			if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.kitsune, quickCost, true))
			{
				m_ButtonStart.interactable = true;
				yield break;
			}
			PerformQuickLoot();
			yield return null;
		}

		/// <summary>
		/// The coroutine ends after one frame; all the work runs later in the server callback, so
		/// nothing here waits for the reply.
		/// </summary>
		IEnumerator QuickLootRoutine()
		{

			ServerManager.Instance.SendMSG_quickLoot(m_MenuMap.GetBattleID(), (ServerObj_Response response) =>
			{
				int stamCost = BattleDB.GetBattleStaminaCost(m_MenuMap.GetBattleID());
				Singleton<AnalyticsManager>.Instance.DoBattleStart(response, "quick_loot", "pve", m_MenuMap.GetBattleID(), new List<int>(), stamCost);
				Singleton<AnalyticsManager>.Instance.DoBattleEnd(response,true, "quick_loot", m_MenuMap.GetBattleID());
				VillageManager.Instance.OpenMenuAsync<RewardSequenceScreen> (VillageManager.MenuType.Menu_RewardSequence, (RewardSequenceScreen menu) => {
					menu.Setup (response, RewardSequenceScreen.Skintype.Treasure, () => {

						// When the reward sequence finishes, items under the reward area are made
						// fully transparent; children without a UITintable are skipped.
						foreach(Transform child in m_ItemRewardArea)
						{
							UITintable uiTintable = child.GetComponent<UITintable>();
							if(uiTintable == null)
							{
								continue;
							}
							uiTintable.SetAlpha(0.0f);
						}

						//Need to unlock quests for xp!
						Dictionary<int, List<Character>> battleReport = BattleDB.GetBattleEnemies ( m_MenuMap.GetBattleID());

						List<Character> theCharacters = new List<Character>();
						// Reads dictionary keys 1 through Count in order and flattens each group's
						// enemies into one list.
						for(int j = 1; j <= battleReport.Count; j++)
						{
							foreach(Character enemy in battleReport[j])
							{
								theCharacters.Add(enemy);
							}
						}
						QuestManager.Instance.BattleComplete(true,false,theCharacters);
						this.StartCoroutine(this.RewardListItemAnimate());
					});
				});
			});

			yield return null;
		}

		/// <summary>
		/// Resets the popup after a quick loot: clears the drop list, rebuilds it for the current
		/// battle and enables the start button again.
		/// </summary>
		IEnumerator RewardListItemAnimate()
		{
			m_TapToClose.SetActive (true);
			m_close = false;
			m_TapToClose.SetActive (false);
			m_QuickLootPopUp.SetActive(true);
			// Old panels must be detached before Setup adds new ones, otherwise the list shows
			// each drop twice; detached, they are destroyed.
			foreach (Transform child in m_ScrollingPanelParent.transform) Destroy(child.gameObject);
			m_ScrollingPanelParent.transform.DetachChildren();
			m_HeroPieces.Clear();
			Setup();
			m_ButtonStart.interactable = true;
			m_ItemRewardArea.DetachChildren();
			m_ItemRewardArea.gameObject.SetActive(false);
			m_HeroPieceRewardsItems.Clear();
			yield return null;
			// The rewards background is hidden only after a one-frame yield.
			m_RewardsBG.SetActive(false);
		}
	}

}
