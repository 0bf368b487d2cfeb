/*
 * Clears memory over several frames before a battle. The first Update unloads all asset bundles
 * except three menu ones, the fifth unloads unused assets and forces a collection, and the tenth
 * opens the Battle scene behind the loading screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PreBattleClearManager : MonoBehaviour {
    private int m_FrameCount = 0;
    void Update () {
        m_FrameCount++;
        switch (m_FrameCount) {
            case 1: // destroy all held asset bundles
                var assetBundlesToKeep = new List<string>() {"menus;bindata", "menus;languagesource", "menus;audiosource" };
                Singleton<ABM>.Instance.unloadAllAssetBundlesExcept(assetBundlesToKeep, true);
                break;

            case 5:
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                break;
            case 10:
                Singleton<LoadingManager>.Instance.ShowBigLoad(null, -1, () => {
                    SceneManager.LoadScene("Battle");
                });
        
                break;
        }
    }
}
