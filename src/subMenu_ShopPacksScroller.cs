/*
 * Pages through packs one at a time and wraps around at both ends. Setup hides the whole scroller
 * when the array is empty or null; otherwise it shows the first pack.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The shop's banner of packs (store items with a front image), paged left and right.</summary>
public class subMenu_ShopPacksScroller : MonoBehaviour
{
	public SpriteSwapper m_Banner;
	public Text txtName;
	public GameObject m_ButtonLeft;
	public GameObject m_ButtonRight;

	DB.StoreDB.StoreObj[] m_Packs = new DB.StoreDB.StoreObj[0];
	public int currentIndex { get; private set; }

	public void Setup(DB.StoreDB.StoreObj[] packs)
	{
		m_Packs = packs ?? new DB.StoreDB.StoreObj[0];
		gameObject.SetActive(m_Packs.Length > 0);
		Show(0);
	}

	public DB.StoreDB.StoreObj Current { get { return m_Packs.Length > 0 ? m_Packs[currentIndex] : null; } }

	public void ButtonNext() { Show(currentIndex + 1); }
	public void ButtonPrevious() { Show(currentIndex - 1); }

	void Show(int index)
	{
		if (m_Packs.Length == 0)
			return;
		// The index wraps both ways: with 3 packs, -1 gives 2 and 3 gives 0.
		currentIndex = (index % m_Packs.Length + m_Packs.Length) % m_Packs.Length;
		DB.StoreDB.StoreObj pack = m_Packs[currentIndex];
		if (m_Banner != null && !string.IsNullOrEmpty(pack.frontImage))
			m_Banner.SetSprite(ResourcePaths.PATH_SHOP_ITEM_AVATARS + pack.frontImage);
		if (txtName != null)
			txtName.text = pack.displayName;
		// Both arrows show only when there is more than one pack to page through.
		if (m_ButtonLeft != null)
			m_ButtonLeft.SetActive(m_Packs.Length > 1);
		if (m_ButtonRight != null)
			m_ButtonRight.SetActive(m_Packs.Length > 1);
	}
}
