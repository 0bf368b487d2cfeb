using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Represents a period in which a challenge event is available for players.
/// </summary>

[System.Serializable]
public class GSSchedule : GSStaticData<GSSchedule>, IStaticData {
	
	public string scheduleItemID;

	public DateTime start;
	public DateTime end;
	public float prePhaseHours;
	public float postPhaseHours;

	public string hudBefore;
	public string hudDuring;
	public string hudAfter;

	public string hudIcon;

	public string region;
	public string abTestGroup;
	public int minPlayerLevel 				= -1;
	public int maxPlayerLevel 				= -1;
	public int keyRequired;
	public bool isPersonal;
	public float personalHoursAfterInstall;
	public float personalDurationHours;

	public int pvpTierRequired;

	public string hasCharacter;
	public string doesNotHaveCharacter;

	public bool showsHudBadge = true;
	public float priority;
	public bool enabled;

	/// <summary>
	/// Filters by the current server-side time.
	/// </summary>
	public static List<T> GetSchedulablesForCurrentDate<T>() where T : class, Schedulable  {
		DateTime now = DBTimeHelper.GetCurrentDBDateTime();
		return GetSchedulablesForDateRange<T>(now, now);
	}

	public static List<Schedulable> GetSchedulablesForCurrentDate() {
		return GetSchedulablesForCurrentDate<Schedulable>();
	}

	public static List<T> GetSchedulablesForDateRange<T>(DateTime start, DateTime end) where T : class, Schedulable {
		List<T> challengesForCurrentDate = new List<T>();

		// With no user, level 1 is used.
		int usersLevel = BlitzHelper.currentUser != null ? BlitzHelper.currentUser.GetLevel() : 1;
		string abTestSetting = BlitzPlayerPrefs.GetString("abTest");

		foreach (GSSchedule schedule in GSStaticData<GSSchedule>.data.Values) {
			T currentSchedulable = schedule.GetSchedulable() as T;
			if (currentSchedulable == null) {
				continue; // if schedulable is not the one we want, exit
			}

			// filter by player level
			if (schedule.minPlayerLevel > 0 && usersLevel < schedule.minPlayerLevel || schedule.maxPlayerLevel > 0 && usersLevel > schedule.maxPlayerLevel) {
				continue;
			}
			// filter by A/B test group
			if (schedule.abTestGroup != null && abTestSetting != schedule.abTestGroup) {
				continue;
			}
			// if the schedule did not occurr within the date range, exit
			if (!schedule.isDateWithin(start) && !schedule.isDateWithin(end)) {
				continue;
			}
			challengesForCurrentDate.Add(currentSchedulable); // if the schedule did occur within the date range, add to the list 
		}
		
		// sort
		challengesForCurrentDate = challengesForCurrentDate.OrderBy (x => -x.schedule.priority).ToList();
		return challengesForCurrentDate;
	}
	
	public static List<Schedulable> GetSchedulablesForDateRange(DateTime start, DateTime end) {
		return GetSchedulablesForDateRange<Schedulable>(start, end);
	}

	/// <summary>
	/// Gets the phase.
	/// Iterates over all events to match the requested type and the current date,
	/// so requires constant overhead.
	/// </summary>
	/// <returns>The phase based on the passed typeof ChallengeEvent or StoreEvent.</returns>
	/// <typeparam name="T">The tyep of Challenge or Store to return.</typeparam>
	/// <param name="state">ScheduleState to filter by.</param>
	public static T GetPhase<T>(ScheduleState state) where T : Schedulable {
		// Returns the first match at the current date with an exact runtime type; subclasses of T
		// do not match.
		foreach (Schedulable obj in GetSchedulablesForCurrentDate()) {
			if (obj.GetType() == typeof(T) && obj.schedule.state == state) {
				return (T)obj;
			}
		}
		return default(T);
	}

	public bool isDateWithin(DateTime dateTime) {
		DateTime preStart = this.start.AddHours(-prePhaseHours);
		DateTime postEnd = this.end.AddHours(postPhaseHours);

		// Window includes pre- and post-phase hours, both ends inclusive.
		return (dateTime.CompareTo(preStart) >= 0 && dateTime.CompareTo(postEnd) <= 0);
	}

	public Schedulable GetSchedulable() {
		// Challenge events are checked before store events, so a shared ID resolves to a
		// challenge.
		if (scheduleItemID == null) {
			return null;
		}
		if (GSStaticData<GSChallengeEvent>.data.ContainsKey(scheduleItemID)) {
			return ChallengeEvent.FromStatic( GSStaticData<GSChallengeEvent>.ByID(scheduleItemID), this );
		}
		if (GSStaticData<GSStoreEvent>.data.ContainsKey(scheduleItemID)) {
			return StoreEvent.FromStatic( GSStaticData<GSStoreEvent>.ByID(scheduleItemID), this );
		}
		return null;
	}
	
	// instance methods
	public ScheduleState state {
		get {
			DateTime now = DBTimeHelper.GetCurrentDBDateTime();
			DateTime preStart = start.AddHours(-prePhaseHours);
			DateTime mainStart = start;
			DateTime mainEnd = end;
			DateTime postEnd = end.AddHours(postPhaseHours);
			// Boundaries are exclusive on the upper side, so the exact start instant counts as
			// MainPhase.
			if (now < preStart) {
				return ScheduleState.Future;
			} else if (now < mainStart) {
				return ScheduleState.PrePhase;
			} else if (now < mainEnd) {
				return ScheduleState.MainPhase;
			} else if (now < postEnd) {
				return ScheduleState.PostPhase;
			} else {
				return ScheduleState.Ended;
			}
		}
	}

	public TimeSpan timeRemaining {
		get {
			// Zero outside the main phase.
			if (state != ScheduleState.MainPhase) {
				return TimeSpan.Zero;
			}
			return end - DBTimeHelper.GetCurrentDBDateTime ();
		}
	}

	public string iconText {
		get {
			switch (state) {
			case ScheduleState.PrePhase:
				return this.hudBefore;
			case ScheduleState.MainPhase: 
				// Replaces the {timeRemaining} placeholder with a day/hour/minute/second
				// countdown.
				return this.hudDuring.Replace("{timeRemaining}", TimeStringConverter.SecToString((int)timeRemaining.TotalSeconds, TimeStringConverter.timeFormat.dayHourMinSec_Letters));
			case ScheduleState.PostPhase:
				return this.hudAfter;
			default:
				return null;
			}
		}
	}
	
	public void PostProcessData() {
	}
}
