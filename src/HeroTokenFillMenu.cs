/*
 * Animates a progress bar toward a hero's rank-up requirement after tokens are gained. Initialize
 * stores the character and token count, then starts DoFill. DoFill finds the rank-up item for the
 * hero's current rank and sets the bar to the fraction owned before the gain. After half a second
 * it fills to the new fraction while a looping tick sound plays and an FX anchor follows the bar's
 * filled edge.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using DarkTonic.MasterAudio;
using I2.Loc;

public class HeroTokenFillMenu : MonoBehaviour
{
    public Text progressText;
    public Image progressBar;

    float fillVal;
    float targetFillVal;

    GSCharacter character = null;
    int tokens = 0;

    public RectTransform m_FXAnchor;
    public GameObject fxTick;


    PlaySoundResult tickSoundResult;

    public void Initialize(GSCharacter c, int tokensGained, bool enableAnimate = true)
    {
        character = c;
        tokens = tokensGained;
        StartCoroutine(DoFill(enableAnimate));
    }

    public IEnumerator DoFill(bool enableAnimate = true)
    {

        int rank = 0;
        // If the user does not own a unit of this class, rank 1 is used for the requirement
        // lookup.
        Character unit = BlitzHelper.currentUser.GetUnitByClassID(character.classID);

        if (unit == null)
        {
            rank = 1;
        }
        else
        {
            rank = unit.rank;
        }

        DB.CraftingDB.cRequirement rankupCraftReq = DB.ClassDB.GetRankupItem(character.classID, rank);

        if (rankupCraftReq != null && BlitzHelper.currentUser.items.ContainsKey(rankupCraftReq.reqKey))
        {
            // Example: 30 owned, 10 gained, 50 required gives a start of clamp(20, 0, 50) / 50 =
            // 0.4 and a target of 30 / 50 = 0.6. The target is not clamped and can exceed 1.
            fillVal = Mathf.Clamp(BlitzHelper.currentUser.items[rankupCraftReq.reqKey] - tokens, 0, rankupCraftReq.reqVal) / (float)rankupCraftReq.reqVal;
            targetFillVal = (float)BlitzHelper.currentUser.items[rankupCraftReq.reqKey] / (float)rankupCraftReq.reqVal;
            // The count shown is held between 1 and the requirement, so owning 70 of 50 reads "50
            // / 50".
            progressText.text = Mathf.Clamp(BlitzHelper.currentUser.items[rankupCraftReq.reqKey], 1, rankupCraftReq.reqVal) + " / " + rankupCraftReq.reqVal;
            if (enableAnimate)
            {
                progressBar.fillAmount = fillVal;
            }
            else
            {
                progressBar.fillAmount = targetFillVal;
            }
        }
        else
        {
            Debug.LogError("RankupCraftReq is null");
        }

        PositionTickFXAnchor();

        if (!enableAnimate)
            yield break;

        yield return new WaitForSeconds(.5f);

        // The loop sound starts only if the bar begins below full and a tick effect exists.
        if (fillVal < 1 && fxTick != null)
            tickSoundResult = AudioManager.Instance.PlaySound("ui_victorypanel_playerxp_count_loop");
        else
            StopSound();

        if (fxTick != null)
            fxTick.SetActive(true);


        while (fillVal < targetFillVal)
        {
            // At 0.5 per second, an empty-to-full fill takes two seconds.
            fillVal += Time.deltaTime * .5f;
            PositionTickFXAnchor();

            // Snapping to the target ends the loop, even when the target is above 1.
            if (fillVal >= targetFillVal || fillVal > 1)
            {
                fillVal = targetFillVal;

            }

            // The clamp keeps an over-full target from pushing the bar past full.
            progressBar.fillAmount = Mathf.Clamp(fillVal, 0, 1);
            yield return null;
        }


        if (fxTick != null)
            Destroy(fxTick);

        //if we were in the middle of filling, make sure to end the sound
        StopSound();
    }

    /// <summary>
    /// Sets both horizontal anchors to the bar's current fill, so the FX sits at the filled edge.
    /// It does nothing without an anchor.
    /// </summary>
    void PositionTickFXAnchor()
    {
        if (m_FXAnchor == null)
            return;

        m_FXAnchor.anchorMax = new Vector2(progressBar.fillAmount, m_FXAnchor.anchorMax.y);
        m_FXAnchor.anchorMin = new Vector2(progressBar.fillAmount, m_FXAnchor.anchorMin.y);
        m_FXAnchor.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// This stops the tick fill sound from playing.
    /// </summary>
    public void StopSound()
    {
        if (tickSoundResult != null)
            AudioManager.Instance.StopSound(tickSoundResult);
    }
}
