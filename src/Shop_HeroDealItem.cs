/*
 * Fills one deal card from a hero: name, rarity, portrait and progress toward the next rank. That
 * progress is the number of rank-up items the user owns against the number that the hero's class
 * and current rank require. Setup must run first, because it stores the hero, the slot offset and
 * the callback that ButtonSelected later calls with this item. The optional reveal hides the
 * reveal root and shows it again after the delay.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the shop's three daily hero deals: the hero, its rarity and how far its pieces go toward
/// the next rank. Tapping it hands the item to the shop.
/// </summary>
public class Shop_HeroDealItem : MonoBehaviour
{
	public Text txtName;
	public Text txtRankProgress;
	public Text txtRarity;
	public ProgressBarBehaviour progressBar;
	public SimpleCharacterPortrait m_Portrait;
	public GameObject m_RevealRoot;

	Character m_Character;
	Action<Shop_HeroDealItem> m_OnSelected;
	public int m_SlotOffset { get; private set; }

	public void Setup(Character unit, int slotOffset, Action<Shop_HeroDealItem> onSelected, bool playRevealAnim, float revealDelay)
	{
		m_Character = unit;
		m_SlotOffset = slotOffset;
		m_OnSelected = onSelected;
		// A null hero still overwrites the stored fields, so ButtonSelected then does nothing.
		if (unit == null)
			return;
		if (txtName != null)
			txtName.text = unit.localizedName;
		if (txtRarity != null)
			txtRarity.text = unit.localizedDisplayRarity;
		if (m_Portrait != null)
			m_Portrait.Initialize(unit);

		// With no rank-up requirement both stay 0, so the text shows only the owned count and the
		// bar is full.
		int owned = 0, needed = 0;
		DB.CraftingDB.cRequirement req = DB.ClassDB.GetRankupItem(unit.classID, unit.rank);
		if (req != null)
		{
			needed = req.reqVal;
			if (BlitzHelper.currentUser != null && BlitzHelper.currentUser.items != null)
				BlitzHelper.currentUser.items.TryGetValue(req.reqKey, out owned);
		}
		if (txtRankProgress != null)
			txtRankProgress.text = needed > 0 ? owned + "/" + needed : owned.ToString();
		// Owning 12 of 30 shows "12/30" and fills 0.4, while owning 45 of 30 clamps the fill to 1.
		if (progressBar != null)
			progressBar.SetCurrentFill(needed > 0 ? Mathf.Clamp01((float)owned / needed) : 1f);

		// Unity can't start a coroutine on an inactive object, so the reveal is skipped while the
		// card is hidden.
		if (playRevealAnim && m_RevealRoot != null && gameObject.activeInHierarchy)
			StartCoroutine(Reveal(revealDelay));
	}

	IEnumerator Reveal(float delay)
	{
		m_RevealRoot.SetActive(false);
		yield return new WaitForSeconds(delay);
		m_RevealRoot.SetActive(true);
	}

	public Character GetCharacter()
	{
		return m_Character;
	}

	public void ButtonSelected()
	{
		if (m_OnSelected != null && m_Character != null)
			m_OnSelected(this);
	}
}
