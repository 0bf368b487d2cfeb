/*
 * Models a challenge event from static data and picks which scheduled event the game should show.
 * GSChallengeEvent holds the static record and derives its battle list and completion from
 * GSChallengeEventBattle. ChallengeEvent copies such a record through JSON and attaches a
 * GSSchedule. pastEvent, currentEvent and futureEvent query the schedule by phase, and
 * releventEvent chooses among them, remembering its pick and that pick's schedule state in static
 * fields. SeenToday and MarkSeen share a per-event player-prefs key that holds the last view time.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

[Serializable]
public class GSChallengeEvent : GSStaticData<GSChallengeEvent>, IStaticData
{
    public string title;
    public string useOnlyProperty;
    public string aboveFightText;
    public string mainBackgroundImage;
    public string story;
    public string allBattlesCompleteMessage;

    [JsonIgnore]
    public System.Collections.Generic.List<GSChallengeEventBattle> battles
    {
        get
        {
            // The list is looked up on every read, not stored. ByChallengeEventID logs a warning
            // and returns null when the event has no battles.
            return GSChallengeEventBattle.ByChallengeEventID(this.id);
        }
    }

    public bool completed
    {
        get
        {
            // A null battle list gives false. An empty list gives true, since All holds when there
            // are no elements.
            return battles != null && battles.All(x => x.collected);
        }
    }

    public void PostProcessData()
    {

    }
}

public class ChallengeEvent : GSChallengeEvent, Schedulable
{
    public GSSchedule schedule { get; set; }

    private static ChallengeEvent _relevantEvent = null;
    private static ScheduleState _relevantEventState;
    public static ChallengeEvent FromStatic(GSChallengeEvent challengeEvent, GSSchedule schedule)
    {
        // The JSON round trip copies the serialized fields of the static record into a new
        // ChallengeEvent. battles is JsonIgnore, so the copy looks it up again on access.
        string json = JsonConvert.SerializeObject(challengeEvent);
        ChallengeEvent e = JsonConvert.DeserializeObject<ChallengeEvent>(json);
        e.schedule = schedule;

        return e;
    }

    public static ChallengeEvent pastEvent
    {
        get
        {
            return GSSchedule.GetPhase<ChallengeEvent>(ScheduleState.PostPhase);
        }
    }

    public static ChallengeEvent currentEvent
    {
        get
        {
            return GSSchedule.GetPhase<ChallengeEvent>(ScheduleState.MainPhase);
        }
    }

    public static ChallengeEvent futureEvent
    {
        get
        {
            return GSSchedule.GetPhase<ChallengeEvent>(ScheduleState.PrePhase);
        }
    }

    public static ChallengeEvent releventEvent
    {
        get
        {
            //Cache the result if we haven't moved into a new schedule phase
            if (_relevantEvent == null || _relevantEvent.schedule.state != _relevantEventState || ChallengeEvent.currentEvent != null)
            {
                ChallengeEvent past = ChallengeEvent.pastEvent;
                ChallengeEvent current = ChallengeEvent.currentEvent;
                ChallengeEvent future = ChallengeEvent.futureEvent;

                DateTime dt = DBTimeHelper.GetCurrentDBDateTime();
                
                // A running event wins outright and no state is stored for it. While currentEvent
                // is non-null, the outer condition re-enters this block on every read.
                if (current != null)
                {
                    _relevantEvent = current;
                    return _relevantEvent;
                }

                // A missing side keeps TimeSpan.MaxValue so it loses any comparison. With both
                // missing, the tie picks past, which is null.
                TimeSpan pastTimeSpan = TimeSpan.MaxValue;
                TimeSpan futureTimespan = TimeSpan.MaxValue;

                if (past != null)
                {
                    pastTimeSpan = dt - past.schedule.end;
                }

                if (future != null)
                {
                    futureTimespan = future.schedule.start - dt;
                }

                

                // The nearer event wins and ties go to the past one: an event that ended 2 hours
                // ago beats one starting in 5 hours.
                if (pastTimeSpan <= futureTimespan)
                {
                    _relevantEvent = past;
                }
                else if (futureTimespan < pastTimeSpan)
                {
                    _relevantEvent = future;
                }

                if(_relevantEvent != null)
                {
                    // Stored so a later read can tell when the cached event's schedule has moved
                    // to another phase.
                    _relevantEventState = _relevantEvent.schedule.state;
                }
            }

            return _relevantEvent;

        }
    }

    public bool SeenToday
    {
        get
        {
            int lastVisited = BlitzPlayerPrefs.GetInt("ChallengeEventSeen" + this.id, 0);
            // This is a rolling 86400-second window from the last MarkSeen, not a calendar day.
            // With no stored key, the value read is 0.
            return DBTimeHelper.GetCurrentDBTimestamp() - lastVisited < 86400;
        }
    }


    public void MarkSeen()
    {
        BlitzPlayerPrefs.SetInt("ChallengeEventSeen" + this.id, (int)DBTimeHelper.GetCurrentDBTimestamp());
    }
}
