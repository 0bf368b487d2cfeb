using System;
using System.Collections.Generic;
using ServerObjects;

public class SideQuestManager : Singleton<SideQuestManager> {
    /// <summary>
    /// All SideQuests for the current user
    /// </summary>
    public List<UserSideQuest> userSideQuests;

    /// <summary>
    /// How long the cached data is good for in seconds
    /// </summary>
    long cacheDuration = 60;

    /// <summary>
    /// Data is currently being updated from server
    /// </summary>
    bool updating = false;

    /// <summary>
    /// If and when initial update is complete
    /// </summary>
    Action<List<UserSideQuest>> onComplete;

    /// <summary>
    /// When the cached data should be considered expired (standard DB timestamp value)
    /// </summary>
    long cacheExpireTime;


    #region Quests to pick from
    /// <summary>
    /// Cached userSideQuests we resolve when FUE player is solving their first quest.
    /// </summary>
    public List<UserSideQuest> userSideQuestsToPickFrom;
	
	/// <summary>
	/// How long the cached data is good for in seconds
	/// </summary>
	long cacheDurationToPickFrom = 60;
	
	/// <summary>
	/// Data is currently being updated from server
	/// </summary>
	bool updatingToPickFrom = false;
	
	/// <summary>
	/// If and when initial update is complete
	/// </summary>
	Action<List<UserSideQuest>> onCompleteToPickFrom;
	
	/// <summary>
	/// When the cached data should be considered expired (standard DB timestamp value)
	/// </summary>
	long cacheExpireTimeToPickFrom;

	/// <summary>
	/// The DB timestamp from which the quest list can be refreshed again.
	/// </summary>
	public long refreshTimestamp;

    #endregion


    public List<UserSideQuest> GetCachedUserSideQuests() {
        return userSideQuests;
    }

	/// <summary>
	/// WARNING: this is called to setup FUE that assigns a new quest, the quest is then not removed if the player reject it to assign a proper quest,
	/// so the quest in the list is not necessarily a FUE quest.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	/// <param name="forced">If set to <c>true</c> forced.</param>
    public void GetSideQuests(Action<List<UserSideQuest>> onComplete = null, bool forced = false) {
        // Callbacks are combined, so every caller arriving while a request is in flight is
        // answered when it finishes.
        this.onComplete = this.onComplete+onComplete;

        // Returns after queuing the callback so that only one request runs at a time.
        if (updating) return; // Already being updated

        // (Re)set userSideQuests from server
        if (userSideQuests == null || DBTimeHelper.GetCurrentDBTimestamp() > cacheExpireTime || forced) {
            updating = true;

            // request from server
            ServerManager.Instance.SendMSG_getSideQuests(resp => {
                userSideQuests = resp.sideQuests;
                // Expiry counts from when the response arrives, not from when it was requested.
                cacheExpireTime = DBTimeHelper.GetCurrentDBTimestamp() + cacheDuration; // cache for next time                
                updating = false;

                if (this.onComplete != null) {
                    this.onComplete(userSideQuests);
                    // Cleared after invoking so that each callback runs exactly once.
                    this.onComplete= null;
                }
            });
        } else {
            if (this.onComplete != null) {
                this.onComplete(userSideQuests);
                this.onComplete = null;
            }
        }
    }
	
	/// <summary>
	/// Gets the side quests to pick from..
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	/// <param name="forced">If set to <c>true</c> forced.</param>
	/// <param name="refresh">
	/// WARNING: this param will do two things
	/// 	1. force a new retrieve even if cache is stil valid
	/// 	2. Actually refresh the Quests (client is responsible for only calling this method when the refresh is available) 
	/// </param>
    public void GetSideQuestsToPickFrom(Action<List<UserSideQuest>> onComplete = null, bool forced = false, bool refresh=false) {
		onCompleteToPickFrom = onCompleteToPickFrom+onComplete;

		if (updatingToPickFrom) return; // Already being updated

		// (Re)set userSideQuestsPickFrom to server
		if (userSideQuestsToPickFrom == null || DBTimeHelper.GetCurrentDBTimestamp() > cacheExpireTimeToPickFrom || forced || refresh) {
			updatingToPickFrom = true;

			// request from server
            if (!refresh) {
				ServerManager.Instance.SendMSG_getSideQuestsToPickFrom(handleSideQuestToPickFrom);
            } else {
				ServerManager.Instance.SendMSG_refreshQuestsToPickFrom(handleSideQuestToPickFrom);
            }
		} else {
            if (onCompleteToPickFrom != null) {
				onCompleteToPickFrom(userSideQuestsToPickFrom);
				onCompleteToPickFrom= null;
            }
        }
    }

	/// <summary>
	/// Handles the side quest to pick from.
	/// </summary>
	/// <param name="resp">Resp.</param>
	private void handleSideQuestToPickFrom(ServerObjects.ServerObj_Response resp) {
		userSideQuestsToPickFrom = resp.sideQuests;

		//cache for next time
		cacheExpireTimeToPickFrom = DBTimeHelper.GetCurrentDBTimestamp() + cacheDurationToPickFrom; 

		updatingToPickFrom = false;

		// handle refresh timer
		refreshTimestamp = resp.sideQuestLastRefresh+GSProperties.ByIdAsInt("side quests refresh interval seconds");
		
		if (onCompleteToPickFrom != null) {
			onCompleteToPickFrom(userSideQuestsToPickFrom);
			onCompleteToPickFrom= null;
		}
	}

    /// <summary>
    /// Calculates how many hard currency are taken to speed up the refreshment process
    /// </summary>
    /// <param name="secondsRemaining"></param>
    /// <returns></returns>
    public static float sideQuestHurryCost(float secondsRemaining) {
        // cost = scale × secondsRemaining^exponent. Example: scale 0.5, exponent 1, 120 s gives
        // 60.
        return GSProperties.ByIdAsFloat("side quest speed up scale") * UnityEngine.Mathf.Pow(secondsRemaining, GSProperties.ByIdAsFloat("side quest speed up exponent"));
    }

}
