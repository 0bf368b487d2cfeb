using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ServerObjects;

/// <summary>
/// PvE result screen: what the won battle gave (currency, items, keys, friendship), then Continue
/// leaves the battle through PostBattleClear.
/// </summary>
public class RewardSequencePVE : MonoBehaviour
{
	public Text m_TitleText;
	public Text m_CurrencyText;
	public Text m_ItemsText;
	public Text m_FriendshipText;
	public Button m_ContinueButton;
	public float m_MinimumShowTime = 1f;

	public ServerObj_Response response;
	bool m_CanContinue;

	public void Setup(ServerObj_Response resp)
	{
		response = resp;
		gameObject.SetActive(true);
		if (m_TitleText != null) m_TitleText.text = BattleInitData.levelName;
		if (m_CurrencyText != null)
		{
			m_CurrencyText.text = BattleOverData.currencyGained == null ? "0" :
				string.Join(", ", BattleOverData.currencyGained.Select(c => c.amount.ToString()).ToArray());
		}
		if (m_ItemsText != null) m_ItemsText.text = (BattleOverData.itemsGained.Count + BattleOverData.keysGained.Count).ToString();
		if (m_FriendshipText != null)
			m_FriendshipText.text = BattleOverData.classFriendshipGained.Values.Sum(d => d.Values.Sum()).ToString();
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
