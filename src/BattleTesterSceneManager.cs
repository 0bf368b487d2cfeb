/*
 * Bootstraps the battle tester scene in one coroutine, with each stage yielding until the one
 * before it finishes. It ensures a persistent loading manager, shows its loading screen, fetches a
 * server list and points the environments, menus and characters bundle managers at the first
 * server's bundle location. After sizes, prefab lists and manifests load, it loads the audio and
 * language prefabs and the bindata bundle. It then batch-downloads the sprite bundles plus those
 * holding character images, and only after that sets up battleTester and hides the loading screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using AssetBundles;

public class BattleTesterSceneManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the inspector; its Setup runs last, after every bundle and data load below has
    /// finished.
    /// </summary>
    public menu_BattleTester battleTester;

    public GameObject loadingManagerPrefab;


    // Use this for initialization
    IEnumerator Start()
	{
		LoadingManager preExistingLoadingManager = GameObject.FindObjectOfType<LoadingManager>();

		// An existing loading manager is reused; otherwise a prefab copy is made and kept across
		// scene loads by DontDestroyOnLoad.
		if (preExistingLoadingManager == null)
		{
			GameObject go = Instantiate(loadingManagerPrefab);
			DontDestroyOnLoad(go);
		}


		Singleton<LoadingManager>.Instance.ShowBigLoad();
		// Waits for the loading screen to finish fading before any work starts.
		while(Singleton<LoadingManager>.Instance.isFading)
			yield return null;


		QualitySettings.SetQualityLevel(1);
        
		// Set on iOS only, before any download or JSON parsing runs.
		if(Application.platform == RuntimePlatform.IPhonePlayer) 
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		Input.multiTouchEnabled = false;

		DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Whole seconds since the Unix epoch, appended to the request string so each run's string
		// differs.
		int cur_time = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

		WWW www = new WWW("https://dev-assets.example/endpoints/serverlist-v1.json#t=" + cur_time);
		yield return www;

		// On a download error, or below when the list has no entries, the coroutine just ends and
		// nothing after it runs.
		if (www.error != null)
		{
			yield break;
		}

		Dictionary<string,DevStartManager.servListObj> list = JsonConvert.DeserializeObject<Dictionary<string,DevStartManager.servListObj>>(www.text);
		// Takes the first value in dictionary enumeration order; the keys are ignored.
		DevStartManager.servListObj serv = list.Values.FirstOrDefault();
		if (serv == null)
		{
			yield break;
		}

	    string[] managers = new string[] { "environments", "menus", "characters" };
        int sizesComplete = 0;
        int prefabsComplete = 0;
        foreach (var manager in managers)
        {
            // Each manager's URL is the server's bundle location with the manager name appended,
            // such as location + "menus".
            AssetBundleManager.getInstance(manager).SetSourceAssetBundleURL(serv.assetBundleLocation + manager);
            // Initialize asset bundle manager. (download bundle sizes)
            AssetBundleManager.getInstance(manager).GetSizes(() => { sizesComplete++; });
            AssetBundleManager.getInstance(manager).GetPrefabs(() => { prefabsComplete++; });
        }
        // Both callbacks increment shared counters, and this loop polls each frame until all three
        // managers have reported both their sizes and their prefabs.
        while (sizesComplete < managers.Length || prefabsComplete < managers.Length)
        {
            yield return null;
        }
        foreach (var manager in managers)
        {
            // Initialize asset bundle manager.
            AssetBundleLoadManifestOperation request = AssetBundleManager.getInstance(manager).Initialize((error) =>
            {
                Debug.LogError("Error downloading asset bundle manifest: " + error);
            });
            // A null request means there is nothing to wait for; manifest errors are only logged,
            // and unloading continues.
            if (request != null)
                yield return request;

            AssetBundleManager.getInstance(manager).UnloadAllExcept(new List<string>() { "menus;bindata", "menus;languagesource", "menus;audiosource" },false);
        }

		//Load Audio Source Prefab
		AssetBundleLoadAssetOperation audioManagerLoadOp = Singleton<ABM>.Instance.GetPrefabAsync("MasterAudio", StartSceneManager.LoadedAudioSource);
		// A null operation skips the wait; otherwise this polls each frame until the prefab load
		// finishes.
		while (audioManagerLoadOp != null && !audioManagerLoadOp.IsDone())
			yield return null;
		
		//Load Language Source Prefab
		AssetBundleLoadAssetOperation languageLoadOp = Singleton<ABM>.Instance.GetPrefabAsync("LanguageSourceMain", StartSceneManager.LoadedLanguageSource);
		while (languageLoadOp != null && !languageLoadOp.IsDone())
			yield return null;
		
		AssetBundleLoadOperation bindataOp = null;
		AssetBundleManager.GetAssetBundle("bindata", (op) => bindataOp = op);
		// The operation arrives through the callback, so the loop also keeps waiting while it is
		// still null.
		while(bindataOp == null || !bindataOp.IsDone())
			yield return null;

		// A set, so a bundle shared by several prefabs below is queued only once.
		HashSet<string> assetBundlesToDownload = new HashSet<string>() { "sprite_storyavatar_bundle", "sprite_background_bundle", "sprite_property_bundle"};
		List<string> prefabsToDownload = new List<string>() { "ClassDB_UnitClasses" };

		// Get all character images (for preloading)
		foreach (GSCharacter c in GSStaticData<GSCharacter>.data.Values)
		{
			if (c.image != null)
				prefabsToDownload.Add(c.image);
		}

		//	loop through prefabsToDownload and find their bundle names
		foreach (string assetBundleName in Singleton<ABM>.Instance.GetAssetBundleNamesForPrefabNames(prefabsToDownload, true))
			assetBundlesToDownload.Add(assetBundleName);


		// Runs the batch download as a nested coroutine and forwards its progress to the loading
		// screen.
		yield return Singleton<ABM>.Instance.batchDownloadAssetBundlesCoroutine(assetBundlesToDownload.ToList(), (progress) => Singleton<LoadingManager>.Instance.progress = progress);

		DB.ClassDB.init();

		//We skip going through the transition manager when skipping the 
		//splash screen, so need to load the menu here
		battleTester.Setup();

		Singleton<LoadingManager>.Instance.HideBigLoad(false);
	}

    
    /// <summary>
    /// Requests c.image asynchronously; the callback stores the sprite under c.id, replacing any
    /// existing entry, and logs the count as it was before that insert.
    /// </summary>
    private void GetSprite(GSCharacter c, Dictionary<string, Sprite> sprites)
	{
		Singleton<ABM>.Instance.GetSpriteAsync(c.image, (sprite) =>
		   {
			   Debug.Log("sprite " + (sprite != null ? sprite.name : "(null)") + " loaded (" + sprites.Count + "/" + GSStaticData<GSCharacter>.data.Values.Count + ") for " + (c != null ? c.id : "(null)"));
			   sprites[c.id] = sprite;
        });
	}
		
}
