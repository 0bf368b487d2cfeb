/*
 * Gives global access to a single popup controller that lives in a canvas prefab loaded from
 * Resources and owns one GenericPopup and one StoryPopup. Instance() instantiates that prefab when
 * no singleton exists, and the PopupManager's Awake inside it assigns s_Singleton and keeps the
 * canvas across scene loads. Each New*Popup call runs Setup and then Open on the one shared
 * GenericPopup and returns it, so a new request replaces whatever generic popup was showing. The
 * story methods close any current story before starting another.
 */
using System;
using DB;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupManager : MonoBehaviour
{
    //Singleton.
    private static PopupManager s_Singleton;

	private static readonly string CANVAS_RESOURCES_PATH = "UI/PopupCanvas";

    [SerializeField]
    private GenericPopup m_GenericPopup;

	[SerializeField]
	private StoryPopup m_StoryPopup;

    /// <summary>
    /// Get the singleton.
    /// </summary>
	public static PopupManager Instance()
    {   
		// The instantiated object is not stored. s_Singleton gets its value from the Awake of the
		// PopupManager in the prefab, and it stays null if the prefab has none.
		if (s_Singleton == null)
		{
			var canvasPrefab = Resources.Load(CANVAS_RESOURCES_PATH);
			if (canvasPrefab == null)
			{
				Debug.LogError("PopupManager.Get: Popup canvas prefab does not exist at path " + CANVAS_RESOURCES_PATH + ".");
	            return null;
			}
            GameObject.Instantiate(canvasPrefab);
		}
        return s_Singleton;
	}

    /// <summary>
    /// Checks activeSelf on the popup objects themselves, not their activity in the hierarchy.
    /// </summary>
    public bool IsPopupActive()
    {
        return m_GenericPopup.gameObject.activeSelf || m_StoryPopup.gameObject.activeSelf;
    }

    /// <summary>
    /// Creates a new okay popup.
    /// </summary>
    /// <returns>The new popup.</returns>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    public GenericPopup NewOkayPopup(string title, string message)
    {
        m_GenericPopup.Setup(title, message);
        m_GenericPopup.Open();
        return m_GenericPopup;
    }

    public GenericPopup NewOkayPopup(string title, string message, UnityAction okayButtonCall)
    {
        m_GenericPopup.Setup(title, message);
        m_GenericPopup.Open(okayButtonCall);
        return m_GenericPopup;
    }

    /// <summary>
    /// Uses a custom okay label and colour. A null okayButtonCall leaves a button that only closes.
    /// </summary>
    public GenericPopup NewOkayPopup(string title, string message, string okayButtonTitle, UnityAction okayButtonCall, Color okayButtonColor)
    {
        m_GenericPopup.Setup(title, message, okayButtonTitle, okayButtonColor);
        m_GenericPopup.Open(okayButtonCall);
        return m_GenericPopup;
    }

    /// <summary>
    /// The callback receives true for yes and false for no.
    /// </summary>
    public GenericPopup NewYesNoPopup(string title, string message, UnityAction<bool> boolButtonCall)
    {
        m_GenericPopup.Setup(title, message);
        m_GenericPopup.Open(boolButtonCall);
        return m_GenericPopup;
    }

    public GenericPopup NewYesNoPopup(string title, string message, UnityAction yesButtonCall, UnityAction noButtonCall)
    {
        m_GenericPopup.Setup(title, message);
        m_GenericPopup.Open(yesButtonCall, noButtonCall);
        return m_GenericPopup;
    }

    /// <summary>
    /// Uses custom yes and no labels and colours; the okay button stays hidden.
    /// </summary>
    public GenericPopup NewConfirmationPopup(string title, string message, string yesButtonTitle, string noButtonTitle, 
                                                UnityAction yesButtonCall, UnityAction noButtonCall, Color yesColor, Color noColor)
    {
        m_GenericPopup.Setup(title, message, yesButtonTitle, noButtonTitle, yesColor, noColor);
        m_GenericPopup.Open(yesButtonCall, noButtonCall);
        return m_GenericPopup;
    }

	public void NewStoryPopup(StoryDB.BattleStory story, bool closeManually = false)
	{
		// Closing first also invokes any completion action still pending from the previous story.
		// A story with zero entries logs an error and leaves the popup closed.
		m_StoryPopup.Close();
		if (story.storyEntry.Length > 0)
			m_StoryPopup.Setup(story, closeManually);
		else
			Debug.LogError(String.Format("PopupManager.NewStoryPopup: Story with ID {0} has no story entries.", story.ID));
	}

	public void NewStoryPopup(StoryDB.BattleStory story, UnityAction completeCall)
	{
		// closeManually is fixed to false, so the screenwide button is shown and advances the
		// story to its end, where completeCall runs.
		m_StoryPopup.Close();
		if (story.storyEntry.Length > 0)
			m_StoryPopup.Setup(story, false, completeCall);
		else
			Debug.LogError(String.Format("PopupManager.NewStoryPopup: Story with ID {0} has no story entries.", story.ID));
	}

	public void CloseStoryPopup()
	{
		m_StoryPopup.Close();
	}

    void Awake()
    {
		// The first PopupManager to wake becomes the singleton, and later ones do not replace it.
		if (s_Singleton == null)
        {
			s_Singleton = this;
        }
        
        // The parent canvas is kept across scene loads so the popups survive scene changes.
        var canvas = GetComponentInParent<Canvas>();
        if(canvas != null)
            DontDestroyOnLoad(canvas.gameObject);
    }

    void OnDestroy()
    {
        // Clearing the field lets the next Instance() call instantiate a fresh canvas.
        s_Singleton = null;
    }
}
