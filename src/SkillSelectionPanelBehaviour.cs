/*
 * The panel gives each button the skill at the same index and hides the buttons past the end of
 * the list, and a clicked button calls back to the panel with its index. SkillPressed checks the
 * index and the button's interactable flag, moves the selection indicator, shows the tooltip at
 * the button's horizontal position and raises onSkillSelected. Awake links a tap on the tooltip to
 * dismissTooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The row of skill buttons on a hero's turn. A press raises onSkillSelected(index, true); a skill
/// on cooldown, locked or not enabled is not interactable.
/// </summary>
public class SkillSelectionPanelBehaviour : MonoBehaviour
{
	public delegate void skillSelected(int skillIndex, bool userInitiated);
	public event skillSelected onSkillSelected;

	public SkillSelectionButton[] mSkillButtons = new SkillSelectionButton[0];
	public RectTransform mSelectionIndicator;
	public SkillToolTipBehaviour mTooltip;
	public bool tutorialSkillSelected;

	List<Skill> m_Skills = new List<Skill>();

	public List<Skill> skills { get { return m_Skills; } }

	void Awake()
	{
		if (mTooltip != null) mTooltip.onTooltipTapped += dismissTooltip;
	}

	public void init(List<Skill> data)
	{
		// A null list becomes an empty one, so every button is hidden and every later press is
		// refused.
		m_Skills = data ?? new List<Skill>();
		gameObject.SetActive(true);
		for (int i = 0; i < mSkillButtons.Length; i++)
		{
			if (mSkillButtons[i] == null) continue;
			Skill s = i < m_Skills.Count ? m_Skills[i] : null;
			mSkillButtons[i].Setup(this, i, s);
		}
	}

	/// <summary>The tooltip under the panel hides with it.</summary>
	public void hide()
	{
		gameObject.SetActive(false);
	}

	public void dismissTooltip()
	{
		if (mTooltip != null && mTooltip.isActiveAndEnabled) mTooltip.FadeOut();
	}

	/// <summary>Button press (also callable directly as a tap on button index).</summary>
	public void SkillPressed(int index)
	{
		// Rejects indices outside the skill list, so index 3 with three skills does nothing. An
		// index that has no button slot still passes.
		if (index < 0 || index >= m_Skills.Count) return;
		// Presses are refused while the button's own flag is off, even when called directly
		// without a click.
		if (index < mSkillButtons.Length && mSkillButtons[index] != null && !mSkillButtons[index].interactable) return;
		tutorialSkillSelected = true;
		if (mSelectionIndicator != null && index < mSkillButtons.Length && mSkillButtons[index] != null)
			mSelectionIndicator.position = mSkillButtons[index].transform.position;
		if (mTooltip != null && index < mSkillButtons.Length && mSkillButtons[index] != null)
			mTooltip.ShowSkill(m_Skills[index], mSkillButtons[index].transform.localPosition.x);
		if (onSkillSelected != null) onSkillSelected(index, true);
	}
}

/// <summary>One skill button of SkillSelectionPanelBehaviour.</summary>
public class SkillSelectionButton : MonoBehaviour
{
	public Button mButton;
	public Image mIconMask;
	public Text mCooldownText;
	public SpriteSwapper mIcon;
	bool m_Interactable = true;
	int m_Index;
	SkillSelectionPanelBehaviour m_Panel;

	public bool interactable
	{
		get { return m_Interactable; }
		set
		{
			// The flag is kept apart from the Button so that SkillPressed can check it even when
			// no Button is assigned.
			m_Interactable = value;
			if (mButton != null) mButton.interactable = value;
		}
	}

	public void Setup(SkillSelectionPanelBehaviour panel, int index, Skill skill)
	{
		m_Panel = panel;
		m_Index = index;
		// With no skill the button is hidden, and its earlier listener and interactable state are
		// kept.
		gameObject.SetActive(skill != null);
		if (skill == null) return;
		// An unlocked, enabled skill with cooldown 2 gives a button that can't be pressed and
		// shows "2". Cooldown 0 shows no text.
		interactable = !skill.isLocked && skill.currentCooldown <= 0 && skill.isEnabled;
		if (mCooldownText != null) mCooldownText.text = skill.currentCooldown > 0 ? skill.currentCooldown.ToString() : string.Empty;
		if (mIcon != null && !string.IsNullOrEmpty(skill.img)) mIcon.SetSprite(skill.img);
		if (mButton != null)
		{
			// Listeners are cleared first so that repeated init calls don't add another Pressed
			// call to each click.
			mButton.onClick.RemoveAllListeners();
			mButton.onClick.AddListener(Pressed);
		}
	}

	public void Pressed()
	{
		if (m_Panel != null) m_Panel.SkillPressed(m_Index);
	}
}
