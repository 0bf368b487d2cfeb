/*
 * Runs one reusable dialog with a title, a message and up to three buttons: okay, yes and no.
 * Setup resets the dialog through Close, writes the texts and button colours, and wires each
 * button to close the dialog. One of the Open overloads then shows the buttons it needs, attaches
 * the caller's callbacks, activates the dialog and selects a default button. Close hides
 * everything, clears the text and strips every listener, so each Setup and Open pair starts from a
 * clean state. While the object is enabled the game is paused through TimeScaleManager, and
 * disabling it unpauses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

public class GenericPopup : MonoBehaviour
{
    public Text m_TitleText;
    public Text m_MessageText;
    public Button m_OkayButton;
    public Button m_YesButton;
    public Button m_NoButton;
    public GameObject m_OkayButtonParent;
    public GameObject m_YesButtonParent;
    public GameObject m_NoButtonParent;
    public Text m_YesText;
    public Text m_NoText;
    public Text m_OkayText;
    public Image m_YesImage;
    public Image m_NoImage;
    public Image m_OkayImage;

    /// <summary>
    /// Uses the generic localized yes, no and okay labels and the blue button colour for all three
    /// buttons; which buttons appear is decided later by Open.
    /// </summary>
    public void Setup(string title, string message)
    {
        Setup(title, message, ScriptLocalization.TXT_UI_Generic_Yes, ScriptLocalization.TXT_UI_Generic_No, ScriptLocalization.TXT_UI_Generic_OKAY, 
                ColorConstants.buttonBlue, ColorConstants.buttonBlue, ColorConstants.buttonBlue);
    }

    /// <summary>
    /// Passes null as the okay label, so this variant suits the yes/no Open overloads.
    /// </summary>
    public void Setup(string title, string message, string yesButtonTitle, string noButtonTitle, Color yesColor, Color noColor)
    {
        Setup(title, message, yesButtonTitle, noButtonTitle, null, 
                yesColor, noColor, ColorConstants.buttonBlue);
    }

    /// <summary>
    /// Passes null as the yes and no labels, so this variant suits the okay Open overloads.
    /// </summary>
    public void Setup(string title, string message, string okayButtonTitle, Color okayColor)
    {
        Setup(title, message, null, null, okayButtonTitle, 
                ColorConstants.buttonBlue, ColorConstants.buttonBlue, okayColor);
    }

    public void Setup(string title, string message, string yesButtonTitle, string noButtonTitle, string okayButtonTitle, Color yesColor, Color noColor, Color okayColor)
    {
        // Closing first removes listeners left from an earlier popup and hides every button
        // parent. It also deactivates the object, so OnDisable unpauses before the next Open
        // pauses again.
        Close();
        Debug.LogWarning("Popup shown.  Title: \"" + title + "\"  Message: \"" + message + "\"");
        m_TitleText.text = title;
        m_MessageText.text = message;
        LocUtil.AssignText(m_YesText, yesButtonTitle);
        LocUtil.AssignText(m_NoText, noButtonTitle);
        LocUtil.AssignText(m_OkayText, okayButtonTitle);


        // Every button closes the dialog, and these handlers are added before any callback that
        // Open attaches.
        m_OkayButton.onClick.AddListener(() => {
            Close();
        });
        m_YesButton.onClick.AddListener(() => {
            Close();
        });
        m_NoButton.onClick.AddListener(() => {
            Close();
        });

        m_YesImage.color = yesColor;
        m_NoImage.color = noColor;
        m_OkayImage.color = okayColor;
    }

    /// <summary>
    /// Shows only the okay button. Setup must have run first, because the texts and close handlers
    /// come from it.
    /// </summary>
    public void Open()
    {
        m_OkayButtonParent.SetActive(true);
        gameObject.SetActive(true);
        
        m_OkayButton.Select();
    }

    /// <summary>
    /// With a null okayButtonCall the okay button only closes the dialog.
    /// </summary>
    public void Open(UnityAction okayButtonCall)
    {
        m_OkayButtonParent.SetActive(true);

        if (okayButtonCall != null)
        {
            m_OkayButton.onClick.AddListener(okayButtonCall);
        }

        gameObject.SetActive(true);
        m_OkayButton.Select();
    }

    /// <summary>
    /// Yes and no both report to one callback, with true for yes and false for no; yes gets the
    /// initial selection.
    /// </summary>
    public void Open(UnityAction<bool> boolCall)
    {
        m_YesButtonParent.SetActive(true);
        m_NoButtonParent.SetActive(true);

        if (boolCall != null)
        {
            m_YesButton.onClick.AddListener(() => {
                boolCall(true);
            });
            m_NoButton.onClick.AddListener(() => {
                boolCall(false);
            });
        }
        
        gameObject.SetActive(true);
        m_YesButton.Select();
    }

    /// <summary>
    /// Either callback may be null, and that button then only closes the dialog.
    /// </summary>
    public void Open(UnityAction yesCall, UnityAction noCall)
    {
        m_YesButtonParent.SetActive(true);
        m_NoButtonParent.SetActive(true);

        if (yesCall != null)
        {
            m_YesButton.onClick.AddListener(yesCall);
        }
        if (noCall != null)
        {
            m_NoButton.onClick.AddListener(noCall);
        }

        gameObject.SetActive(true);
        m_YesButton.Select();
    }

    public void Close()
    {
        // Deactivating first triggers OnDisable, which unpauses. Removing all listeners drops the
        // close handlers as well as the caller callbacks, so a reopened dialog never fires stale
        // ones.
        gameObject.SetActive(false);
        m_MessageText.text = string.Empty;
        m_TitleText.text = string.Empty;

        m_OkayButtonParent.SetActive(false);
        m_YesButtonParent.SetActive(false);
        m_NoButtonParent.SetActive(false);

        m_OkayButton.onClick.RemoveAllListeners();
        m_YesButton.onClick.RemoveAllListeners();
        m_NoButton.onClick.RemoveAllListeners();
    }

    private void OnEnable()
    {
        // Pausing happens only when a TimeScaleManager exists, and it pairs with the unpause in
        // OnDisable.
        if(Core.TimeScaleManager.Get() != null)
            Core.TimeScaleManager.Get().Pause();
    }

    private void OnDisable()
    {
        if(Core.TimeScaleManager.Get() != null)
            Core.TimeScaleManager.Get().UnPause();
    }
}
