/*
 * Rebuilds a row of tracker badges under one parent. It clears the old children, adds badges for
 * today's scheduled items, then adds active quests, up to a cap set by the screen aspect. It
 * rebuilds whenever quests are updated while it is enabled. It also rebuilds on enable, once
 * SetReadyToTrack has been called. During the intro tutorial the row is left empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrackingBadgeListController : MonoBehaviour
{
    [SerializeField]
    private Transform m_TrackingBadgeParent = null;

    private bool readyForTracking;

    public void SetReadyToTrack()
    {
        readyForTracking = true;
        Setup();
    }

    private void Setup()
    {
        if (m_TrackingBadgeParent != null)
        {
            // Old badges are removed even in tutorial mode, because this happens before the early
            // return.
            foreach (Transform transform in m_TrackingBadgeParent)
            {
                Destroy(transform.gameObject);
            }
        }
        if (IntroTutorialManager.isTutorial)
        {
            return;
        }
        int spawnCount = 0;        
        // Wide screens (aspect above 1.7, such as 16:9 at about 1.78) get 4 badges in total;
        // narrower ones get 6.
        int maxSpawns = Camera.main.aspect > 1.7 ? 4 : 6;

        // Completed challenge events are filtered out. Other schedulable kinds pass the filter,
        // but only ChallengeEvent gets a badge below; the rest log an error and use no slot.
        List<Schedulable> displaySchedulables = GSSchedule.GetSchedulablesForCurrentDate().ToList().Where(x => !(x is ChallengeEvent) || !(x as ChallengeEvent).completed).ToList();
        for (int i = 0; i < displaySchedulables.Count && spawnCount < maxSpawns; i++)
        {
            Schedulable schedulable = displaySchedulables[i];
            listItem_TrackerBadge instantiatedSchedulableBadge = null;
            if (schedulable is ChallengeEvent)
            {
                instantiatedSchedulableBadge = listItem_TrackerBadge.InstantiateAsChallengeEvent(schedulable as ChallengeEvent);
            }

            if (instantiatedSchedulableBadge != null)
            {
                instantiatedSchedulableBadge.transform.SetParent(m_TrackingBadgeParent);
                // SetParent keeps the world transform by default, so scale and local z are reset
                // to match the parent.
                instantiatedSchedulableBadge.transform.localScale = Vector3.one;
                Vector3 position = instantiatedSchedulableBadge.transform.localPosition;
                position.z = 0f;
                instantiatedSchedulableBadge.transform.localPosition = position;
                ++spawnCount;
            }
            else
            {
                Debug.LogError("Could not add tracking badge for " + (schedulable != null ? schedulable.schedule.scheduleItemID : "unknown") + ": type not yet supported");
            }
        }

        // Quests get at most half the cap (2 or 3), and only in slots the schedule badges left
        // free. For example, a cap of 6 with 5 event badges leaves room for 1 quest.
        int maxQuests = maxSpawns / 2;
        // i walks every active quest, while j counts only the quests that received a badge.
        for (int i = 0, j = 0; i < BlitzHelper.currentUser.activeQuests.Length && spawnCount < maxSpawns && j < maxQuests; i++)
        {
            ActiveQuest quest = BlitzHelper.currentUser.activeQuests[i];
            int key = DB.QuestDB.GetDataForActiveQuest(quest).displayKey;
            // A quest with a nonzero displayKey that the user does not hold is skipped without
            // using a slot.
            if (key != 0 && !BlitzHelper.currentUser.keys.ContainsKey(key))
            {
                continue;
            }
            listItem_TrackerBadge instantiatedQuestBadge = listItem_TrackerBadge.InstantiateAsQuestTracker(quest);
            instantiatedQuestBadge.transform.SetParent(m_TrackingBadgeParent);
            instantiatedQuestBadge.transform.localScale = Vector3.one;
            ++spawnCount;
            ++j;
        }
    }

    private void QuestsUpdated(List<ActiveQuest> newQuests) {
        Setup();
    }

    private void OnEnable() {
        QuestManager.onQuestsUpdated += QuestsUpdated;
        if (readyForTracking)
        {
            Setup();
        }
    }

    private void OnDisable() {
        QuestManager.onQuestsUpdated -= QuestsUpdated;
    }
}
