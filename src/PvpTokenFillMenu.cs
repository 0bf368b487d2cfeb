/*
 * Shows progress toward the next daily PvP win reward and animates it within a fixed time budget.
 * DoFill looks up the current win tier values and shows the count before the latest win. After a
 * short delay it hides a scene token mesh, flies a coin image onto the bar, then fills the bar
 * with a looping sound. The coroutine ends once timeTillClose runs out, and that timer bounds the
 * whole animation.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using I2.Loc;
using System.Collections.Generic;
using DG.Tweening;

public class PvpTokenFillMenu : MonoBehaviour {
    /// <summary>
    /// Progress Text.
    /// </summary>
    [SerializeField]
    Text txtProgress;

    /// <summary>
    /// Progress Bar image.
    /// </summary>
    [SerializeField]
    Image progressBar;

    /// <summary>
    /// The coin image that will fly up to the win bar.
    /// </summary>
    [SerializeField]
    Image flyingCoin;

    Vector2 flyingCoinEndPos;
    Vector2 flyingCoinStartPos;

    float fillVal = 0f, targetFillVal = 0f;

    /// <summary>
    /// Used as progress (Key) over goal (Value) for the current reward tier.
    /// </summary>
    KeyValuePair<int, int> winTierValues;

    /// <summary>
    /// Total seconds the coroutine runs, and the delay before filling starts. Both count down
    /// inside DoFill.
    /// </summary>
    float timeTillClose = 2.3f;
    float timeWaitToFill = .78f;

    public IEnumerator DoFill(bool isRewardWin, int tier)
    {
        gameObject.SetActive(true);

        // For a reward win, one fewer daily win is passed, so the lookup returns the tier that
        // this win completed.
        winTierValues = DB.PvpDB.GetNextWinsRewardsValues(isRewardWin ? BlitzHelper.currentUser.pvpDailyWins - 1 : BlitzHelper.currentUser.pvpDailyWins, tier);

        int fillValInt = winTierValues.Value - winTierValues.Key;
        // Example: Key 3, Value 5 gives a target of 0.6, a start of (3 - 1) / 5 = 0.4 with text
        // "2/5", and "3/5" once filled.
        targetFillVal = (float)winTierValues.Key / (float)(winTierValues.Value);

        // A reward win fills the bar completely. Key is raised by one, so Key 4, Value 5 starts at
        // "4/5" (0.8) and ends at "5/5".
        if (isRewardWin)
        {
            targetFillVal = 1;
            winTierValues = new KeyValuePair<int, int>(winTierValues.Key + 1, winTierValues.Value);
        }

        txtProgress.text = string.Format("{0}/{1}", winTierValues.Key - 1, winTierValues.Value);

        fillVal = (winTierValues.Key - 1f) / winTierValues.Value;
        progressBar.fillAmount = fillVal;

        //if we have no chest to give, just show all chests claimed
        if (winTierValues.Value == 0 && winTierValues.Key == 0)
        {
            LocUtil.AssignText(txtProgress, ScriptLocalization.TXT_SCRIPTS_Pvp_AllChestsClaimed);
            progressBar.fillAmount = 1;
        }

        // The coin stays hidden until the fill delay has passed.
        flyingCoin.gameObject.SetActive(false);

        bool goodToSound = false;
        PlaySoundResult soundResult = null;

        while (timeTillClose > 0)
        {
            timeTillClose -= Time.deltaTime;
            // The coroutine ends as soon as the total time is used up.
            if (timeTillClose < 0)
            {
                yield break;
            }
            if (fillVal < targetFillVal)
            {
                timeWaitToFill -= Time.deltaTime;
                if (timeWaitToFill < 0)
                {
                    // goodToSound makes the coin flight run once. Later frames only advance the
                    // fill.
                    if (!goodToSound)
                    {
                        if (GameObject.Find("token_pvp_mainmesh") != null)
                        {
                            GameObject.Find("token_pvp_mainmesh").SetActive(false);
                        }
                        else
                        {
                            Debug.LogError("token_pvp_mainmesh not found to hide! has the pvp token object been renamed?");
                        }
                        AudioManager.Instance.PlaySoundAndForget("ui_shop_newitems_crowns");
                        flyingCoinEndPos = flyingCoin.rectTransform.anchoredPosition;
                        flyingCoin.gameObject.SetActive(true);
                        flyingCoin.rectTransform.anchoredPosition = new Vector2(548.5f, -62f);
                        flyingCoin.rectTransform.DOAnchorPos(flyingCoinEndPos, .6f);
                        // While this wait runs, neither countdown advances, because they only
                        // decrease in the loop body.
                        yield return new WaitForSeconds(.6f);
                        flyingCoin.gameObject.SetActive(false);
                        goodToSound = true;
                        soundResult = AudioManager.Instance.PlaySound("ui_victorypanel_playerxp_count_loop");
                    }
                    // Fills at one full bar per second.
                    fillVal += Time.deltaTime;
                    if (fillVal >= targetFillVal)
                    {
                        fillVal = targetFillVal;
                        // Text is updated to the final count only when the target is reached.
                        txtProgress.text = string.Format("{0}/{1}", winTierValues.Key, winTierValues.Value);
                    }
                    progressBar.fillAmount = Mathf.Clamp(fillVal, 0, 1);
                }
            }
            else
            {
                //if we were in the middle of filling, make sure to end the sound
                if (soundResult != null)
                    AudioManager.Instance.StopSound(soundResult);
            }

            yield return null;
        }
    }
}
