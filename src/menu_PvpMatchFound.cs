using System.Collections.Generic;
using ServerObjects;
using UnityEngine;

/// <summary>
/// Opponent choice of the arena: one card per opponent of the matchmaking reply; fighting one
/// opens the versus screen against it.
/// </summary>
public class menu_PvpMatchFound : GameMenu
{
	public RectTransform opponentsParent;

	private readonly List<listItem_PvpOpponent> m_Opponents = new List<listItem_PvpOpponent>();
	private ServerObj_Response m_Response;

	public void Setup(ServerObj_Response resp)
	{
		m_Response = resp;
		foreach (listItem_PvpOpponent item in m_Opponents)
		{
			if (item != null)
				Destroy(item.gameObject);
		}
		m_Opponents.Clear();
		if (resp == null || resp.oppData == null)
			return;
		foreach (pvpOppData data in resp.oppData)
		{
			listItem_PvpOpponent item = listItem_PvpOpponent.Instantiate(data, Fight);
			item.transform.SetParent(opponentsParent != null ? opponentsParent : transform, false);
			m_Opponents.Add(item);
		}
	}

	private void Fight(pvpOppData opponent)
	{
		AudioManager.Instance.PlayButtonSound(AudioManager.ButtonType.START_BATTLE);
		// The chosen opponent goes first; the team select fights oppData[0].
		List<pvpOppData> ordered = new List<pvpOppData>(m_Response.oppData);
		ordered.Remove(opponent);
		ordered.Insert(0, opponent);
		m_Response.oppData = ordered.ToArray();
		foreach (listItem_PvpOpponent item in m_Opponents)
		{
			if (item != null)
				item.gameObject.SetActive(false);
		}
		ServerObj_Response resp = m_Response;
		VillageManager.Instance.OpenMenuAsync<menu_PvpVersusMenu>(VillageManager.MenuType.menu_PvpVersusMenu, menu =>
		{
			menu.Setup(resp);
			gameObject.SetActive(false);
		});
	}
}
