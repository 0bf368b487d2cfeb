using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/// <summary>
/// Google Play sign-in, leaderboard and achievement access.
/// </summary>
public class SocialManager : SingletonWithoutMonoBehaviour<SocialManager> 
{
	private System.Action<bool> onComplete;

	public bool userCheckinDone;

	/// <summary>
	/// Determines whether authentication with the social platform chosen at startup has finished
	/// </summary>
	public bool authenticationDone;

	/// <summary>
	/// Determines whether the user has successfully authenticated with the social platform chosen at startup
	/// </summary>
	public bool authenticationSuccessful;

	private Dictionary<string, string> gcData = new Dictionary<string, string>();


	/// <summary>
	/// Authenticates the social platform (Currently Google Play)
	/// </summary>
	/// <param name="onComplete">Calls this callback after authentication is complete</param>
	public void Authenticate(System.Action<bool> onComplete)
	{
		// Without Play Services the callback fires false at once and the stored callback is left
		// as it was.
		if(!IsPlayServicesAvailable())
		{
			onComplete(false);
			Debug.LogWarning("[SOCIAL TEST] no Google Play Services available");
			return;
		}

		this.onComplete = onComplete;

		
			Debug.LogWarning("[SOCIAL TEST] init'ing gplay");
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = 
			new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
					.RequestIdToken().Build();
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			// The platform must be initialized and activated before Social.localUser.Authenticate
			// routes to Google Play.
			GooglePlayGames.PlayGamesPlatform.Activate();

			
			
			Social.localUser.Authenticate(androidAuthenticated);
		

	}

	public bool IsPlayServicesAvailable()
	{
	    // Asks Android GoogleApiAvailability for a status code for the current activity.
	    AndroidJavaClass api = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
	    AndroidJavaObject instance = api.CallStatic<AndroidJavaObject>("getInstance");

	    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

	    int i = instance.Call<int>("isGooglePlayServicesAvailable", currentActivity);
	    
	    // A status of 0 means Play Services is usable.
	    return i == 0;//SUCCESS
	}

	
	private void androidAuthenticated(bool success)
	{
		Debug.LogWarning("[SOCIAL TEST] authenticated: " + success);
		Debug.LogWarning("social active state: " + Social.Active);

		if(Social.localUser != null)
		{
			Debug.LogWarning("[SOCIAL TEST] user: " + Social.localUser.id);
		}
		authenticated(success);
	}
	
	/// <summary>
	/// Marks authentication finished whatever the result, so the getters work after a failure too.
	/// </summary>
	private void authenticated(bool success)
	{
		authenticationDone = true;
		authenticationSuccessful = success;
		
		Debug.Log("SocialManager: Authentication success: " + success);
		if (success)
		{
			Debug.Log("SocialManager: platformID: " + PlatformID());
			Debug.Log("SocialManager: alias: " + Alias());
			Debug.Log("SocialManager: display name: " + DisplayName());
		}
		
		
		if (onComplete != null)
		{
			onComplete(success);
			// Cleared so the callback runs only once per Authenticate call.
			onComplete = null;
		}
	}


	/// <summary>
	/// Returns the platform ID of the user
	/// </summary>
	/// <returns>The platform ID</returns>
	public string PlatformID()
	{
		// Before authentication completes, every getter returns an empty string.
		if (!authenticationDone)
		{	
			Debug.Log("SocialManager: Make sure to call SocialManager.Instance.Authenticate before getting the PlatformID.");
			return string.Empty;
		}
		
		return Social.Active.localUser.id;
		
	}

	/// <summary>
	/// Returns the Alias of the user
	/// </summary>
	/// <returns>The Alias</returns>
	public string Alias()
	{
		if (!authenticationDone)
		{	
			Debug.Log("SocialManager: Make sure to call SocialManager.Instance.Authenticate before getting the Alias.");
			return string.Empty;
		}

		Debug.Log("Trying to return Alias: " + Social.Active.localUser.userName);
		return Social.Active.localUser.userName;
	}
	
	/// <summary>
	/// Returns the DisplayName of the user
	/// </summary>
	/// <returns>The DisplayName</returns>
	public string DisplayName()
	{
		if (!authenticationDone)
		{	
			Debug.Log("SocialManager: Make sure to call SocialManager.Instance.Authenticate before getting the DisplayName.");
			return string.Empty;
		}
		Debug.Log("Attempting to return display name");
		// Returns the same userName as Alias.
		return Social.Active.localUser.userName;
	}
	
	/// <summary>
	/// Sends the PVP trophy count to the leaderboards defined in the platform
	/// </summary>
	public void ReportPVPScore()
	{
		Social.ReportScore(BlitzHelper.currentUser.pvpTrophies, "YOUR_PVP_LEADERBOARD_ID", null);
	}

	/// <summary>
	/// Shows the achievements screen for the platform
	/// </summary>
	public void ShowAchievements()
	{
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Get the current platform (available for Server Data)
	/// </summary>
	/// <returns>The platform string.</returns>
	public string GetPlatformString()
	{
		return "GP";
	}
}
