/*
 * Decides which saved account the game continues with once platform sign-in finishes. A coroutine
 * waits for the social sign-in and asks the server whether the platform ID is linked to an
 * account. It then picks local or linked data, asking the player through popups only when both
 * exist and differ. Every path ends in Proceed, which records that the check is done and either
 * reloads StartScene or wipes local prefs and restarts the game under the linked account.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;

public class SocialAccountCheckSceneManager : MonoBehaviour
{
    enum ConflictCaseResolution
    {
        noConflict,
        UseSocialData,
        UseLocalData
    }

    /// <summary>
    /// Set from the server response before any UseSocialData choice is made; Proceed reads its
    /// userID and password on that path.
    /// </summary>
    ServerObjects.AccountConflictObj conflictObj; 

	// Use this for initialization
	void Awake () 
	{
        StartCoroutine(ConflictCheckProcess());
    }

    /// <summary>
    /// Runs once from Awake; it only waits for authentication in a loop, and the server and popup
    /// replies arrive later as callbacks.
    /// </summary>
    IEnumerator ConflictCheckProcess()
    {
        Debug.LogWarning("[SOCIAL SCENE TEST] starting conflict check");

        bool authenticationDone = false;
        bool authenticationSuccessful = false;

        SocialManager.Instance.Authenticate((bool success) =>
        {
            authenticationDone = true;
            authenticationSuccessful = success;
        });

        // Caps the wait at 180 real-time seconds, so a sign-in callback that never arrives still
        // lets the game go on.
        float breakOut = Time.realtimeSinceStartup + 180f;

        while (!authenticationDone && Time.realtimeSinceStartup < breakOut)
            yield return null;

        // Both a failed sign-in and a timeout leave the platform ID empty and fall back to local
        // data without asking the server.
        if (string.IsNullOrEmpty(SocialManager.Instance.PlatformID()))
        {
            Proceed(ConflictCaseResolution.UseLocalData, 11);
        }
        else
        {

            ServerManager.Instance.SendMSG_checkLinkedAccounts(SocialManager.Instance.GetPlatformString(), SocialManager.Instance.PlatformID(),

                (ServerObjects.ServerObj_Response resp) =>
                {
                    Debug.LogWarning("[SOCIAL SCENE TEST] response received: " + resp.success);

                    // A failed request or a response with no linked account keeps local data (case
                    // 1).
                    if (resp.success && resp.accountConflicts != null)
                    {
                        Debug.LogWarning("[SOCIAL SCENE TEST] response received 2");
                        Debug.LogWarning("[SOCIAL SCENE TEST] r userID: " + resp.accountConflicts.userID);
                        Debug.LogWarning("[SOCIAL SCENE TEST] r platuserID: " + SocialManager.Instance.PlatformID());

                        conflictObj = resp.accountConflicts;

                        // With no stored user ID there is no local progress to lose, so the linked
                        // account is adopted without a prompt.
                        if (!BlitzPlayerPrefs.HasKey("userID"))
                        {
                            Proceed(ConflictCaseResolution.UseSocialData, 2);
                        }
                        else if (BlitzPlayerPrefs.HasKey("userID") && BlitzPlayerPrefs.GetInt("userID", 0) == conflictObj.userID)
                        {
                            Proceed(ConflictCaseResolution.UseLocalData, 3);
                        }
                        else
                        {
                            // The accounts differ: "Yes" loads the linked account, "No" opens a
                            // second prompt about replacing it.
                            PopupManager.Instance().NewConfirmationPopup(I2.Loc.ScriptLocalization.TXT_UI_AccountConflict_AccountFound,
                                                                         string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AccountConflict_FoundWantToLoad, conflictObj.username, conflictObj.level),
                                                                         I2.Loc.ScriptLocalization.TXT_UI_Generic_Yes.ToUpper(),
                                                                         I2.Loc.ScriptLocalization.TXT_UI_Generic_No.ToUpper(),
              () =>
              {
                  Proceed(ConflictCaseResolution.UseSocialData, 4);
              },
              () =>
              {
                  // In the second prompt, "Yes" asks the server to remove the link and then keeps
                  // local data whatever the response says; "No" keeps local data and leaves the
                  // link in place.
                  PopupManager.Instance().NewConfirmationPopup(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AccountConflict_ReplaceAccount, string.Format(I2.Loc.ScriptLocalization.TXT_SCRIPTS_AccountConflict_ReplaceStoredProgress, conflictObj.username, conflictObj.level),
                                                                           I2.Loc.ScriptLocalization.TXT_UI_Generic_Yes.ToUpper(),
                                                                           I2.Loc.ScriptLocalization.TXT_UI_Generic_No.ToUpper(),
                   () =>
                   {
                       ServerManager.Instance.SendMSG_removeSocialLink(conflictObj.platform, conflictObj.platformID, conflictObj.userID, conflictObj.password,
                            (ServerObjects.ServerObj_Response removeLinkResp) =>
                            {
                                Proceed(ConflictCaseResolution.UseLocalData, 4);
                            });
                   },
                   () =>
                   {
                       Proceed(ConflictCaseResolution.UseLocalData, 4);
                   },
                   ColorConstants.buttonYellow, ColorConstants.buttonRed);
              },
              ColorConstants.buttonYellow, ColorConstants.buttonRed);
                        }
                    }
                    else
                    {
                        Proceed(ConflictCaseResolution.UseLocalData, 1);
                    }
                }

            );
        }
    }

    /// <summary>
    /// Final step for every path; the number only labels which branch called it in the log.
    /// </summary>
    void Proceed(ConflictCaseResolution solution, int debugNum)
    {
        StopAllCoroutines();

        Debug.LogWarning("[SOCIAL SCENE TEST]: proceeding with: " + solution.ToString() + " num: " + debugNum);

        // StartScene checks this flag, so setting it stops StartScene from loading this scene
        // again.
        SocialManager.Instance.userCheckinDone = true;

        switch (solution)
        {
            case ConflictCaseResolution.UseSocialData:
                // Clears every PlayerPrefs key, including the devStart_ flags, before storing the
                // linked ID and password; RestartGame then tears down the running state and boots
                // again with those credentials.
                PlayerPrefs.DeleteAll();
                BlitzPlayerPrefs.SetInt("userID", conflictObj.userID);
                BlitzPlayerPrefs.SetString("userPass", conflictObj.password);
                StartSceneManager.RestartGame();
                break;
            case ConflictCaseResolution.noConflict:
            case ConflictCaseResolution.UseLocalData:
            default:
                SceneManager.LoadScene("StartScene");
                break;
        }
    }

    string GetPlatformString()
    {
        return "GP";
    }
}
