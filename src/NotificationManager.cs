using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-game badges ("new", "action available") keyed by (type, category, id). UI parts
/// (NotificationHandler) listen to OnNotificationsChanged and show a dot while a matching entry exists.
/// </summary>
public class NotificationManager
{
	public enum NotificationType { New, ActionAvailable }
	public enum NotificationCategory { DailyGoal, Hero, Pvp }

	public delegate void NotificationsChanged();
	public static event NotificationsChanged OnNotificationsChanged;

	static NotificationManager s_Instance;

	readonly HashSet<long> m_Active = new HashSet<long>();

	public static NotificationManager Get()
	{
		if (s_Instance == null)
			s_Instance = new NotificationManager();
		return s_Instance;
	}

	/// <summary>Forgets every notification (restart).</summary>
	public static void Reset()
	{
		s_Instance = null;
	}

	static long Key(int id, NotificationType type, NotificationCategory category)
	{
		return ((long)(((int)category) * 8 + (int)type) << 32) | (uint)id;
	}

	public static void Notify(int id, NotificationType type, NotificationCategory category)
	{
		if (Get().m_Active.Add(Key(id, type, category)))
			Changed();
	}

	public bool HasNotification(int id, NotificationType type, NotificationCategory category)
	{
		return m_Active.Contains(Key(id, type, category));
	}

	public bool HasNotifications(NotificationType type, NotificationCategory category)
	{
		long mask = (long)(((int)category) * 8 + (int)type) << 32;
		foreach (long k in m_Active)
			if ((k & ~0xFFFFFFFFL) == mask)
				return true;
		return false;
	}

	/// <summary>True when any notification of any type is held for that id in that category.</summary>
	public bool HasAnyFor(int id, NotificationCategory category)
	{
		foreach (NotificationType t in System.Enum.GetValues(typeof(NotificationType)))
			if (HasNotification(id, t, category))
				return true;
		return false;
	}

	public void ClearNotification(int id, NotificationType type, NotificationCategory category, bool notifyListeners)
	{
		if (m_Active.Remove(Key(id, type, category)) && notifyListeners)
			Changed();
	}

	public void ClearNotifications(NotificationType type, NotificationCategory category, bool notifyListeners)
	{
		long mask = (long)(((int)category) * 8 + (int)type) << 32;
		if (m_Active.RemoveWhere(k => (k & ~0xFFFFFFFFL) == mask) > 0 && notifyListeners)
			Changed();
	}

	/// <summary>
	/// Recomputes the hero "action available" badges: a hero can rank up when the player owns the
	/// items (or currency) its next rank asks for.
	/// </summary>
	public static void UpdateUpgradeNotifications()
	{
		NotificationManager nm = Get();
		LocalUser user = BlitzHelper.currentUser;
		long mask = (long)(((int)NotificationCategory.Hero) * 8 + (int)NotificationType.ActionAvailable) << 32;
		HashSet<long> before = new HashSet<long>(nm.m_Active);
		nm.m_Active.RemoveWhere(k => (k & ~0xFFFFFFFFL) == mask);
		if (user != null && user.units != null)
		{
			foreach (Character unit in user.units.Values)
			{
				if (unit != null && CanRankUp(user, unit))
					nm.m_Active.Add(Key(unit.unitID, NotificationType.ActionAvailable, NotificationCategory.Hero));
			}
		}
		if (!before.SetEquals(nm.m_Active))
			Changed();
	}

	static bool CanRankUp(LocalUser user, Character unit)
	{
		DB.CraftingDB.cRequirement req = DB.ClassDB.GetRankupItem(unit.classID, unit.rank);
		if (req == null || req.reqVal <= 0)
			return false;
		if (req.craftingReqType == DB.CraftingDB.CURRENCY_CRAFTING_REQUIREMENT_TYPE)
			return CurrencyManager.getCurrency(req.reqKey) >= req.reqVal;
		int owned;
		return user.items != null && user.items.TryGetValue(req.reqKey, out owned) && owned >= req.reqVal;
	}

	static void Changed()
	{
		if (OnNotificationsChanged != null)
			OnNotificationsChanged();
	}
}
