/*
 * Lets a scene component replace an asset bundle with a file from StreamingAssets while its on
 * flag is set. The bundle is loaded once into a static cache shared by all instances. The static
 * helpers look up the scene's instance to report whether a bundle name is overridden and to return
 * the bundle.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MapTestHack : MonoBehaviour 
{
    public bool on = false;
    public string testABPath = string.Empty;

    private static AssetBundle cache = null;

    /// <summary>
    /// Returns null while off. Otherwise it loads the bundle from the streaming assets path on
    /// first access and reuses the cached bundle after that.
    /// </summary>
    public AssetBundle testBundle
    {
        get
        {
            if (!on)
                return null;
            if (cache != null)
                return cache;
            var w = new WWW("file://" + Application.streamingAssetsPath + "/" + testABPath);
            cache = w.assetBundle;
            return w.assetBundle;
        }
    }

    public static bool ISHackActiveForThisBundle(string bundleName)
    {
        var hack = FindObjectOfType<MapTestHack>();
        if (hack == null)
            return false;
        if (!hack.on)
            return false;
        // A bundle counts as overridden when testABPath contains its name and the test bundle
        // actually loads.
        if (hack.testABPath.Contains(bundleName) && hack.testBundle != null)
            return true;
        return false;
    }

    public static AssetBundle GetBundle()
    {
        var hack = FindObjectOfType<MapTestHack>();
        if (hack == null)
            return null;
        return hack.testBundle;
    }
}
