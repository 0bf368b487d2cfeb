/*
 * Shows the final standings of one Brawl and presents its rewards. Setup fills the league header,
 * the trophy count and a scroll list of all participants, finds the current user's position,
 * reports it to QuestManager and scrolls to it; given a null brawl, it only calls onClose.
 * Collecting disables the button and plays the chest animation. PlayRewardSequence opens the
 * reward screen asynchronously, and StartRewardSequence builds a local response from the tier's
 * reward table. ButtonClose deactivates the object, and OnDisable then runs onClose once and
 * restores the top bar.
 */
using System;
using System.Collections.Generic;
using DB;
using I2.Loc;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class subMenu_TournamentEnd : MonoBehaviour
{
    [SerializeField]
    private Text txtLeageName;

    [SerializeField]
    private Text txtLeagueTimeRange;

    [SerializeField]
    private ScrollBox2 scrollBox;

    public Button collectRewardsButton;
    public GameObject leaderboardUserPrefab;

    public SpriteSwapper leagueHeader;
    public Text rankNumberText;
    public SpriteSwapper rankImage;
    public Text trophyCountText;

    public UIAnimationSequence chestAnimationSequence;

    /// <summary>
    /// Run once by OnDisable and then cleared, so later disables do not call it again.
    /// </summary>
    private Action onClose;

    private Brawl brawl;

    /// <summary>
    /// Zero-based position of the current user in brawl.users; it drives the shown rank, the quest
    /// report, the scroll target and the reward tier.
    /// </summary>
    private int playerIndex;

    /// <summary>
    /// With no brawl it calls onClose at once and returns without activating the screen, so the
    /// caller's flow continues.
    /// </summary>
    public void Setup(Brawl brawl = null, Action onClose = null)
    {
        if (brawl == null)
        {
            if (onClose != null)
            {
                onClose();
            }

            return;
        }

        this.collectRewardsButton.interactable = true;

        // Hides every top bar section while this screen is open; OnDisable shows only the third
        // one again.
        VillageManager.Instance.SetTopVisible(false, false, false, false, false, false, false, false);
        this.onClose = onClose;
        this.brawl = brawl;

        PvpDB.pvpTier tier = PvpDB.GetPVPTier(brawl.tier);

        txtLeageName.text = tier.localizedName;

        DateTime startTime = new DateTime(0, DateTimeKind.Local);
        DateTime endTime = new DateTime(0, DateTimeKind.Local);

        double startSeconds = Convert.ToDouble(brawl.start);
        double endSeconds = Convert.ToDouble(brawl.end);

        TimeSpan startSpan = TimeSpan.FromSeconds(startSeconds);
        TimeSpan endsSpan = TimeSpan.FromSeconds(endSeconds);

        startTime = startTime.Add(startSpan);
        endTime = endTime.Add(endsSpan);

        base.gameObject.SetActive(true);

        this.leagueHeader.SetSprite(PvpDB.GetLeagueAccountBanner(brawl.tier));
        this.rankImage.SetSprite(PvpDB.GetLeagueAccountIcon(brawl.tier));
        this.trophyCountText.text = BlitzHelper.currentUser.pvpTrophies.ToString("N0");

        int myid = 0;
        this.scrollBox.Clear();
        var entries = new List<LeaderboardUserDataEnd>(this.brawl.users.Count);


        // playerIndex stays 0 if the current user is not in the list. The shown rank is index + 1,
        // and that rank also picks the reward tier.
        this.playerIndex = 0;
        for (int i = 0; i < this.brawl.users.Count; i++)
        {
            if (BlitzHelper.currentUser.ID == this.brawl.users[i].userID)
            {
                myid = BlitzHelper.currentUser.ID;
            }

            LeaderboardUserDataEnd leaderboardUserData = new LeaderboardUserDataEnd();
            leaderboardUserData.user = this.brawl.users[i];
            leaderboardUserData.tier = this.brawl.tier;
            // Each row gets its zero-based list position along with the user and tier.
            leaderboardUserData.index = i;

            if (brawl.users[i].userID == BlitzHelper.currentUser.ID)
            {
                this.playerIndex = i;
            }


            entries.Add(leaderboardUserData);
        }

        // The shown rank is one-based, so the third entry (index 2) shows "3".
        this.rankNumberText.text = (this.playerIndex + 1).ToString();

        // The quest system receives the zero-based index, not the displayed rank.
        QuestManager.Instance.BrawlEnded(this.playerIndex);

        this.scrollBox.AddItems<LeaderboardUserDataEnd>(entries, this.leaderboardUserPrefab);

        scrollBox.ScrollToIndex(this.playerIndex);
    }

    /// <summary>
    /// The button is disabled first so that repeated taps cannot replay the chest animation.
    /// </summary>
    public void ButtonCollectRewards()
    {
        this.collectRewardsButton.interactable = false;
        this.chestAnimationSequence.Play();
    }

    public void PlayRewardSequence()
    {
        VillageManager.Instance.OpenMenuAsync<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, this.StartRewardSequence);
    }

    /// <summary>
    /// Builds a client-side response from the reward table so the reward screen can show it. Every
    /// tier whose rankMin to rankMax range holds the rank shown (playerIndex + 1) adds its rewards, and
    /// overlapping tiers add to each other.
    /// </summary>
    private void StartRewardSequence(RewardSequenceScreen rewardSequenceScreen)
    {
        ServerObj_Response fakeServerResponse = new ServerObj_Response();

        List<PvpDB.pvpTournyReward> pvpTournyRewards = DB.PvpDB.GetTournamentRewards(this.brawl.tier);


        if (pvpTournyRewards != null)
        {
            for (int i = 0; i < pvpTournyRewards.Count; i++)
            {
                // Both bounds are inclusive: playerIndex 4 is rank 5 and matches both a 4–10 tier
                // and a 5–5 tier, and both add their rewards.
                if (playerIndex + 1 >= pvpTournyRewards[i].rankMin && playerIndex + 1 <= pvpTournyRewards[i].rankMax)
                {
                    for (int j = 0; j < pvpTournyRewards[i].rewards.Length; j++)
                    {
                        Item item = DB.ItemDB.GetItem(pvpTournyRewards[i].rewards[j].itemID);
                        // Packs are expanded into their contents so each item is shown
                        // separately.
                        if (item.category == (int)global::ItemCategory.Pack)
                        {
                            // Each flattened pack item is added once, as a separate entry.
                            List<Item> packItems = DB.CraftingDB.FlattenPack(item.ID);

                            for (int k = 0; k < packItems.Count; k++)
                            {
                                this.AddItemToFakeResponse(packItems[k], fakeServerResponse);
                            }
                        }
                        else
                        {
                            this.AddItemToFakeResponse(item, fakeServerResponse);
                        }
                    }
                }
            }
        }

        // ButtonClose is passed as the finish callback, so closing the reward screen deactivates
        // this one and triggers OnDisable.
        Singleton<LoadingManager>.Instance.HideSmallLoad();

        rewardSequenceScreen.Setup(fakeServerResponse, RewardSequenceScreen.Skintype.PVP, this.ButtonClose);
    }

    public void ButtonClose()
    {
        base.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        if (this.onClose != null)
        {
            this.onClose();
            this.onClose = null;
        }

        VillageManager.Instance.SetTopVisible(false, false, true, false, false, false, false, false);
    }

    /// <summary>
    /// Currency goes into curAdded with its amount and type from ItemDB; every other category,
    /// including the listed numbers, goes into itemsAdded with quantity 1. Each array is created
    /// empty when null and rebuilt through a List on every call, so the same item added twice gives
    /// two entries.
    /// </summary>
    private void AddItemToFakeResponse(Item item, ServerObj_Response response)
    {
        switch (item.category)
        {
            case (int)global::ItemCategory.Currency:
                if (response.curAdded == null)
                {
                    response.curAdded = new currAddedObj[0];
                }
                List<currAddedObj> currAddedObjs = new List<currAddedObj>(response.curAdded);
                currAddedObj curAddedObject = new currAddedObj(ItemDB.CurrencyAmount(item.ID), ItemDB.CurrencyType(item.ID));
                currAddedObjs.Add(curAddedObject);
                response.curAdded = currAddedObjs.ToArray();
                break;
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 11:
            case 12:
            case 13:
            default:
                if (response.itemsAdded == null)
                {
                    response.itemsAdded = new itemsAddedObj[0];
                }
                List<itemsAddedObj> itemsAddedObjs = new List<itemsAddedObj>(response.itemsAdded);
                itemsAddedObj itemObj = new itemsAddedObj(item.ID, 1);
                itemsAddedObjs.Add(itemObj);
                response.itemsAdded = itemsAddedObjs.ToArray();
                break;
        }
    }
}
