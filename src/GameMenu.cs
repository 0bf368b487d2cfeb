using UnityEngine;

/// <summary>
/// Base of every menu the village opens. VillageManager sets m_MenuType when it instantiates the
/// menu; menus made any other way keep Menu_None and simply hide themselves when closed.
/// </summary>
public class GameMenu : MonoBehaviour
{
	public VillageManager.MenuType m_MenuType = VillageManager.MenuType.Menu_None;

	/// <summary>When set, a tap outside the menu's panel closes it (see TapOutside).</summary>
	protected bool closeOnOutsideTap = false;

	public bool CloseOnOutsideTap { get { return closeOnOutsideTap; } }

	/// <summary>Shows the menu at once (subclass OnEnable runs before any setup), zooping in if it can.</summary>
	public virtual void OpenMenu()
	{
		ZoopAnimation.StartZoop(gameObject, true);
	}

	/// <summary>
	/// Closes through VillageManager when this is the menu it holds for m_MenuType (it then calls
	/// OnMenuClose and hides or unloads the menu); otherwise closes locally.
	/// </summary>
	public virtual void CloseMenu()
	{
		VillageManager vm = VillageManager.Instance;
		if (m_MenuType != VillageManager.MenuType.Menu_None && vm != null && vm.GetMenu(m_MenuType) == this)
		{
			vm.CloseMenu(m_MenuType);
			return;
		}
		OnMenuClose();
		gameObject.SetActive(false);
	}

	/// <summary>Called once as the menu closes, before it is hidden or destroyed.</summary>
	public virtual void OnMenuClose()
	{
	}

	/// <summary>A tap that landed outside the menu's panel (a full-screen backdrop button).</summary>
	public void TapOutside()
	{
		if (closeOnOutsideTap)
			CloseMenu();
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}
