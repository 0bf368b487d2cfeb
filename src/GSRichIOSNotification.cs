/*
 * Holds iOS rich notification records. PostProcessData files each record into a static table keyed
 * by RichIOSNotificationType, and ByTypeAndIndex reads from that table. Each list stays sorted by
 * the record's index field through insertion. As a result, ByTypeAndIndex can only return records
 * whose PostProcessData has already run.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Represents a rich notification on iOS.
/// </summary>
[System.Serializable]
public class GSRichIOSNotification : GSStaticData<GSRichIOSNotification>, IStaticData {

	public string type = String.Empty;
	public int index;
	public int delaySeconds;
	public string displayText = String.Empty;
	public string localizedDisplayText = String.Empty;
	public string image = String.Empty;
	public bool cancelOnLogin;
	
	private static Dictionary<RichIOSNotificationType, List<GSRichIOSNotification>> staticNotificationsByType = new Dictionary<RichIOSNotificationType, List<GSRichIOSNotification>>();
	private static string[] notificationTypeNames = null;

	public static GSRichIOSNotification ByTypeAndIndex(RichIOSNotificationType notificationType, int notificationIDIndex) {
		if (!staticNotificationsByType.ContainsKey(notificationType)) {
			Debug.LogError("GSRichIOSNotification.ScheduleNotification: Notification of type " + notificationType.ToString() + " is not recognized.");
			return null;
		}
		// An out-of-range index falls back to position 0. For example, asking for 5 when there are
		// 3 entries returns the first entry.
		if (notificationIDIndex < 0 || notificationIDIndex >= staticNotificationsByType[notificationType].Count) {
			notificationIDIndex = 0;
		}
		GSRichIOSNotification staticData = staticNotificationsByType[notificationType][notificationIDIndex];
		// The position and the index field differ when indices are not 0, 1, 2 and so on. For
		// example, with indices 0 and 2, position 1 holds index 2 and logs this error.
		if (notificationIDIndex != staticData.index) {
			Debug.LogError("GSRichIOSNotification.ByTypeAndIndex: Notification with id " + staticData.id + " and index " + staticData.index + " is out of place at index " + notificationIDIndex + ".");
		}
		return staticData;
	}


	public void PostProcessData() {
		if (notificationTypeNames == null) {
			// Enum names are read once and kept for all records.
			notificationTypeNames = System.Enum.GetNames(typeof(RichIOSNotificationType));
		}
		RichIOSNotificationType notificationType = RichIOSNotificationType.None;
		for (int i = 0; i < notificationTypeNames.Length; i++) {
			if (Core.Str.Equals(type, notificationTypeNames[i])) {
				// Casting the position to the enum relies on the enum values running 0, 1, 2 and
				// so on in declaration order.
				notificationType = (RichIOSNotificationType) i;
				break;
			}
		}
		// A record with an unrecognized type is still filed, under None.
		if (notificationType == RichIOSNotificationType.None) {
			Debug.LogError("GSRichIOSNotification.PostProcessData: Notification with id " + this.id + " has the unrecognized type " + type + ".");
		}
		if (!staticNotificationsByType.ContainsKey(notificationType)) {
			staticNotificationsByType.Add(notificationType, new List<GSRichIOSNotification>());
		}
		// This check keeps a record from being added twice if PostProcessData runs on it again.
		if (!staticNotificationsByType[notificationType].Contains(this)) {
			int insertionIndex = -1;
			for (int i = 0; i < staticNotificationsByType[notificationType].Count; i++) {
				// The record goes before the first entry with a larger index. Equal indices go
				// after the existing ones, so processing order is kept.
				if (this.index < staticNotificationsByType[notificationType][i].index) {
					insertionIndex = i;
					break;
				}
			}
			if (insertionIndex >= 0) {
				staticNotificationsByType[notificationType].Insert(insertionIndex, this);
			} else {
				staticNotificationsByType[notificationType].Add(this);
			}
		}
		this.localizedDisplayText = LocUtil.Localize(this.displayText);
	}
}
