/*
 * Runs the account-name menu: it checks a typed name for length, a server-configured pattern and
 * bad words, and enables Save only for an acceptable name. Setup pre-fills the field and runs a
 * check. ButtonSave sends the name to the server, blocking input until the reply. Success stores
 * the name, refreshes the village display, calls the callback and closes the menu; an error shows
 * a popup and allows another try.
 */
using System;
using System.Text.RegularExpressions;
using I2.Loc;
using ServerObjects;
using UI.Views;
using UnityEngine;
using UnityEngine.UI;

public class menu_AccountName : GameMenu
{
	public AccountNameCustomInputField txtInputName;
	public Button buttSave;
	public Button buttClose;

    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// Guards against sending twice; it is cleared again when the server reports an error.
    /// </summary>
    private bool nameSaved;
    private Action<bool> nameChangeCallBack;

    /// <summary>
    /// Matches counts hits anywhere in the text, so an unanchored pattern such as "[a-z]" accepts
    /// "ab!" because "a" matches.
    /// </summary>
    private bool validate(string name)
    {
        Regex regex = new Regex(GSProperties.ByIdAsString("name validation regex"));

        return regex.Matches(name).Count > 0;
    }

    /// <summary>
    /// Unlike InputChanged, this also shows a popup with the first error found.
    /// </summary>
    public void InputDone()
    {
        var errors = GetNameErrors();
        if (errors == null)
        {
            buttSave.interactable = true;
        }
        else
        {
			buttSave.interactable = false;
			PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_AccountName_InvalidName, errors);
        }
    }

    public void InputChanged()
    {
        // The colour follows only the pattern check, so a name can be white yet still too short,
        // with Save disabled.
        txtInputName.textComponent.color = validate(txtInputName.text) ? Color.white : Color.red;

        var errors = GetNameErrors();
        if (errors == null)
        {
            buttSave.interactable = true;
        }
        else
        {
            buttSave.interactable = false;

        }
    }

    public void SetNameChangeCallback(Action<bool> nameChangeCallBack)
    {
        this.nameChangeCallBack = nameChangeCallBack;
    }

    /// <summary>
    /// A menu that cannot be closed starts from the social alias, or the default name when not
    /// signed in; a closable one starts from the current username. The callback is told true on
    /// opening as well as on a successful save.
    /// </summary>
    public void Setup(bool isClosable = true)
	{
        nameSaved = false;

		if (isClosable == false) {
			if (SocialManager.Instance.authenticationSuccessful) {
				txtInputName.text = SocialManager.Instance.Alias ();
			} else {
				txtInputName.text = ScriptLocalization.TXT_SCRIPTS_DefaultPlayerName;
			}
		} else {
			txtInputName.text = BlitzHelper.currentUser.GetUsername ();
		}

		txtInputName.SelectAllText ();
        keyboard = TouchScreenKeyboard.Open(txtInputName.text);
		Debug.Log("Name is now: " + txtInputName.text);
		// Runs the check at once so Save matches the pre-filled name.
		InputChanged ();
        buttClose.interactable = isClosable;
        if (isClosable)
        {
            closeOnOutsideTap = true;
        }
        if (nameChangeCallBack != null)
        {
            nameChangeCallBack(true);
        }
		txtInputName.ActivateInputField();
    }

    public void ButtonSave()
    {
        if (nameSaved) {
            return;
        }

        nameSaved = true;
		LoadingManager.Instance.EnableInputBlocker ();
        ServerManager.Instance.SendMSG_changeAccountName(txtInputName.text, res =>
        {
			LoadingManager.Instance.DisableInputBlocker ();
            // On error the menu stays open and the same name can be sent again.
            if (res.error != null) {
                nameSaved = false;
				PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_AccountName_InvalidName, ScriptLocalization.TXT_SCRIPTS_AccountName_InvalidName);
            }
            else
            {
                BlitzHelper.currentUser.SetUsername(txtInputName.text);
                VillageManager.Instance.m_villageMain.UsernameChanged();
                if (nameChangeCallBack != null)
                {
                    nameChangeCallBack(true);
                }
                CloseMenu();
            }
        });
    }

    private string GetNameErrors()
    {
		// Checks run in order and the first failure wins: "abc" is too short, 13 characters is too
		// long, and only a name of 4 to 12 characters reaches the pattern and bad-word checks.
		if (string.IsNullOrEmpty(txtInputName.text) || txtInputName.text.Length < 4)
        {
            return ScriptLocalization.TXT_SCRIPTS_AccountName_NameTooShort;
        }

		if (string.IsNullOrEmpty(txtInputName.text) || txtInputName.text.Length > 12)
        {
            return ScriptLocalization.TXT_SCRIPTS_AccountName_NameTooLong;
        }

		if (!validate(txtInputName.text))
        {
            return ScriptLocalization.TXT_SCRIPTS_AccountName_NameHasInvalid;
        }

		if (BadwordsFilter.ContainsBadWords(txtInputName.text))
        {
            return ScriptLocalization.TXT_SCRIPTS_AccountName_NameContainsProfanity;
        }
        else
        {
            return null;
        }
    }
}
