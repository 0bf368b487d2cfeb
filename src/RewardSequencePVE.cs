using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ServerObjects;

/// <summary>
/// PvE result screen: what the won battle gave. Each hero's exp bar fills from its exp before the
/// battle to its new exp, the currency counts up onto the wallet, the player's exp, items, keys and
/// friendship are listed; then Continue leaves the battle through PostBattleClear.
/// </summary>
public class RewardSequencePVE : MonoBehaviour
{
	public Text m_TitleText;
	public Text m_ExpText;
	public Text m_CurrencyText;
	public Text m_ItemsText;
	public Text m_FriendshipText;
	public RewardXPBar[] m_HeroXPBars = new RewardXPBar[0];
	public RewardCurrency m_Currency;
	public Button m_ContinueButton;
	public float m_MinimumShowTime = 1f;
	public float m_CountDuration = 1f;

	public ServerObj_Response response;
	bool m_CanContinue;

	public void Setup(ServerObj_Response resp)
	{
		response = resp;
		gameObject.SetActive(true);
		if (m_TitleText != null) m_TitleText.text = BattleInitData.levelName;
		if (m_ExpText != null) m_ExpText.text = "+" + (resp.userExpAdded != null ? resp.userExpAdded.Sum() : 0);
		if (m_CurrencyText != null)
		{
			m_CurrencyText.text = BattleOverData.currencyGained == null ? "0" :
				string.Join(", ", BattleOverData.currencyGained.Select(c => c.amount.ToString()).ToArray());
		}
		if (m_ItemsText != null) m_ItemsText.text = (BattleOverData.itemsGained.Count + BattleOverData.keysGained.Count).ToString();
		if (m_FriendshipText != null)
			m_FriendshipText.text = BattleOverData.classFriendshipGained.Values.Sum(d => d.Values.Sum()).ToString();
		// The battle's heroes are copies from its start; the owned units already hold the new exp.
		for (int i = 0; i < m_HeroXPBars.Length; i++)
		{
			Character before = BattleInitData.heroes != null && i < BattleInitData.heroes.Length ? BattleInitData.heroes[i] : null, unit = null;
			bool shown = before != null && BlitzHelper.currentUser.units.TryGetValue(before.unitID, out unit);
			m_HeroXPBars[i].gameObject.SetActive(shown);
			if (shown) m_HeroXPBars[i].ShowExpGainAnimated(unit, unit.exp - before.exp);
		}
		if (m_ContinueButton != null)
		{
			m_ContinueButton.onClick.RemoveAllListeners();
			m_ContinueButton.onClick.AddListener(ButtonContinue);
		}
		StartCoroutine(EnableContinue());
	}

	IEnumerator EnableContinue()
	{
		m_CanContinue = false;
		currAddedObj gained = BattleOverData.currencyGained != null ? BattleOverData.currencyGained.FirstOrDefault() : null;
		if (m_Currency != null && gained != null)
		{
			m_Currency.Init(CurrencyManager.getCurrency(gained.currencyType) - gained.amount, gained.amount);
			for (float t = 0f; t <= m_CountDuration; t += Time.deltaTime)
			{
				m_Currency.UpdateCurrency(t / m_CountDuration);
				yield return null;
			}
			m_Currency.UpdateCurrency(1f);
		}
		yield return new WaitForSeconds(m_MinimumShowTime);
		m_CanContinue = true;
	}

	public void ButtonContinue()
	{
		if (!m_CanContinue) return;
		m_CanContinue = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene("PostBattleClear");
	}
}
