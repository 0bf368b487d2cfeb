/*
 * Clears memory over several frames after a battle and then leaves it. The first Update unloads
 * held asset bundles, also keeping the intro bundle during the tutorial. The seventh unloads
 * unused assets and forces a collection, and the twelfth sets isDone and loads the next scene
 * behind the loading screen.
 */
using Database;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class PostBattleClearManager : MonoBehaviour {
    public bool isDone = false;
    private int m_FrameCount = 0;

    void Update() {
        m_FrameCount++;
        switch (m_FrameCount) {
            case 1: // destroy all held asset bundles
                var assetBundlesToKeep = new List<string>() { "menus;bindata", "menus;languagesource", "menus;audiosource" };
                if (IntroTutorialManager.isTutorial) {
                    assetBundlesToKeep.Add("menus;intro");
                }
                Singleton<ABM>.Instance.unloadAllAssetBundlesExcept(assetBundlesToKeep, true);
                break;

            case 7:
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                break;
            case 12:
                isDone = true;
                // A battle test returns to BattleTester, an intro battle that is not a test loads
                // no scene here, and any other battle goes to the Village.
                if(BattleInitData.isBattleTest) {
                    Singleton<LoadingManager>.Instance.ShowBigLoad(null, -1, () => {
                        SceneManager.LoadScene("BattleTester");
                    });
                } else if (!IntroTutorialManager.isIntroBattle) {
                    Singleton<LoadingManager>.Instance.ShowBigLoad(null, -1, () => {
                        SceneManager.LoadScene("Village");
                    });
                }
                

                break;
        }
    }
}
