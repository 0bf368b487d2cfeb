/*
 * Declares, inside the partial IntroTutorialManager class, the named situations that conditional
 * tutorials are chosen by, with NONE as one member among them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using RectTransformExtensions;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;
using DB = Database;

public partial class IntroTutorialManager : MonoBehaviour {
    /// <summary>
    /// No member has an explicit value, so each one's number is its position: RANKUP is 0, NONE is
    /// 8 and SIDEQUEST_FIRSTLOSS is 19. Inserting or reordering members changes these numbers.
    /// </summary>
    public enum ConditionalTutType {
        RANKUP,
        FIRST_DEFEAT,
        FIRST_PET,
        ARENA_START_FIRST_BATTLE,
        ARENA_POST_START,
        ARENA_END,
        SKILL_GEM,
        PRE_CAER_PROPERTY,
        NONE,
        HARDMODE,
        SLOT4UNLOCK,
        SUMMONER_REVIEW,
        ARENA_START_FIRST_WIN,
        SIDEQUEST_PART1START,
        SIDEQUEST_PART1SPEEDUP,
        SIDEQUEST_PART1COLLECT,
        SIDEQUEST_PART1END,
        SIDEQUEST_PART2START,
        SIDEQUEST_PART2END,
        SIDEQUEST_FIRSTLOSS,
    }
}
