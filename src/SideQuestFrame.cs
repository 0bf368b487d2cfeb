/*
 * Drives one side-quest slot in a menu, showing one of five panels from the user's level and the
 * quest record's collected, complete and won flags. Button presses go to callbacks set by the
 * owning menu. Initialize picks the panel, and only the in-progress case clears stopUpdate, so
 * only then does Update refresh the countdown, progress bar and hurry cost. When the time reaches
 * zero, a single completion request goes to the server and success is reported through progressCb.
 * slotNumber must be set before Initialize, because the unlock feature name and the difficulty
 * lookup both use it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using I2.Loc;
using ServerObjects;
using System.Linq;
using DarkTonic.MasterAudio;
public class SideQuestFrame : MonoBehaviour
{
  public UserSideQuest currentUserSideQuest;
  public string difficulty;
  public GameObject inProgress;
  public GameObject failed;
  public GameObject ready;
  public GameObject empty;
  public GameObject locked;
  public MapHeroPanel[] slotHero;
  public Text questTitleText;
  public Text speedUpCostText;
  public float cost;
  public Text timeLeftText;
  public Text levelUnlockText;
  public SpriteSwapper backgroundImage;
  public SpriteSwapper chestImage;
  public Image progressBarImage;
  public Button speedUpButton;
  public Button failedButton;
  public Button openChestButton;
  public Button pickQuestButton;
  public Button progressBarButton;
  public Button rewardChestButton;
  public float secondsRemaining;
  public float duration;
  private bool stopUpdate;
  public Action<int> pickQuestButtonCb;
  public Action<UserSideQuest> failButtonCb;
  public Action<int> speedUpButtonCb;
  public Action<UserSideQuest, string> openChestButtonCb;
  public Action<bool, bool> progressCb;
  /// <summary>
  /// Keys are area names with spaces removed; GetBackground returns null for an area not listed.
  /// </summary>
  public Dictionary<string, string> backgrounds = new Dictionary<string, string>{ { "Caerholme", "QuestBg_Caerholme" }, { "DesertofFangs", "QuestBg_DesertOfFangs" }, { "Fenlands", "QuestBg_Fenlands" }, { "HowlingPeaks", "QuestBg_HowlingPeaks" }, { "Ibrim", "QuestBg_Ibrim" }, { "Skein", "QuestBg_Skein" }, { "Solumnia", "QuestBg_Solumnia" }, { "StormfurBay", "QuestBg_StormfurBay" }, { "Trelis", "QuestBg_Trelis" }, { "Tumbledowns", "QuestBg_Tumbledowns" }, { "Underroads", "QuestBg_Underroads" } };
  public int tutorialFixedcost = -1;
  public CanvasGroup canvasGroup;
  private static Dictionary<string, int> emq;
  /// <summary>
  /// Zero-based slot index; the unlock feature uses slotNumber + 1, so slot 0 checks "side quest
  /// slot 1".
  /// </summary>
  public int slotNumber = -1;
  public void Initialize(UserSideQuest userSideQuest)
  {
    currentUserSideQuest = userSideQuest;
    // Every state stops the countdown, and only the in-progress branch turns it back on.
    stopUpdate = true;
    int unlockLevel = GSLevelUnlock.ByFeature("side quest slot " + (slotNumber + 1));
    // The level check comes first, so a locked slot shows as locked even if it holds a quest.
    if (BlitzHelper.currentUser.GetLevel() < unlockLevel)
    {
      SetState(false, false, false, false, true);
      LocUtil.AssignText(levelUnlockText, ScriptLocalization.TXT_UI_Generic_Level + " " + unlockLevel);
      backgroundImage.gameObject.SetActive(false);
    }
    else if (userSideQuest == null)
    {
      SetState(true, false, false, false, false);
      backgroundImage.gameObject.SetActive(false);
    }
    else if (userSideQuest.collected == 1)
    {
      SetState(true, false, false, false, false);
      backgroundImage.gameObject.SetActive(false);
    }
    else if (userSideQuest.won == 0 && userSideQuest.complete == 0)
    {
      SetState(false, true, false, false, false);
      DB.SideQuestDB.SideQuest sideQuest = DB.SideQuestDB.GetSideQuestById(userSideQuest.sideQuestID);
      // Duration is stored in hours and converted to seconds, so 2 becomes 7200.
      duration = sideQuest.duration * 60f * 60f;
      string areaName = sideQuest.area.Replace(" ", string.Empty);
      backgroundImage.SetSprite(GetBackground(areaName), false);
      backgroundImage.gameObject.SetActive(true);
      questTitleText.text = sideQuest.localizedName;
      secondsRemaining = userSideQuest.endTS - DBTimeHelper.GetCurrentDBTimestamp();
      // With 1800 of 7200 seconds left, the bar fills to 0.75.
      progressBarImage.fillAmount = 1f - secondsRemaining / duration;
      stopUpdate = false;
      SetCostText();
      SetInProgressHeroes();
    }
    else if (userSideQuest.complete == 1 && userSideQuest.won == 0)
    {
      DB.SideQuestDB.SideQuest sideQuest = DB.SideQuestDB.GetSideQuestById(userSideQuest.sideQuestID);
      SetState(false, false, true, false, false);
      string areaName = sideQuest.area.Replace(" ", string.Empty);
      backgroundImage.SetSprite(GetBackground(areaName), false);
      backgroundImage.gameObject.SetActive(true);
      secondsRemaining = 0f;
    }
    else if (userSideQuest.complete == 1 && userSideQuest.won == 1)
    {
      SetState(false, false, false, true, false);
      backgroundImage.gameObject.SetActive(false);
      SetDifficultyChest();
      secondsRemaining = 0f;
    }
  }
  public void SetState(bool _empty, bool _inprogress, bool _failed, bool _ready, bool _locked)
  {
    empty.SetActive(_empty);
    inProgress.SetActive(_inprogress);
    failed.SetActive(_failed);
    ready.SetActive(_ready);
    locked.SetActive(_locked);
  }
  private string GetBackground(string areaName)
  {
    if (backgrounds.ContainsKey(areaName))
    {
      return backgrounds[areaName];
    }
    return null;
  }
  private void SetInProgressHeroes()
  {
    Debug.Log("SetinProgressHeroes()", null);
    if (currentUserSideQuest.units != null)
    {
      Debug.Log("userSideQuest.units.length = " + currentUserSideQuest.units.Length, null);
      // Slots after the last filled index, up to index 5, are hidden, so slotHero needs at least
      // six entries; with an empty units array, slot 0 is left as it was.
      int lastSlot = 0;
      for (int i = 0; i < currentUserSideQuest.units.Length; i++)
      {
        Debug.Log("inside i = " + i, null);
        lastSlot = i;
        // Entries in units are keys into the user's unit collection.
        Character character = BlitzHelper.currentUser.units[currentUserSideQuest.units[i]];
        int classID = -1;
        float power = 0f;
        if (character != null)
        {
          classID = character.classID;
          power = character.power;
        }
        else
        {
          Debug.Log("Character not found! SetInProgressHeroes()", null);
        }
        slotHero[i].gameObject.SetActive(true);
        slotHero[i].SimpleSetUp(classID, power, false);
        // Power and rarity are hidden on in-progress portraits.
        slotHero[i].m_HeroPower.transform.parent.gameObject.SetActive(false);
        slotHero[i].m_CharacterPortrait.m_RarityImage.gameObject.SetActive(false);
      }
      for (int i = lastSlot + 1; i < 6; i++)
      {
        slotHero[i].gameObject.SetActive(false);
      }
    }
    else
    {
      print("userSideQuest units is null!");
    }
  }
  private void UpdateTimeRemaining()
  {
    if (currentUserSideQuest == null)
    {
      return;
    }
    // Remaining time is recomputed from the server-side timestamp every frame rather than counted
    // down locally.
    secondsRemaining = currentUserSideQuest.endTS - DBTimeHelper.GetCurrentDBTimestamp();
    progressBarImage.fillAmount = 1f - secondsRemaining / duration;
    if (secondsRemaining > 0f)
    {
      timeLeftText.text = TimeStringConverter.SecToString((int)secondsRemaining, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
      SetCostText();
    }
    else
    {
      // stopUpdate is set before sending so Update does not send the request again each frame
      // while waiting for the reply.
      stopUpdate = true;
      ServerManager.Instance.SendMSG_completeSideQuest(currentUserSideQuest.ID, (ServerObj_Response resp) =>
      {
        if (resp != null)
        {
          if (resp.success)
          {
            Debug.Log("Success completequest!", null);
            if (progressCb != null)
            {
              progressCb(true, true);
            }
            if (resp.sideQuests != null)
            {
              // Analytics receives the returned record whose ID matches this quest, or null if
              // none matches.
              Singleton<AnalyticsManager>.Instance.DoSideQuestEnd(resp.sideQuests.FirstOrDefault(x => x.ID == currentUserSideQuest.ID));
            }
          }
          else
          {
            Debug.Log("ERROR completequest!", null);
          }
        }
      });
    }
  }
  private void Update()
  {
    if (!stopUpdate)
    {
      UpdateTimeRemaining();
    }
  }
  public void SpeedUpClicked()
  {
    Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
    if (speedUpButtonCb != null)
    {
      // The callback is skipped when UserHasResources reports too little gold for the cost
      // truncated to an int.
      if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.gold, (int)cost, true))
      {
        return;
      }
      speedUpButtonCb(currentUserSideQuest.ID);
    }
  }
  public void FailedClicked()
  {
    Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
    if (failButtonCb != null)
    {
      failButtonCb(currentUserSideQuest);
    }
  }
  public void PickQuestClicked()
  {
    Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
    if (pickQuestButtonCb != null)
    {
      pickQuestButtonCb(slotNumber);
    }
  }
  public void OpenChestClicked()
  {
    Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
    if (openChestButtonCb != null)
    {
      // Difficulty comes from the menu's per-slot table, indexed by slotNumber.
      openChestButtonCb(currentUserSideQuest, menu_SideQuests.slotDifficulty[slotNumber]);
    }
  }
  public void RewardChestClicked()
  {
    DB.SideQuestDB.SideQuest sideQuest = DB.SideQuestDB.GetSideQuestById(currentUserSideQuest.sideQuestID);
    menu_SideQuests.RewardChestClicked(sideQuest);
  }
  public void SetCostText()
  {
    // A non-negative tutorial cost overrides the computed one; otherwise the hurry cost from the
    // remaining seconds is floored at 1. It is shown rounded up, so 3.2 displays as 4.
    if (tutorialFixedcost >= 0)
    {
      cost = tutorialFixedcost;
    }
    else
    {
      cost = SideQuestManager.sideQuestHurryCost(secondsRemaining);
      if (cost <= 1f)
      {
        cost = 1f;
      }
    }
    int roundedCost = Mathf.CeilToInt(cost);
    speedUpCostText.text = roundedCost.ToString();
    // The color check compares the unrounded cost with the hard-currency balance.
    if (cost > CurrencyManager.getCurrency(CurrencyManager.HARD_CURRENCY_TYPE))
    {
      speedUpCostText.color = ColorConstants.outOfResources;
    }
    else
    {
      speedUpCostText.color = Color.white;
    }
  }
  public void SetDifficultyChest()
  {
    Debug.Log("SideQuestFrame " + menu_SideQuests.slotDifficulty[slotNumber], null);
    // Any difficulty other than "Hard" or "Medium" gets the default chest sprite.
    switch (menu_SideQuests.slotDifficulty[slotNumber])
    {
      case "Hard":
        chestImage.SetSprite("Chest_Corbie_Hard", false);
        break;
      case "Medium":
        chestImage.SetSprite("Chest_Corbie_Medium", false);
        break;
      default:
        chestImage.SetSprite("Chest_Corbie", false);
        break;
    }
  }
}
