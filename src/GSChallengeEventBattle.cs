/*
 * Static record for one battle in a challenge event. It keeps a lazily built index from event id
 * to that event's battles, and a collected flag read from the current user's collected-rewards
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

[System.Serializable]
public class GSChallengeEventBattle : GSStaticData<GSChallengeEventBattle>, IStaticData
{
    public string challengeEventID;
    public int battleIndex;
    public int battleID;
    public int rewardItemID;

    /// <summary>
    /// Built once, on the first lookup, from every entry in data and not rebuilt afterward.
    /// </summary>
    private static Dictionary<string, List<GSChallengeEventBattle>> _byChallengeEventID = null;
    public static List<GSChallengeEventBattle> ByChallengeEventID(string challengeEventID)
    {
        if(_byChallengeEventID == null)
        {
            _byChallengeEventID = new Dictionary<string, List<GSChallengeEventBattle>>();

            foreach(KeyValuePair<string, GSChallengeEventBattle> kvp in GSChallengeEventBattle.data)
            {
                if(!_byChallengeEventID.ContainsKey(kvp.Value.challengeEventID))
                    _byChallengeEventID[kvp.Value.challengeEventID] = new List<GSChallengeEventBattle>();

                _byChallengeEventID[kvp.Value.challengeEventID].Add(kvp.Value);
            }
        }

        if(_byChallengeEventID == null || !_byChallengeEventID.ContainsKey(challengeEventID))
        {
            Debug.LogWarning("couldn't load the battles for " + challengeEventID);
            return null;
        }

        // Returns the cached list itself, so a caller that changes it changes the index.
        return _byChallengeEventID[challengeEventID];
    }

    public GSChallengeEventBattle() { }

    [JsonIgnore]
    public bool collected
    {
        get
        {
            // False when there is no current user or no collected list. Otherwise true only if
            // this battle's id is in that list.
            return BlitzHelper.currentUser != null && BlitzHelper.currentUser.challengeEventBattlesRewardsCollected != null && BlitzHelper.currentUser.challengeEventBattlesRewardsCollected.Contains(this.id);
        }
    }

    public void PostProcessData()
    {

    }
}
