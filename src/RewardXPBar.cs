/*
 * Animates an experience bar from a character's experience before a gain to after it, rolling
 * through level-ups on the way. ShowExp sets the static starting state; ShowExpGainAnimated then
 * starts a timed animation or, for the character already animating, extends it through
 * AddToAnimation. Each frame, Update interpolates total experience along m_AnimationCurve and
 * calls LevelUp when a level threshold is reached. It also moves the tick effect anchor and raises
 * OnExpAnimationComplete once the timer passes the duration. Level totals and per-level
 * requirements come from GSLevelExperience.
 */
using UnityEngine;
using UnityEngine.UI;
public class RewardXPBar : MonoBehaviour
{
  private static readonly float MIN_FILL_AMOUNT;
  public static readonly float BASE_ANIMATION_DURATION = 1.3f;
  /// <summary>
  /// Each level crossed adds half a second to the 1.3 second base duration.
  /// </summary>
  private static readonly float ADDITIONAL_DURATION_PER_LEVEL = 0.5f;
  private static readonly float MAX_FILL_AMOUNT = 0.98f;
  /// <summary>
  /// A new tick effect spawns whenever the fill has moved more than 0.05 since the last one.
  /// </summary>
  private static readonly float TICK_FX_INTERVAL = 0.05f;
  public Image m_GainedXPBar;
  public Image m_XPBar;
  public Text m_XPText;
  public RectTransform m_FXAnchor;
  public GameObject m_TickFXPrefab;
  public AnimationCurve m_AnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
  public int m_AnimationStartLevel = -1;
  private Character m_Character;
  private bool m_Animating;
  private float m_Timer;
  private float m_AnimationDuration;
  private float m_LastTickAtFillAmount;
  private int m_GainedXP;
  private int m_LevelUpXP;
  private int m_StartingTotalXP;
  private int m_FinalTotalXP;
  private int m_CurrentLevelTotalXP;
  private int m_CurrentLevel;
  public int GetCurrentLevel()
  {
    return m_CurrentLevel;
  }
  public bool IsAnimating()
  {
    return m_Animating;
  }
  public void ShowExpGainAnimated(Character character, int expGained)
  {
    // Matching is by id here, so a different Character object for the same unit still extends the
    // running animation instead of restarting it.
    if (m_Animating && m_Character.id == character.id)
    {
      AddToAnimation(expGained);
      return;
    }
    ShowExp(character, expGained);
    // The gained bar starts at the base bar's fill, so the overlay grows from the current
    // progress.
    m_GainedXPBar.fillAmount = m_XPBar.fillAmount;
    if (m_GainedXP > 0)
    {
      SpawnTickFX();
      m_Animating = true;
      m_Timer = 0f;
      // For example, a level difference of 2.5 gives 1.3 + 0.5 × 2.5 = 2.55 seconds.
      m_AnimationDuration = BASE_ANIMATION_DURATION + ADDITIONAL_DURATION_PER_LEVEL * CalculateLevelDifference(m_StartingTotalXP, m_FinalTotalXP, m_Character.rarity);
    }
  }
  public void ShowExp(Character character, int expGained = 0)
  {
    // This check uses reference equality; a running animation for the same object is ended, and
    // its completion event raised, before the state is reset.
    if (m_Animating && (object)m_Character == (object)character)
    {
      EndAnimation();
    }
    m_Character = character;
    m_StartingTotalXP = m_Character.exp - expGained;
    // The final total is capped at the max-level total, so experience past the cap is not
    // animated; if nothing remains, m_GainedXP is zero or less and no animation starts.
    m_FinalTotalXP = Mathf.Min(m_Character.exp, GSLevelExperience.total(m_Character.maxLevel, m_Character.rarity));
    m_GainedXP = m_FinalTotalXP - m_StartingTotalXP;
    m_CurrentLevel = GSLevelExperience.levelFromExperience(m_Character.rarity, m_StartingTotalXP);
    m_CurrentLevelTotalXP = GSLevelExperience.total(m_CurrentLevel, m_Character.rarity);
    m_LevelUpXP = GSLevelExperience.toNext(m_CurrentLevel, m_Character.rarity);
    // Fill is progress within the current level: with a level total of 100, 50 to next and a
    // starting total of 125, fill is 0.5.
    float startFill = (float)(m_StartingTotalXP - m_CurrentLevelTotalXP) / m_LevelUpXP;
    m_XPBar.fillAmount = startFill;
    m_GainedXPBar.fillAmount = 0f;
    m_Animating = false;
    if (m_XPText != null)
    {
      m_XPText.text = (m_StartingTotalXP - m_CurrentLevelTotalXP) + " / " + m_LevelUpXP;
    }
    Debug.Log("RewardXPBar.AddToAnimation: Starting xp: " + m_StartingTotalXP + " final xp: " + m_FinalTotalXP + " level total xp: " + m_CurrentLevelTotalXP, null);
  }
  private void AddToAnimation(int addAmount)
  {
    // The added amount is limited to the room left below the max-level total; if none is left, the
    // running animation is untouched.
    addAmount = Mathf.Min(addAmount, GSLevelExperience.total(m_Character.maxLevel, m_Character.rarity) - m_FinalTotalXP);
    if (addAmount <= 0)
    {
      return;
    }
    // The displayed total is taken linearly, without the curve, and the timer is then rescaled so
    // the same total shows over the new range. Start 0, final 100 and timer 1 of 2 give 50; adding
    // 100 with 0.5 extra gives final 200, duration 2.5 and timer 0.625, which lerps back to 50.
    float currentXP = Mathf.Lerp(m_StartingTotalXP, m_FinalTotalXP, m_Timer / m_AnimationDuration);
    float additionalDuration = ADDITIONAL_DURATION_PER_LEVEL * CalculateLevelDifference(m_FinalTotalXP, m_FinalTotalXP + addAmount, m_Character.rarity);
    m_GainedXP += addAmount;
    m_FinalTotalXP += addAmount;
    m_AnimationDuration += additionalDuration;
    m_Timer = (currentXP - m_StartingTotalXP) / (m_FinalTotalXP - m_StartingTotalXP) * m_AnimationDuration;
    Debug.Log("RewardXPBar.AddToAnimation: Added xp " + addAmount + " additional duration: " + additionalDuration + " sanity check: " + currentXP + " == " + Mathf.Lerp(m_StartingTotalXP, m_FinalTotalXP, m_Timer / m_AnimationDuration), null);
  }
  /// <summary>
  /// Sums the fraction reached in the start level, the fraction reached in the end level (when the
  /// levels differ) and one per level strictly between them. Level 3 at 0.2 to level 5 at 0.3 gives
  /// 0.2 + 0.3 + 1 = 1.5.
  /// </summary>
  private float CalculateLevelDifference(float startingExp, float endingExp, int rarity)
  {
    float startLevel = GSLevelExperience.levelFromExperience(rarity, (int)startingExp);
    float endLevel = GSLevelExperience.levelFromExperience(rarity, (int)endingExp);
    float startLevelTotal = GSLevelExperience.total((int)startLevel, rarity);
    float endLevelTotal = GSLevelExperience.total((int)endLevel, rarity);
    float startLevelToNext = GSLevelExperience.toNext((int)startLevel, rarity);
    float endLevelToNext = GSLevelExperience.toNext((int)endLevel, rarity);
    float difference = 0f;
    // A zero to-next value skips its term rather than dividing by it.
    if (startLevelToNext > 0f)
    {
      difference += (startingExp - startLevelTotal) / startLevelToNext;
    }
    if (endLevel - startLevel > 0f && endLevelToNext > 0f)
    {
      difference += (endingExp - endLevelTotal) / endLevelToNext;
    }
    if (endLevel - startLevel > 1f)
    {
      difference += endLevel - 1f - startLevel;
    }
    return difference;
  }
  private void PositionTickFXAnchor()
  {
    if (m_FXAnchor == null)
    {
      return;
    }
    // The effect anchor sits at the horizontal fraction equal to the gained bar's fill.
    m_FXAnchor.anchorMax = new Vector2(m_GainedXPBar.fillAmount, m_FXAnchor.anchorMax.y);
    m_FXAnchor.anchorMin = new Vector2(m_GainedXPBar.fillAmount, m_FXAnchor.anchorMin.y);
    m_FXAnchor.anchoredPosition = Vector2.zero;
  }
  private void SpawnTickFX()
  {
    if (m_TickFXPrefab == null)
    {
      return;
    }
    PositionTickFXAnchor();
    // The fill at this spawn is recorded so Update can measure the 0.05 spacing to the next tick.
    m_LastTickAtFillAmount = m_GainedXPBar.fillAmount;
    GameObject tickFX = Object.Instantiate<GameObject>(m_TickFXPrefab);
    tickFX.transform.localScale = new Vector3(0.07f, 0.08f, 1f);
    tickFX.transform.SetParent(m_FXAnchor, false);
    tickFX.transform.localPosition = Vector3.zero;
    Object.Destroy(tickFX, 3f);
  }
  private void LevelUp()
  {
    m_CurrentLevel++;
    m_CurrentLevelTotalXP = GSLevelExperience.total(m_CurrentLevel, m_Character.rarity);
    m_LevelUpXP = GSLevelExperience.toNext(m_CurrentLevel, m_Character.rarity);
    // On level up the base bar empties, and the gained bar then shows progress within the new
    // level.
    m_XPBar.fillAmount = 0f;
    if (OnLevelUp != null)
    {
      OnLevelUp(m_CurrentLevel);
    }
  }
  private void EndAnimation()
  {
    m_Animating = false;
    if (OnExpAnimationComplete != null)
    {
      OnExpAnimationComplete(m_StartingTotalXP, m_FinalTotalXP);
    }
  }
  private void Update()
  {
    if (!m_Animating)
    {
      return;
    }
    m_Timer += Time.deltaTime;
    float currentXP = Mathf.Lerp(m_StartingTotalXP, m_FinalTotalXP, m_AnimationCurve.Evaluate(m_Timer / m_AnimationDuration));
    // The epsilon lets a total a hair under the threshold count as reaching it. LevelUp runs at
    // most once per frame, so a frame that passes several thresholds catches up over the following
    // frames.
    if (currentXP - m_CurrentLevelTotalXP + Core.Util.EPSILON >= m_LevelUpXP)
    {
      LevelUp();
    }
    currentXP -= m_CurrentLevelTotalXP;
    float fill = currentXP / m_LevelUpXP;
    m_GainedXPBar.fillAmount = fill;
    PositionTickFXAnchor();
    if (Mathf.Abs(fill - m_LastTickAtFillAmount) > TICK_FX_INTERVAL)
    {
      SpawnTickFX();
    }
    if (m_XPText != null)
    {
      // The text floors progress within the level, with the epsilon keeping values like 49.9999 at
      // 50.
      m_XPText.text = Mathf.FloorToInt(currentXP + Core.Util.EPSILON) + " / " + m_LevelUpXP;
    }
    // EndAnimation passes the start and final totals to OnExpAnimationComplete subscribers.
    if (m_Timer > m_AnimationDuration)
    {
      EndAnimation();
    }
  }
  public event RewardXPBar.levelUpEvent OnLevelUp;
  public event RewardXPBar.expAnimationCompleteEvent OnExpAnimationComplete;
  public delegate void levelUpEvent(int newLvl);
  public delegate void expAnimationCompleteEvent(int startingTotalExp, int endingTotalExp);
}
