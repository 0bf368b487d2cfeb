using System;
using System.Collections.Generic;
using ServerObjects;
using UnityEngine;

/// <summary>
/// Keeps the player's current brawl: fetched from the server at most once a minute unless forced,
/// with callers of an in-flight fetch queued. Also keeps the finished brawls the player has not
/// yet seen; seen ones are remembered in PlayerPrefs.
/// </summary>
public class BrawlManager : Singleton<BrawlManager>
{
	public static readonly float CACHE_SECONDS = 60f;
	private static readonly string SEEN_ENDED_PREFKEY = "SeenEndedBrawls";

	private Brawl m_Brawl;
	private bool m_HasBrawl;
	private float m_FetchedAt = float.NegativeInfinity;
	private bool m_Fetching;
	private readonly List<Action<Brawl>> m_Waiting = new List<Action<Brawl>>();
	private List<Brawl> m_EndedBrawls;

	/// <summary>
	/// Hands the current brawl (null when the player is in none or the fetch failed) to the callback.
	/// </summary>
	public void GetBrawl(Action<Brawl> callback = null, bool force = false)
	{
		bool fresh = m_HasBrawl && Time.realtimeSinceStartup - m_FetchedAt < CACHE_SECONDS
			&& (m_Brawl == null || m_Brawl.end == 0 || m_Brawl.secondsUntilEnd > 0f);
		if (!force && fresh && !m_Fetching)
		{
			if (callback != null)
				callback(m_Brawl);
			return;
		}
		if (callback != null)
			m_Waiting.Add(callback);
		if (m_Fetching)
			return;
		m_Fetching = true;
		ServerManager.Instance.SendMSG_pvpGetBrawl(OnBrawlResponse);
	}

	private void OnBrawlResponse(ServerObj_Response resp)
	{
		m_Fetching = false;
		if (resp != null && resp.success)
		{
			m_Brawl = resp.brawl;
			m_HasBrawl = true;
			m_FetchedAt = Time.realtimeSinceStartup;
			AddEndedBrawls(resp.endedBrawls);
		}
		else
		{
			Debug.LogWarning("BrawlManager.GetBrawl: no brawl from the server" + (resp != null ? ": " + resp.error : "."));
		}
		Brawl brawl = m_Brawl;
		List<Action<Brawl>> waiting = new List<Action<Brawl>>(m_Waiting);
		m_Waiting.Clear();
		foreach (Action<Brawl> callback in waiting)
			callback(brawl);
	}

	private void AddEndedBrawls(List<Brawl> ended)
	{
		if (ended == null)
			return;
		HashSet<string> seen = SeenIDs();
		foreach (Brawl brawl in ended)
		{
			if (brawl == null || seen.Contains(BrawlKey(brawl)))
				continue;
			if (m_EndedBrawls == null)
				m_EndedBrawls = new List<Brawl>();
			if (!m_EndedBrawls.Exists(b => BrawlKey(b) == BrawlKey(brawl)))
				m_EndedBrawls.Add(brawl);
		}
	}

	/// <summary>
	/// Finished brawls not yet shown, oldest first, or null when there are none.
	/// </summary>
	public List<Brawl> GetEndedBrawls()
	{
		if (m_EndedBrawls == null || m_EndedBrawls.Count == 0)
			return null;
		return new List<Brawl>(m_EndedBrawls);
	}

	/// <summary>
	/// Marks every pending finished brawl as seen, so it is not shown again.
	/// </summary>
	public void ClearEndedBrawls()
	{
		if (m_EndedBrawls == null)
			return;
		HashSet<string> seen = SeenIDs();
		foreach (Brawl brawl in m_EndedBrawls)
			seen.Add(BrawlKey(brawl));
		PlayerPrefs.SetString(SEEN_ENDED_PREFKEY, string.Join(",", seen));
		m_EndedBrawls = null;
	}

	private static string BrawlKey(Brawl brawl)
	{
		return brawl.ID != 0 ? brawl.ID.ToString() : brawl.tier + ":" + brawl.start + ":" + brawl.end;
	}

	private static HashSet<string> SeenIDs()
	{
		string stored = PlayerPrefs.GetString(SEEN_ENDED_PREFKEY, string.Empty);
		HashSet<string> seen = new HashSet<string>();
		if (!string.IsNullOrEmpty(stored))
		{
			foreach (string id in stored.Split(','))
			{
				if (id.Length > 0)
					seen.Add(id);
			}
		}
		return seen;
	}

	public override void Reset()
	{
		m_Brawl = null;
		m_HasBrawl = false;
		m_FetchedAt = float.NegativeInfinity;
		m_Fetching = false;
		m_Waiting.Clear();
		m_EndedBrawls = null;
	}
}
