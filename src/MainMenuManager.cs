/*
 * Sets up the main menu. If StartScene has not run yet, it goes to StartScene instead. Otherwise
 * Start unloads all asset bundles except three menu ones, loads the MainMenu Canvas prefab
 * asynchronously, instantiates it and hooks findMatch and quit to its events, and OnDestroy
 * unhooks them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Database;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MainMenuManager : MonoBehaviour {
    private MainMenuCanvasManager mmcm;
    
    private void Awake() {
        // if app started from main menu scene
        if (!BlitzHelper.startSceneRan) {
            SceneManager.LoadScene("StartScene");
            return;
        }
    }

    void addListeners() {
        mmcm.findMatchEvent += findMatch;
        mmcm.quitEvent += quit;
    }

    void removeListeners() {
        mmcm.findMatchEvent -= findMatch;
        mmcm.quitEvent -= quit;
    }

    private void OnDestroy() {
        removeListeners();
    }

    void Start() {
        Singleton<ABM>.Instance.unloadAllAssetBundlesExcept(new List<string> {"menus;bindata", "menus;languagesource", "menus;audiosource"}, false);
        // mmcm is assigned only inside this callback, once the prefab has loaded, so the listeners
        // are added only at that point.
        Singleton<ABM>.Instance.GetPrefabAsync("MainMenu Canvas", (GameObject prefab) => {
            GameObject instance = Instantiate(prefab);
            mmcm = instance.GetComponent<MainMenuCanvasManager>();
            addListeners();
            
            StartCoroutine(CanvasScalerHack.fixCanvasScalerIssue());
        });
    }

    public void findMatch() {}

    public void quit() {
        SceneManager.LoadScene("StartScene");
    }
}
