/*
 * Schedules and cancels rich iOS notifications through the server, keeping at most one pending
 * notification per type. A request goes ahead only if the static entry has display text, any
 * existing notification is handled, the total delay beats the minimum and the local fire hour is
 * outside a restricted window. The server's reply supplies the message id and push time, which are
 * stored in PlayerPrefs under keys built from the type name. Those two prefs are the only record
 * that IsNotificationScheduled and CancelNotification read.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

public class PushNotificationManager : Singleton<PushNotificationManager>
{

	/// <summary>
	/// Each prefix is joined with the enum type name, so every type has exactly one id slot and one
	/// time slot.
	/// </summary>
	static readonly string NOTIFICATION_SCHEDULE_ID_PREFKEY_PREFIX = "NotificationScheduledID_";
	static readonly string NOTIFICATION_SCHEDULE_TIME_PREFKEY_PREFIX = "NotificationScheduledTime_";
   
	/// <summary>
	/// A type listed more than once is cancelled just once, because the first cancel blanks its
	/// time pref and later calls return early.
	/// </summary>
	public void GameStarted()
	{
		foreach (GSRichIOSNotification staticNotification in GSStaticData<GSRichIOSNotification>.data.Values)
		{
			if (staticNotification.cancelOnLogin)
			{
				CancelNotification(staticNotification.type);
			}
		}
	}

	public void ScheduleNotification(RichIOSNotificationType notificationType, int notificationIDIndex = 0, int periodSeconds = 0, bool cancelExisting = true)
	{
		GSRichIOSNotification staticNotification = GSRichIOSNotification.ByTypeAndIndex(notificationType, notificationIDIndex);
		// Entries with no display text are skipped without a log.
		if (staticNotification == null || Core.Str.IsEmpty(staticNotification.localizedDisplayText))
		{
			return;
		}

		// With cancelExisting, any pending notification of this type is cancelled before the
		// checks below, even if those checks then reject the new one; otherwise an unexpired one
		// blocks the request.
		if (cancelExisting)
		{
			CancelNotification(notificationType);
		}
		else if (IsNotificationScheduled(notificationType))
		{
			Debug.Log("PushNotificationManager.ScheduleNotification: Will not schedule notification of type " + notificationType.ToString() + " with id " + staticNotification.id + ". A notification with the same type is already scheduled.");
			return;
		}

		// Example: periodSeconds 3600 plus delaySeconds 600 gives 4200 seconds.
		periodSeconds += staticNotification.delaySeconds;

		int minimumAllowedPeriod = GSProperties.ByIdAsInt("minimum notification period");
		// A period equal to the minimum is rejected too.
		if (periodSeconds <= minimumAllowedPeriod)
		{
			Debug.Log("PushNotificationManager.ScheduleNotification: Will not schedule notification of type " + notificationType.ToString() + " with id " + staticNotification.id + ". It would have a period(" + periodSeconds + ") below the minimum allowable length.");
			return;
		}

		DateTime scheduledTime = DateTime.Now;
		scheduledTime = scheduledTime.AddSeconds(periodSeconds);
		int scheduledHour = scheduledTime.TimeOfDay.Hours;

		int restrictionHourStart = GSProperties.ByIdAsInt("notification restriction start hour");
		int restrictionHourEnd = GSProperties.ByIdAsInt("notification restriction end hour");

		// This blocks a window that wraps midnight, measured in local time: with start 22 and end
		// 8, hours 22, 23 and 0 through 7 are refused, while 8 through 21 pass.
		if (scheduledHour >= restrictionHourStart || scheduledHour < restrictionHourEnd)
		{
			Debug.Log("PushNotificationManager.ScheduleNotification: Will not schedule notification of type " + notificationType.ToString() + " with id " + staticNotification.id + ". It would be scheduled(" + scheduledHour + ") during a restricted hour.");
			return;
		}

		Debug.Log("PushNotificationManager.ScheduleNotification: Scheduling notification " + staticNotification.id + " at " + scheduledTime.ToLongTimeString() + ".");
		// The prefs are written only in this callback, so until the server replies the type still
		// reads as unscheduled.
		ServerManager.Instance.SendMSG_scheduleRichIOSNotification(periodSeconds, staticNotification.localizedDisplayText, staticNotification.image, delegate(ServerObjects.ServerObj_Response obj)
		{
			NotificationScheduled(notificationType.ToString(), staticNotification.id, obj);
		});
	}

	public void CancelNotification(RichIOSNotificationType notificationType)
	{
		CancelNotification(notificationType.ToString());
	}

	bool IsNotificationScheduled(RichIOSNotificationType notificationType)
	{
		int _;
		return IsNotificationScheduled(notificationType.ToString(), out _);
	}

	bool IsNotificationScheduled(string notificationTypeName, out int timeSeconds)
	{
		timeSeconds = 0;
		// A missing or blanked pref is the empty string, which fails to parse and so counts as not
		// scheduled.
		string notificationTimePref = PlayerPrefs.GetString(NOTIFICATION_SCHEDULE_TIME_PREFKEY_PREFIX + notificationTypeName, Core.Str.EMPTY);
		if (int.TryParse(notificationTimePref, out timeSeconds))
		{
			// A stored push time that is not later than the current DB timestamp also counts as
			// not scheduled.
			return timeSeconds > (int)DBTimeHelper.GetCurrentDBTimestamp();
		}

		return false;
	}

	/// <summary>
	/// The cancel request is sent with no callback, and the prefs are blanked at once without
	/// waiting for the server.
	/// </summary>
	void CancelNotification(string notificationTypeName)
	{
		int notificationTimeSeconds;
		if (!IsNotificationScheduled(notificationTypeName, out notificationTimeSeconds))
		{
			return;
		}

		string notificationIDPref = PlayerPrefs.GetString(NOTIFICATION_SCHEDULE_ID_PREFKEY_PREFIX + notificationTypeName, Core.Str.EMPTY);

		Debug.Log("PushNotificationManager.CancelNotification: Canceling notification " + notificationTypeName + " with id " + notificationIDPref + ".");
		ServerManager.Instance.SendMSG_cancelRichIOSNotification(notificationIDPref, null);

		PlayerPrefs.SetString(NOTIFICATION_SCHEDULE_ID_PREFKEY_PREFIX + notificationTypeName, Core.Str.EMPTY);
		PlayerPrefs.SetString(NOTIFICATION_SCHEDULE_TIME_PREFKEY_PREFIX + notificationTypeName, Core.Str.EMPTY);
	}

	/// <summary>
	/// A null response leaves the prefs untouched, so the type stays unscheduled; pushTime is
	/// treated as seconds after the Unix epoch only to build the log text.
	/// </summary>
	void NotificationScheduled(string notificationTypeName, string notificationID, ServerObjects.ServerObj_Response responseObject)
	{
		if (responseObject != null)
		{
			DateTime pushTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
			pushTime = pushTime.AddSeconds(responseObject.pushTime);
			Debug.Log("PushNotificationManager.NotificationScheduled: Notification " + notificationID + " of type " + notificationTypeName + " scheduled for " + pushTime.ToLongTimeString() + ".");

			PlayerPrefs.SetString(NOTIFICATION_SCHEDULE_ID_PREFKEY_PREFIX + notificationTypeName, responseObject.msgID);
			PlayerPrefs.SetString(NOTIFICATION_SCHEDULE_TIME_PREFKEY_PREFIX + notificationTypeName, responseObject.pushTime.ToString());
		}
	}
}
