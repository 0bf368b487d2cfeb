/*
 * Shows the standings of the player's brawl. Setup clears the list, shows a small loading
 * indicator and asks the brawl manager for the brawl. Fill then shows or hides the empty state,
 * updates the league header and builds one entry per user sorted by rank. Finally it scrolls to
 * the player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard of the player's current brawl, scrolled to the player.
/// </summary>
public class menu_PvpLeaderboard : GameMenu
{
	[SerializeField] private ScrollBox2 scrollBox;
	[SerializeField] private GameObject leaderboardUserPrefab;
	[SerializeField] private listItem_LeagueHeader leagueHeader;
	[SerializeField] private GameObject emptyState;

	public void Setup()
	{
		scrollBox.Clear();
		if (emptyState != null)
			emptyState.SetActive(false);
		Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f);
		Singleton<BrawlManager>.Instance.GetBrawl(brawl =>
		{
			Singleton<LoadingManager>.Instance.HideSmallLoad();
			// The reply may arrive after the menu was destroyed. Unity's overloaded equality makes
			// this test true then, so nothing is filled.
			if (this == null)
				return;
			Fill(brawl);
		});
	}

	private void Fill(Brawl brawl)
	{
		bool hasUsers = brawl != null && brawl.tier > 0 && brawl.users != null && brawl.users.Count > 0;
		if (emptyState != null)
			emptyState.SetActive(!hasUsers);
		if (leagueHeader != null)
			leagueHeader.Setup(new LeagueHeaderData { brawl = brawl });
		if (!hasUsers)
			return;

		List<BrawlUser> users = new List<BrawlUser>(brawl.users);
		users.Sort((a, b) => a.rank.CompareTo(b.rank));
		List<LeaderboardUserDataEnd> entries = new List<LeaderboardUserDataEnd>(users.Count);
		// This stays 0 when the player is not among the users, and the list then scrolls to the
		// first entry.
		int playerIndex = 0;
		for (int i = 0; i < users.Count; i++)
		{
			entries.Add(new LeaderboardUserDataEnd { user = users[i], tier = brawl.tier, index = i });
			if (users[i].userID == BlitzHelper.currentUser.ID)
				playerIndex = i;
		}
		scrollBox.AddItems<LeaderboardUserDataEnd>(entries, leaderboardUserPrefab);
		scrollBox.ScrollToIndex(playerIndex);
	}
}
