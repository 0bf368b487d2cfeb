/*
 * JSON text is cached by key name, either downloaded from Settings.jsonAddress or read from
 * Resources/json. Load requests go through loadJSON, which skips keys already loaded or
 * downloading, falls back to the local file when a download fails, and stores the result in
 * loadedJSONs. The waiting helpers poll once per frame, either until no downloads remain or until
 * a given key has an entry. Callers can read a file directly with getJSON, or receive it in a
 * callback through getJSONAsync.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Layer for interrogating JSON data
/// </summary>
public class JSONManager : Singleton<JSONManager>
{
    // when we start downloading a file, we add its filename to downloadsInProgress; when it is finished we remove it
    Dictionary<string, JSONAsset> loadedJSONs = new Dictionary<string, JSONAsset>();
    /// <summary>
    /// Key names that are downloading right now; canLoadFile checks this set so the same file is
    /// not fetched twice at once.
    /// </summary>
    HashSet<string> downloadsInProgress = new HashSet<string>();

    /// <summary>
    /// Known version numbers per file. startLoadJSONFile compares them to choose between the local
    /// copy and a download.
    /// </summary>
    Dictionary<string /* file */, int> localVersions = new Dictionary<string, int>();
    Dictionary<string /* file */, int> remoteVersions = new Dictionary<string, int>();
    
    public static T loadLocalJSON<T>(string filename)
    {
        TextAsset localJSONListAsset = Resources.Load<TextAsset>("json/" + filename);
        return JsonConvert.DeserializeObject<T>(localJSONListAsset.text);
    }
    
    /// <summary>
    /// An unloaded file triggers a local load with version -1 before the cached entry is read.
    /// </summary>
    public string getJSON(string filename)
    {
        if (!loadedJSONs.ContainsKey(filename))
        {
			//no json found! try loading it
            Debug.LogWarning("JSON file " + filename + " was not loaded yet! loading local file");
            loadJSONFile(filename, true, -1);
        }
        
        return loadedJSONs[filename].json;
    }
    
    public void getJSONAsync(string filename, System.Action<string> completeCallback)
    {
        if (loadedJSONs.ContainsKey(filename))
        {
            if (completeCallback != null)
            { 
                completeCallback(loadedJSONs[filename].json);
            }
            return;
        }
        
        Debug.LogWarning("JSON file " + filename + " was not loaded yet! loading local file");
        
        StartCoroutine(getJSONAsyncCoroutine(filename, completeCallback));
    }
    
    /// <summary>
    /// Loads the local file through Resources.LoadAsync, then waits until its entry exists before
    /// calling back.
    /// </summary>
    public IEnumerator getJSONAsyncCoroutine(string filename, System.Action<string> completeCallback)
    {
        yield return loadJSON(filename, true, -1, false, null, true);
        yield return waitForFile(filename);
        
        if (completeCallback != null)
        {
            completeCallback(loadedJSONs[filename].json);
        }
    }
    
    /// <summary>
    /// Uses the local copy when its version is known and the remote version is unknown or equal.
    /// Otherwise it downloads the remote version. The file must appear in at least one of the two
    /// maps, because indexing remoteVersions with an unknown name throws.
    /// </summary>
    public void startLoadJSONFile(string filename)
    {
        int localVersion = -1;
        if (localVersions.ContainsKey(filename))
        {
            localVersion = localVersions[filename];
        }
        
        if (localVersions.ContainsKey(filename))
        { 
            if (!remoteVersions.ContainsKey(filename) || remoteVersions[filename] == localVersions[filename])
            {
                loadJSONFile(filename, true, localVersion);
            }   
            else
            {
                loadJSONFile(filename, false, remoteVersions[filename]);
            }
        }
        else
        {
            loadJSONFile(filename, false, remoteVersions[filename]);
        }
    }
    
    void loadJSONFile(string filename, bool loadLocalFile, int version, bool forceRedownload = false, string keyname = null, bool async = false)
    {
        StartCoroutine(loadJSON(filename, loadLocalFile, version, forceRedownload, keyname, async));
    }
    
    /// <summary>
    /// keyname defaults to filename, so the same file can be cached under a different key.
    /// </summary>
    IEnumerator loadJSON(string filename, bool loadLocalFile, int version, bool forceRedownload = false, string keyname = null, bool async = false)
    {
        if (keyname == null)
        {
            keyname = filename;
        }
        
        // The request stops here when the key is already loaded or downloading, unless
        // forceRedownload is set.
        if (!canLoadFile(keyname) && !forceRedownload)
        {
            yield break;
        }
        
        // From this point the request counts as forced, so any existing entry for the key is
        // dropped before the download starts.
        forceRedownload = true;

        Debug.LogWarning("loading json: " + filename + " localfile: " + loadLocalFile + " version: " + version + " forceredownload: " + forceRedownload);
        
        if (loadLocalFile)
        {
            yield return this.loadLocalFile(filename, keyname, version, async);
            yield break;
        }
        
        if (forceRedownload && loadedJSONs.ContainsKey(keyname))
        {
            loadedJSONs.Remove(keyname);
        }
        
        string fullURL = Settings.jsonAddress + filename + ".json";
        
        // The key stays in downloadsInProgress while the request is pending, which makes
        // waitForAllDownloads and canLoadFile treat it as busy.
        downloadsInProgress.Add(keyname);
        ELog.startTimer("dl " + fullURL);
        WWW www = new WWW(fullURL);
        yield return www;
        ELog.endTimer("dl " + fullURL);
        downloadsInProgress.Remove(keyname);
        
        // On error the local file is loaded instead, still recorded with the requested version.
        if (www.error != null)
        {
            Debug.LogError("download failed: " + fullURL + " " + www.error);
            yield return this.loadLocalFile(filename, keyname, version, async);
            yield break;
        }
        
        JSONAsset jsonAsset = new JSONAsset();
        jsonAsset.downloaded = true;
        jsonAsset.json = www.text;
        jsonAsset.version = version;
        
        www.Dispose();
        
        loadedJSONs[keyname] = jsonAsset;
    }
    
    bool canLoadFile(string keyname)
    {
        if (downloadsInProgress.Contains(keyname) || loadedJSONs.ContainsKey(keyname))
        {
            return false;
        }
        
        return true;
    }

	public string readLocalJSON(string filename)
	{
		TextAsset localJSONListAsset = Resources.Load<TextAsset>("json/" + filename);
		return localJSONListAsset.text;
	}
    
    /// <summary>
    /// Marks the asset as downloaded even though it came from Resources, and overwrites any entry
    /// under keyname.
    /// </summary>
    IEnumerator loadLocalFile(string filename, string keyname, int version, bool async = false)
    {
        Debug.Log("JSONManager: loading local file: " + filename + ". version: " + version);
        TextAsset localJSONListAsset = null;
        if (async)
        { 
            ResourceRequest request = Resources.LoadAsync<TextAsset>("json/" + filename);
            yield return request;
            localJSONListAsset = request.asset as TextAsset;
        }
        else
        {
            localJSONListAsset = Resources.Load<TextAsset>("json/" + filename);
        }
        
        JSONAsset jsonAsset = new JSONAsset();
        jsonAsset.downloaded = true;
        jsonAsset.json = localJSONListAsset.text;
        jsonAsset.version = version;
        loadedJSONs[keyname] = jsonAsset;
    }
    
    public bool isFileLoaded(string keyname)
    {
        if (loadedJSONs.ContainsKey(keyname))
        {
            return true;
        }
        
        return false;
    }
    
    public IEnumerator waitForAllDownloads()
    {
        while (downloadsInProgress.Count > 0)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Polls once per frame and ends only when an entry for keyname exists.
    /// </summary>
    public IEnumerator waitForFile(string keyname)
    {
        while (!loadedJSONs.ContainsKey(keyname))
        {
            yield return null;
        }
    }
}
