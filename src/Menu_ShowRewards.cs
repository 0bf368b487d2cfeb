/*
 * Full-screen reward popup. The two static ShowRewards entry points build a RewardsToShow, either
 * from plain crown and coin amounts or from a server response, and open this menu asynchronously
 * through VillageManager, calling Setup once it is loaded. Setup clears the view and runs
 * ShowRewardSequence, which fades in a black background and shows one icon with its text. The
 * sequence then plays the early skeleton animation, flies and credits the currencies, plays the
 * loop animation and fades back out. Last, it reports true to the optional callback and closes the
 * menu.
 */
using I2.Loc;
using System.Collections.Generic;
using ServerObjects;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DB;
using Spine.Unity;
using System;

#pragma warning disable 0649

public class menu_ShowRewards : GameMenu
{
    [SerializeField] SkeletonGraphic m_SkeletonSuccess;

    [SerializeField] RectTransform flySpriteAnchorCoin;
    [SerializeField] RectTransform flySpriteAnchorCrown;
    [SerializeField] RectTransform flySpriteAnchorStamina;

    [SerializeField] SpriteSwapper m_RewardIcon;
    [SerializeField] SpriteSwapper m_HeroPieceIcon;
    [SerializeField] RectTransform m_HeroPieceObject;

    [SerializeField] Image m_BGBlack;
    [SerializeField] Text m_TextQuantity;

    /// <summary>
    /// Durations in seconds of the background fade-in and fade-out.
    /// </summary>
    float m_Animtime_blackBGIn = 0.1f;
    float m_Animtime_blackBGOut = 0.22f;

    /// <summary>
    /// Totals gathered from a reward source and consumed by ShowRewardSequence.
    /// </summary>
    class RewardsToShow
    {
        public int crowns = 0;
        public int coins = 0;
        public List<itemsAddedObj> items = new List<itemsAddedObj>();
        public List<unitDataObj> units = new List<unitDataObj>();
    }

    /// <summary>
    /// Shows only these two amounts, with no items or units.
    /// </summary>
    public static void ShowRewards(int crowns, int coins, Action<bool> endCallback = null)
    {
        RewardsToShow showRew = new RewardsToShow();
        showRew.crowns = crowns;
        showRew.coins = coins;
        VillageManager.Instance.OpenMenuAsync<menu_ShowRewards>(
            VillageManager.MenuType.Menu_ShowRewards,
            (menu_ShowRewards menu) => {menu.Setup(showRew, endCallback);});
    }

    public static void ShowRewards(ServerObj_Response resp, Action<bool> endCallback = null)
    {
        RewardsToShow showRew = new RewardsToShow();
        // Crowns and coins
        if (resp.curAdded != null)
        {
            foreach (currAddedObj curAdded in resp.curAdded)
            {
                // Hard currency adds to crowns and soft currency to coins; other types are
                // dropped, and repeated entries add up, e.g. two 50-coin entries give 100 coins.
                if (curAdded.currencyType == CurrencyManager.HARD_CURRENCY_TYPE)
                    showRew.crowns += curAdded.amount;
                else if (curAdded.currencyType == CurrencyManager.SOFT_CURRENCY_TYPE)
                    showRew.coins += curAdded.amount;
            }
        }

        // items
        if (resp.itemsAdded != null)
            showRew.items.AddRange(resp.itemsAdded);
        // units
        if (resp.unitsAdded != null)
            showRew.units.AddRange(resp.unitsAdded.Values);

        VillageManager.Instance.OpenMenuAsync<menu_ShowRewards>(
            VillageManager.MenuType.Menu_ShowRewards,
            (menu_ShowRewards menu) => { menu.Setup(showRew, endCallback); });
    }

    /// <summary>
    /// Hides everything first so nothing from an earlier showing stays visible.
    /// </summary>
    void Setup(RewardsToShow rts, Action<bool> endCallback = null)
    {
        HideAllElements();
        StartCoroutine(ShowRewardSequence(rts, endCallback));
    }

    IEnumerator ShowRewardSequence(RewardsToShow rts, Action<bool> endCallback = null)
    {
        Color blackBGCol = m_BGBlack.color;
        blackBGCol.a = 0;
        m_BGBlack.color = blackBGCol;
        m_BGBlack.gameObject.SetActive(true);

        float timer = 0;

        // fade in BG
        while (timer < m_Animtime_blackBGIn)
        {
            // Alpha rises linearly from 0 to 0.7, e.g. 0.35 halfway through 0.1 s; the last frame
            // may stop short, so the full value is set after the loop.
            blackBGCol.a = 0.7f * (timer / m_Animtime_blackBGIn);
            m_BGBlack.color = blackBGCol;
            timer += Time.deltaTime;
            yield return null;
        }

        blackBGCol.a = 0.7f;
        m_BGBlack.color = blackBGCol;
        yield return new WaitForSeconds(0.05f);

        if (rts.crowns > 0)
        {
            m_RewardIcon.SetSprite(ResourcePaths.PATH_RESOURCES + "NewIcons/crown2");
            m_TextQuantity.text = LocUtil.Localize(null, "TXT_SCRIPTS_ShowRewards_Crowns", rts.crowns);
            m_RewardIcon.gameObject.SetActive(true);
        }

        // When both currencies are present, the coin sprite and text overwrite the crown ones,
        // though both are still flown and credited later.
        if (rts.coins > 0)
        {
            m_RewardIcon.SetSprite(ResourcePaths.PATH_RESOURCES + "NewIcons/coin");
            m_TextQuantity.text = LocUtil.Localize(null, "TXT_SCRIPTS_ShowRewards_Coins", rts.coins);
            m_RewardIcon.gameObject.SetActive(true);

        }

        // Only the first unit is shown, and its text replaces any currency text.
        if (rts.units.Count > 0)
        {
            int classID = rts.units[0].classID;
            GSCharacter ch = GSUser.Instance.GetCharacterStateByClassID(classID);            
            if (ch != null)
            {
                m_TextQuantity.text = LocUtil.Localize(null, "TXT_SCRIPTS_ShowRewards_Hero", ch.classInfo.localizedName.ToUpper());
                m_HeroPieceObject.gameObject.SetActive(true);
                m_HeroPieceIcon.gameObject.SetActive(true);
                // The folder is the character id padded to two digits, e.g. id 7 gives "07/7"
                // followed by the avatar suffix.
                m_HeroPieceIcon.SetSprite(ResourcePaths.PATH_CHARACTERS + string.Format("{0:D2}", ch.id) + "/" + ch.id + ResourcePaths.S_IMAGE_CLASS_AVATAR_SUFFIX);
            }
            else
            {
                // Without a character state, the reward icon appears with whichever sprite it last
                // had.
                m_RewardIcon.gameObject.SetActive(true);
            }
        }

        m_TextQuantity.gameObject.SetActive(true);

        m_SkeletonSuccess.gameObject.SetActive(true);
        m_SkeletonSuccess.AnimationState.SetAnimation(0, "Reward_Early", false);

        yield return new WaitForSeconds(1f);

        // Each currency is credited only after its fly animation finishes, crowns first and then
        // coins.
        if (rts.crowns > 0)
        {
            yield return StartCoroutine(SpriteFlyer.FlyingCurrencySpriteRoutine(CurrencyManager.HARD_CURRENCY_TYPE, flySpriteAnchorCrown));
            CurrencyManager.IncreaseCurrencyAmount(CurrencyManager.HARD_CURRENCY_TYPE, rts.crowns);
        }
        if (rts.coins > 0)
        {
            yield return StartCoroutine(SpriteFlyer.FlyingCurrencySpriteRoutine(CurrencyManager.SOFT_CURRENCY_TYPE, flySpriteAnchorCoin));
            CurrencyManager.IncreaseCurrencyAmount(CurrencyManager.SOFT_CURRENCY_TYPE, rts.coins);
        }

        // Start animation and hold for a couple of secs
        m_SkeletonSuccess.AnimationState.SetAnimation(0, "Reward_Loop", false);
        yield return new WaitForSeconds(1f);

        // fade out BG
        timer = 0;

        while (timer < m_Animtime_blackBGOut)
        {
            // The same ramp reversed, from 0.7 back down to 0.
            blackBGCol.a = 0.7f * (1 - (timer / m_Animtime_blackBGOut));
            m_BGBlack.color = blackBGCol;
            timer += Time.deltaTime;
            yield return null;
        }
        blackBGCol.a = 0;
        m_BGBlack.color = blackBGCol;

        // The callback runs before CloseMenu; PurchaseResponse in the pack preview uses it to
        // refresh the shop and close itself.
        if (endCallback != null)
            endCallback(true);

        CloseMenu();
    }

    void HideAllElements()
    {
        m_SkeletonSuccess.gameObject.SetActive(false);

        flySpriteAnchorCoin.gameObject.SetActive(false);
        flySpriteAnchorCrown.gameObject.SetActive(false);
        flySpriteAnchorStamina.gameObject.SetActive(false);

        m_RewardIcon.gameObject.SetActive(false);
        m_HeroPieceIcon.gameObject.SetActive(false);
        m_HeroPieceObject.gameObject.SetActive(false);

        m_BGBlack.gameObject.SetActive(false);
    }
}
