/*
 * Shows a notification image while new quests exist or any of the current user's active quests is
 * complete. QuestManager events keep the new-quest flag current while the object is enabled, and
 * Update re-checks both conditions every frame.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using I2.Loc;
using Quests;

public class QuestCheckImage: MonoBehaviour
{
    [SerializeField]
    private Image imgNotification;

    private bool newQuestsFound = false;

    private void OnEnable()
    {
        QuestManager.onQuestsUpdated += QuestsUpdated;
        QuestManager.onQuestsViewed += QuestsViewed;

        // Seeds the flag on enable, because events raised while disabled were not received.
        List<ActiveQuest> newQuests = QuestManager.Instance.GetNewQuests();
        if (newQuests != null && newQuests.Count > 0)
        {
            newQuestsFound = true;
        }

    }

    private void OnDisable()
    {
        QuestManager.onQuestsUpdated -= QuestsUpdated;
        QuestManager.onQuestsViewed -= QuestsViewed;
    }

    private void Update()
    {
        if (newQuestsFound || UnclaimedQuestRewards())
        {
            imgNotification.gameObject.SetActive(true);
        }
        else
        {
            imgNotification.gameObject.SetActive(false);
        }
    }

    private void QuestsUpdated(List<ActiveQuest> updatedQuests)
    {
        // Any non-empty list sets the flag, and a null or empty list clears it.
        newQuestsFound = (updatedQuests != null && updatedQuests.Count > 0);
    }

    private void QuestsViewed()
    {
        // Viewing quests clears the new-quest flag, though completed quests still keep the image
        // shown.
        QuestsUpdated(null);
    }

    private bool UnclaimedQuestRewards()
    {
        bool found = false;
        // Every active quest is scanned each frame.
        foreach (ActiveQuest q in BlitzHelper.currentUser.activeQuests)
        {
            if (q.IsComplete()) found = true;
        }
        return found;
    }
}
