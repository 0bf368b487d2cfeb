/*
 * Tutorial helper routines: one places a glow object behind a target UI element and positions a
 * shared overlay arrow with optional localized text. Others switch every tutorial UI group off at
 * the start and back on at the end, or switch one group on for a step and record it in
 * stepUIStatesToDisable. A dev coroutine shows the start state, waits four seconds, then applies
 * the end state. The remaining helpers set combat flags for the tutorial and answer simple queries
 * about the active scene and the user's pets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public partial class IntroTutorialManager : MonoBehaviour
{
    /// <summary>
    /// Any earlier glow is destroyed and the arrow is hidden first, so a call leaves at most one
    /// glow and shows the arrow only when arrowData is given. With parentToParent true, the glow
    /// becomes a sibling of the target; with false, it becomes the target's child.
    /// </summary>
    private void CreateGlowAndArrowHighlight(bool showGlow, GameObject targetGo, Vector2 glowAnchorMin, Vector2 glowAnchorMax, Vector2 glowAnchorPivot, Vector2 glowAnchorPos, Vector2 glowLocalScale, TipArrowData arrowData = null, bool parentToParent = true)
    {
        if (tutorialGlow != null)
        {
            Destroy(tutorialGlow);
            tutorialGlow = null;
        }

        overlay.arrowGeneral.gameObject.SetActive(false);

        if (targetGo != null)
        {
            RectTransform targetButtonRect = targetGo.GetComponent<RectTransform>();

            if (showGlow && targetButtonRect != null)
            {
                Transform parent = parentToParent == true ? targetGo.transform.parent : targetGo.transform;
                if (tutorialGlow == null)
                {
                    tutorialGlow = Instantiate(this.buttonGlowPrefab2, parent, false);
                }
                else
                {
                    tutorialGlow.transform.SetParent(parent, false);
                }

                RectTransform glowRect = tutorialGlow.GetComponent<RectTransform>();

                // As first sibling, the glow is drawn before its siblings, so it sits behind the
                // target when the two share a parent.
                tutorialGlow.transform.SetAsFirstSibling();
                tutorialGlow.name = "tutorialGlow";

                glowRect.anchorMin = glowAnchorMin;
                glowRect.anchorMax = glowAnchorMax;
                glowRect.pivot = glowAnchorPivot;
                glowRect.anchoredPosition = glowAnchorPos;
                glowRect.localScale = glowLocalScale;

                tutorialGlow.SetActive(true);
            }
        }

        if (arrowData != null)
        {
            overlay.arrowGeneral.anchoredPosition = arrowData.arrowAnchorPos;
            overlay.arrowGeneral.anchorMin = arrowData.arrowAnchorMin;
            overlay.arrowGeneral.anchorMax = arrowData.arrowAnchorMax;
            overlay.arrowGeneral.pivot = arrowData.arrowAnchorPivot;
            overlay.arrowGeneral.anchoredPosition = arrowData.arrowAnchorPos;
            overlay.arrowGeneral.localScale = Vector2.one;

            overlay.arrowGeneral.gameObject.SetActive(true);

            if (!Core.Str.IsEmpty(arrowData.arrowText))
            {
                LocUtil.LocalizeAndAssignText(overlay.arrowGeneralText, arrowData.arrowText);
                // A text position equal to default(Vector2) counts as unset and becomes (0, 63),
                // so an explicit (0, 0) can't be requested here.
                overlay.arrowGeneralTextBox.anchoredPosition = arrowData.arrowTextAnchoredPos == default(Vector2) ? new Vector2(0, 63f) : arrowData.arrowTextAnchoredPos;
                overlay.arrowGeneralTextBox.gameObject.SetActive(true);
            }
            else
            {
                overlay.arrowGeneralTextBox.gameObject.SetActive(false);
            }
        }
    }

    private void UIStateHelper_SetActiveForStep(UITutorialType uiType)
    {
        Singleton<UITutorialStateManager>.Instance.SetEnabled(uiType, true, true);

        // The check keeps each type in the list only once when a later step enables it again.
        if (!stepUIStatesToDisable.Contains(uiType))
        {
            stepUIStatesToDisable.Add(uiType);
        }
    }

    private void UIStateHelper_SetAllTutorialStartState()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(false, false, false, false, false, false, false, false);
        }

        // Enum.GetValues walks every declared UITutorialType, so newly added types are also
        // disabled at the start.
        foreach (UITutorialType uiType in Enum.GetValues(typeof(UITutorialType)))
        {
            Singleton<UITutorialStateManager>.Instance.SetEnabled(uiType, false, true);
        }
    }

    public void DEVUIStateHelper_SetAllTutorialEndState()
    {
        StartCoroutine(DevShowStartThenEndState());
    }

    IEnumerator DevShowStartThenEndState()
    {
        // isTutorial stays true for the whole four-second start state and is cleared only after
        // the end state is applied.
        isTutorial = true;
        UIStateHelper_SetAllTutorialStartState();
        yield return new WaitForSeconds(4f);
        UIStateHelper_SetAllTutorialEndState();
        isTutorial = false;
        yield return null;
    }
    
    private void UIStateHelper_SetAllTutorialEndState()
    {
        foreach (UITutorialType uiType in Enum.GetValues(typeof(UITutorialType)))
        {
            Singleton<UITutorialStateManager>.Instance.SetEnabled(uiType, true, true);
        }

        if (VillageManager.Instance != null)
        {
            // The top bar is restored only when no menu_Pvp object exists in the scene, but the
            // store button and the tracking badges are updated either way.
            if(FindObjectOfType<menu_Pvp>() == null)
            {
                VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false);
            }
            
            VillageManager.Instance.m_ButtonStore.interactable = true;
            VillageManager.Instance.m_TrackingBadgeList.SetReadyToTrack();
        }
    }

    private void CombatHelper_DisableHeroCrits()
    {
         // Only heroes already in the hero dictionary get the flag, so heroes added afterwards can
         // still crit.
         foreach (BattleCharacter character in BattleManager.Instance().characterManager.heroes.Values)
         {
            character.tutorialCantCrit = true;
         }
    }

    private void CombatHelper_SetForcedHeroFriendshipChance(float val)
    {
        // The value goes into a static field on SpecialMoveStarter, so it is shared and stays set
        // after this call.
        SpecialMoveStarter.tutorialFriendComboForceVal = val;
    }

    private bool CombatHelper_IsBattleScene()
    {
        // The match is on the exact scene name, so a renamed battle scene returns false.
        return SceneManager.GetActiveScene().name == "Battle";
    }

    private bool UserHasPet()
    {
        // The loop returns at the first unit with a pet, and a user with no units yields false.
        foreach(Character character in BlitzHelper.currentUser.units.Values)
        {
            if (character.pet != null)
            {
                return true;
            }
        }

        return false;
    }
}
