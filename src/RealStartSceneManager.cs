/*
 * The Start coroutine boots the app. It sets up ELog once per process, waits briefly for in-app
 * purchasing to initialize, sets common analytics attributes and sends an event. It then makes
 * sure one persistent LoadingManager exists and loads StartScene through the loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Database;
using VALBEVIK;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class RealStartSceneManager : MonoBehaviour{
    public GameObject elogPrefab;
    public GameObject loadingManagerPrefab;
    /// <summary>
    /// Static, so the flag survives scene reloads, and a later visit to this scene skips creating
    /// another ELog object.
    /// </summary>
    private static bool hasInstantiatedELog = false;

    private IEnumerator Start() {
        if(!hasInstantiatedELog) {
            hasInstantiatedELog = true;
            GameObject elog = Instantiate(elogPrefab);
            ELog.initAndSetAutoInit("http://elog.example/phpTools/elog_log.php");
        }

        // The wait subtracts each frame's deltaTime from 2 seconds, so at 60 frames per second it
        // gives up after about 120 frames and logs one warning. With no IAPPurchaser instance
        // there is no wait.
        float iapInitTimeout = 2f;
        Debug.Log("Initializing IAPPurchaser");
        if(IAPPurchaser.Instance != null) {            
            while(!IAPPurchaser.Instance.IsInitialized() && iapInitTimeout > 0f) {
                iapInitTimeout -= Time.deltaTime;
                if(iapInitTimeout <= 0f) {
                    Debug.LogWarning("IAPPurchaser failed to initialize within 2 seconds");
                }
                yield return null;
            }
        }

        Analytics.Instance.UpdateCommonAttribute("buildNum", StartSceneManager.m_buildNum);
        // It seems these get treated as strings (!!?), so we do the string-ifying ourselves.
        Analytics.Instance.UpdateCommonAttribute("platform", Application.platform.ToString());
        Analytics.Instance.sendEvent("test_aug22_2", new Dictionary<string, object>());

        
        Analytics.Instance.UpdateCommonAttribute("livemode", "true");

        var preExistingLoadingManager = FindObjectOfType<LoadingManager>();
        // A LoadingManager already in the scene is reused; otherwise one is created and kept
        // across scene loads.
        if(preExistingLoadingManager == null) {
            var go = Instantiate(loadingManagerPrefab);
            DontDestroyOnLoad(go);
        }

        Singleton<LoadingManager>.Instance.ShowBigLoad(() => {
            SceneManager.LoadScene("StartScene");
        }, -1);
        
        yield break;
    }
}
