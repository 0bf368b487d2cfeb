/*
 * Shows a popup near the mouse that lists what a crafting entry, or a side quest, gives as reward.
 * OpenTooltip clears the previous rows and reduces each chance item to one quantity. It adds an
 * experience entry when currentSideQuest is set, then DisplayTooltip spawns one row per reward and
 * places and animates the panel. A single instance registers itself in Awake and is reached
 * through Get. Any left click or Escape closes it and clears the side quest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using I2.Loc;

public class RewardTooltip : MonoBehaviour
{
  public class RewardTTItem
  {
    public Item item;
    public int quantity;
    public RewardTTItem(Item item, int quantity)
    {
      this.item = item;
      this.quantity = quantity;
    }
  }
  public ZoopAnimation m_MainPanel;
  private RectTransform m_RectTransform;
  public Transform rewardSpawnPoint;
  public DB.SideQuestDB.SideQuest currentSideQuest;
  private List<RewardTTItem> rewardItems = new List<RewardTTItem>();
  private List<GameObject> currentRewards = new List<GameObject>();
  public void OpenTooltip(List<DB.CraftingDB.QuantityChanceItem> qcItems)
  {
    // Both lists are emptied and old rows destroyed first, so rows from an earlier opening never
    // remain in the layout.
    rewardItems.Clear();
    foreach (GameObject reward in currentRewards)
    {
      if (reward != null)
      {
        UnityEngine.Object.Destroy(reward);
      }
    }
    currentRewards.Clear();
    foreach (DB.CraftingDB.QuantityChanceItem qcItem in qcItems)
    {
      // The shown quantity is the midpoint of the range; Mathf.RoundToInt sends halves to the even
      // integer, so min 1 and max 4 give 2.5, which becomes 2.
      float averageQuantity = (qcItem.minQuantity + qcItem.maxQuantity) / 2f;
      int quantity = Mathf.RoundToInt(averageQuantity);
      rewardItems.Add(new RewardTTItem(qcItem.item, quantity));
    }
    if (currentSideQuest != null)
    {
      // The experience entry is a bare Item with only its category set, paired with the quest's
      // giveExp as the quantity.
      Item expItem = new Item();
      expItem.category = (int)global::ItemCategory.Experience;
      RewardTTItem expReward = new RewardTTItem(expItem, currentSideQuest.giveExp);
      rewardItems.Add(expReward);
    }
    DisplayTooltip();
  }
  private void DisplayTooltip()
  {
    foreach (RewardTTItem rewardItem in rewardItems)
    {
      listItem_PvpMainHorizontalReward listItem = listItem_PvpMainHorizontalReward.InstantiateAsItem(rewardItem.item, rewardItem.quantity);
      currentRewards.Add(listItem.gameObject);
      listItem.transform.SetParent(rewardSpawnPoint, false);
      listItem.transform.localScale = Vector3.one;
      listItem.transform.rotation = Quaternion.identity;
      // Each row gets a fixed preferred size of 80 by 100, so the layout under rewardSpawnPoint
      // sizes rows the same.
      LayoutElement layoutElement = listItem.gameObject.AddComponent<LayoutElement>();
      layoutElement.preferredWidth = 80f;
      layoutElement.preferredHeight = 100f;
    }
    if (m_RectTransform == null)
    {
      m_RectTransform = GetComponent<RectTransform>();
    }
    float canvasScale = Core.Util.GetCanvasScale(m_RectTransform);
    // The panel is activated and the canvases are rebuilt so its rect reflects the new rows before
    // it is measured; it is deactivated again before ZoopEvent(true) runs.
    m_MainPanel.gameObject.SetActive(true);
    Canvas.ForceUpdateCanvases();
    m_MainPanel.gameObject.SetActive(false);
    RectTransform panelRect = m_MainPanel.GetComponent<RectTransform>();
    // All values are in canvas units (mouse divided by canvas scale). X is kept between panel
    // width plus 2 and screen width minus 2, and y between 2 and screen height minus panel height
    // minus 2. For example, with scale 2, mouse x 100 and panel width 200, x becomes 45 and is
    // clamped to 202.
    m_RectTransform.anchoredPosition = new Vector2(
      Mathf.Clamp(Input.mousePosition.x / canvasScale - 5f, panelRect.rect.width + 2f, Screen.width / canvasScale - 2f),
      Mathf.Clamp(Input.mousePosition.y / canvasScale + 5f, 2f, Screen.height / canvasScale - panelRect.rect.height - 2f));
    m_MainPanel.ZoopEvent(true);
  }
  private void Awake()
  {
    s_Singleton = this;
    m_MainPanel.gameObject.SetActive(false);
  }
  private void OnDestroy()
  {
    s_Singleton = null;
  }
  private void Update()
  {
    // Any left click closes the tooltip, including one on the tooltip itself.
    if (Input.GetMouseButtonDown(0) || Input.GetKeyUp(KeyCode.Escape))
    {
      currentSideQuest = null;
      m_MainPanel.ZoopEvent(false);
    }
  }
  private static RewardTooltip s_Singleton = null;
  public static RewardTooltip Get()
  {
    return s_Singleton;
  }
}
