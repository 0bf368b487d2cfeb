/*
 * Plays a story as a sequence of entries, advancing one entry per Continue call. Setup stores the
 * story and an optional completion action, may report the story's hideKey to the server, and shows
 * the first entry before activating the popup. Each Continue plays the entry's voice-over and sets
 * the floating image, background, focus highlight and the orientation panel's text and avatar.
 * Past the last entry the popup closes, first fading out the background if the last entry had one.
 * Close hides everything, unloads sprites, resets the index and invokes the completion action
 * once. While m_IsFading is set, Continue is ignored, and the battle UI is made transparent while
 * the popup is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Core;
using DB;
using System;
using UnityEngine.Events;

public class StoryPopup : MonoBehaviour
{
	[SerializeField]
	private Button m_ContinueScreenwideButton;

    [SerializeField]
    private SpriteSwapper m_Background;

    [SerializeField]
    private Image m_FullBackground;

    [SerializeField]
    private GameObject m_DarkBackground;

    [SerializeField]
    private SpriteSwapper m_FloatingImage;

    [SerializeField]
    private RectTransform m_FocusObject;

    /// <summary>
    /// This action is set by Setup and cleared and invoked once by Close.
    /// </summary>
    private UnityAction m_CompleteAction;

    private StoryDB.BattleStory m_ActiveStory;

    /// <summary>
    /// -1 means no entry is shown; Continue increments before reading, so the first call shows
    /// entry 0.
    /// </summary>
    private int m_CurrentStoryIndex = -1;

    /// <summary>
    /// This is set while a DOTween fade runs, and Continue does nothing until it clears.
    /// </summary>
    private bool m_IsFading;

	/// <summary>
	/// There is one panel per PopupOrientation value, indexed by that value's integer.
	/// </summary>
	[SerializeField]
	private Orientation[] m_Orientations = new Orientation[Enum.GetValues(typeof(StoryDB.BattleStoryEntry.PopupOrientation)).Length];

	public void Setup(StoryDB.BattleStory story, bool closeManually, UnityAction completeCall = null)
	{
        m_ActiveStory = story;

        // A null completeCall keeps whatever action is already stored.
        if (completeCall != null)
            m_CompleteAction = completeCall;

        // A positive hideKey is sent through SendMSG_addKey with false; the step is skipped when
        // there is no ServerManager.
        if (m_ActiveStory != null && ServerManager.Instance != null && m_ActiveStory.hideKey > 0)
        {
            ServerManager.Instance.SendMSG_addKey(m_ActiveStory.hideKey, false);
        }

        // The first entry is prepared before activation. OnEnable then wires the screenwide
        // button.
        Continue();

        // With closeManually the screenwide button is hidden, so the story can only end through an
        // explicit Close.
        m_ContinueScreenwideButton.gameObject.SetActive(!closeManually);
		this.gameObject.SetActive(true);
	}

	public void Close()
	{
        gameObject.SetActive(false);

		foreach (Orientation orientation in m_Orientations)
		{
			orientation.m_RootGameObject.SetActive(false);
            if (orientation.m_Avatar != null)
                orientation.m_Avatar.UnloadSprite();
		}
        
        m_FloatingImage.gameObject.SetActive(false);
        m_FloatingImage.UnloadSprite();

        m_Background.gameObject.SetActive(false);
        m_Background.UnloadSprite();

        m_ActiveStory = null;
        m_CurrentStoryIndex = -1;

        //Invoke action that should happen on the popup closing.
        if (m_CompleteAction != null)
        {
            // The field is cleared before the call, so a callback that calls Close again does not
            // run twice, and a callback that stores a new action keeps it.
            var prevAction = m_CompleteAction;
            m_CompleteAction = null;
            prevAction();
        }
    }

    void OnEnable()
    {
        // These listeners are added on each enable and removed in OnDisable, so they never pile
        // up.
        m_ContinueScreenwideButton.onClick.AddListener(() => { Continue(); });
        m_ContinueScreenwideButton.onClick.AddListener(() => { Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.CONFIRM_DIALOGUE); });

        Canvas can = this.GetComponent<Canvas>();
        if (can != null)
        {
            // The sorting order is set to 0 and then restored, leaving its final value unchanged.
            int prevOrder = can.sortingOrder;
            can.sortingOrder = 0;
            can.sortingOrder = prevOrder;

        }

        if (BattleUIManager.Instance() != null)
        {
            // The battle UI is hidden while the story shows, and OnDisable restores its alpha to
            // 1.
            BattleUIManager.Instance().GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    void OnDisable()
    {
        m_ContinueScreenwideButton.onClick.RemoveAllListeners();

        if (BattleUIManager.Instance() != null)
        {
            BattleUIManager.Instance().GetComponent<CanvasGroup>().alpha = 1;
        }

        if (m_FocusObject != null)
        {
            m_FocusObject.gameObject.SetActive(false);
        }
    }


    private void Continue()
    {
        if (m_IsFading)
            return;

        m_CurrentStoryIndex++;

        if (m_CurrentStoryIndex >= m_ActiveStory.storyEntry.Length)
        {
            Singleton<AudioManager>.Instance.StopStoryVoiceOver();

            // This checks the entry just shown. If it had a background, the background fades to
            // transparent over 1.9 seconds, then the full background fades over 0.3 seconds. Both
            // colours are reset to opaque for the next story before Close runs.
            if (!string.IsNullOrEmpty(m_ActiveStory.storyEntry[m_CurrentStoryIndex-1].bgID))
            {
                //fade out
                m_IsFading = true;
                m_Background.myImg.DOColor(new Color(1f, 1f, 1f, 0f), 1.9f).OnComplete(() =>
                {
                    m_FullBackground.DOColor(new Color(0f, 0f, 0f, 0f), 0.3f).OnComplete(() =>
                    {
                        m_FullBackground.color = new Color(0f, 0f, 0f, 1f);
                        m_Background.myImg.color = new Color(1f, 1f, 1f, 1f);
                        m_IsFading = false;
                        Close();
                    });
                });

                // Returning here keeps Close from running until the fade completes.
                return;
            }

            Close();
            return;
        }
        // The voice-over is keyed by story ID and entry index.
        Singleton<AudioManager>.Instance.PlayStoryVoiceOver(m_ActiveStory.ID, m_CurrentStoryIndex);

        StoryDB.BattleStoryEntry currentEntry = m_ActiveStory.storyEntry[m_CurrentStoryIndex];

		// A non-negative orientation overrides popupOrientation, while a negative one keeps the
		// value already on the entry.
		if (currentEntry.orientation >= 0)
		{
			currentEntry.popupOrientation = (StoryDB.BattleStoryEntry.PopupOrientation)currentEntry.orientation;
		}

        SetFloatingImage(currentEntry);
        SetBackground(currentEntry);

        // Two named objects are excluded from focus highlighting.
        if (!string.IsNullOrEmpty(currentEntry.focusObject))
        {
            if (currentEntry.focusObject != "Button_Summoner" &&
                currentEntry.focusObject != "UI_Keys_Skeleton")
            {
                m_FocusObject.gameObject.SetActive(true);

                // When the target is found, the highlight moves under it as the first child and is
                // centred there. When it is not found, the highlight is still shown wherever it
                // was last parented.
                if (GameObject.Find(currentEntry.focusObject) != null)
                {
                    GameObject objectToFocus = GameObject.Find(currentEntry.focusObject);
                    m_FocusObject.gameObject.transform.SetParent(objectToFocus.transform);
                    m_FocusObject.gameObject.transform.SetAsFirstSibling();
                    m_FocusObject.gameObject.transform.position = Vector3.zero;
                    m_FocusObject.anchoredPosition = Vector2.zero;
                }

                // The entry's focusScale is used, except for Img_HP, which gets a fixed scale of
                // 5.
                m_FocusObject.transform.localScale = new Vector3(currentEntry.focusScale, currentEntry.focusScale, 1f);

                //set a specific scale for healthbar focus.
                if (currentEntry.focusObject == "Img_HP")
                {
                    m_FocusObject.transform.localScale = new Vector3(5f,5f,1f);
                }
            }
        }
        else if (m_FocusObject != null)
        {
            // With no focus target, the highlight returns under the popup and is hidden.
            m_FocusObject.gameObject.transform.SetParent(this.gameObject.transform);
            m_FocusObject.gameObject.SetActive(false);
        }

        // Only the panel for the entry's orientation is shown. Other panels that are active get
        // hidden and their avatars unloaded.
        for (int i = 0; i < m_Orientations.Length; i++)
        {
            if (i == (int)currentEntry.popupOrientation)
            {
                // An empty txt leaves the panel's previous message in place.
                if (!Str.IsEmpty(currentEntry.txt))
                {
                    LocUtil.LocalizeAndAssignText(m_Orientations[i].m_MessageText, currentEntry.txt);
                }

                StoryAvatarDB.StoryAvatarObj storyAvatar = StoryAvatarDB.GetStoryAvatar(currentEntry.avatarID);
                if (storyAvatar != null && m_Orientations[i].m_Avatar != null)
                {
                    if (m_Orientations[i].m_Avatar.myImg.mainTexture != null)
                        m_Orientations[i].m_Avatar.UnloadSprite(); //Avatar sprite pack can be changed, so unload the old one always
                    
                    m_Orientations[i].m_Avatar.SetSprite(StoryDB.s_UnitAvatarsPath + storyAvatar.resourceName, true);
                    m_Orientations[i].m_Avatar.gameObject.SetActive(true);
                    // The avatar is shifted horizontally by the avatar's offset.
                    m_Orientations[i].m_Avatar.GetComponent<RectTransform>().anchoredPosition = Vector3.right * storyAvatar.offset;
                }
                else if (m_Orientations[i].m_Avatar != null)
                {
                    m_Orientations[i].m_Avatar.gameObject.SetActive(false);
                }

                // The speaker name is only overwritten when one is available; otherwise the
                // previous name stays.
                if (storyAvatar != null && !String.IsNullOrEmpty(storyAvatar.localizedDisplayName) && m_Orientations[i].m_SpeakerNameText != null)
                {
                    m_Orientations[i].m_SpeakerNameText.text = storyAvatar.localizedDisplayName;
                }
        
                m_Orientations[i].m_RootGameObject.SetActive(true);
            }
            else if (m_Orientations[i].m_RootGameObject.activeSelf)
            {
                m_Orientations[i].m_RootGameObject.SetActive(false);
                if (m_Orientations[i].m_Avatar != null)
                    m_Orientations[i].m_Avatar.UnloadSprite();
            }
        }
    }

    private void SetFloatingImage(StoryDB.BattleStoryEntry currentEntry)
    {
        // The image is always cleared first, so an entry without a floatingImage shows none. A
        // shown image is centred, and two sprite names get fixed offsets.
        m_FloatingImage.gameObject.SetActive(false);
        m_FloatingImage.UnloadSprite();

        if (!string.IsNullOrEmpty(currentEntry.floatingImage))
        {
            m_FloatingImage.SetSprite(currentEntry.floatingImage, true);
            m_FloatingImage.gameObject.SetActive(true);

            RectTransform rectTransform = m_FloatingImage.myImg.GetComponent<RectTransform>();

            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);

            if (m_FloatingImage.myImg.sprite.name == "Story_Img_Key")
            {
                rectTransform.anchoredPosition = new Vector2(0, 75f);
            }
            else if (m_FloatingImage.myImg.sprite.name == "Story_Img_Cleaver")
            {
                rectTransform.anchoredPosition = new Vector2(75f, 75f);
            }
            else
            {
                rectTransform.anchoredPosition = new Vector2(0, 0f);
            }
        }
    }

    private void SetBackground(StoryDB.BattleStoryEntry currentEntry)
    {
        // Only a value of 1 shows the dark background.
        m_DarkBackground.SetActive(currentEntry.darkBGEnabled == 1 ? true : false);
        m_FullBackground.gameObject.SetActive(false);
        m_Background.gameObject.SetActive(false);
        m_Background.UnloadSprite();

        if (!string.IsNullOrEmpty(currentEntry.bgID))
        {
            m_Background.SetSprite(StoryDB.s_BackgroundsPath + currentEntry.bgID, false);
            m_FullBackground.gameObject.SetActive(true);
            m_Background.gameObject.SetActive(true);

            //fade in if background is new
            if (currentEntry.order == 1)
            {
                m_Background.myImg.color = new Color(1f, 1f, 1f, 0f);
                m_IsFading = true;
                m_Background.myImg.DOColor(new Color(1f, 1f, 1f, 1f), 3.5f).OnComplete(() =>
                {
                    m_IsFading = false;
                });
            }
        }
    }

	/// <summary>
	/// This is an inspector-set panel for one orientation. m_Avatar and m_SpeakerNameText are
	/// null-checked before use, while m_RootGameObject and m_MessageText are used directly.
	/// </summary>
	[Serializable]
	public class Orientation
	{
		public GameObject m_RootGameObject;
        public SpriteSwapper m_Avatar;
		public Text m_MessageText;
        public Text m_SpeakerNameText;
	}
}
