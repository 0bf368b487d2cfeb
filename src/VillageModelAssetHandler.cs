using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Resonsible for instantiating the village models' prefab and ensuring the village's unique needs are met/
/// </summary>
public class VillageModelAssetHandler : MonoBehaviour
{
    public const string villageModelAssetName = "Village03_Main";
    
    /// <summary>
    /// Used to remember what the village has for lighting data so switching the lightmap back on reload works easily.
    /// </summary>
    LightmapData[] m_LightmapsVillage;
    LightmapData[] m_LightmapsInterior;

    [NonSerialized]
    public GameObject m_VillageModel;
    [NonSerialized]
    public Camera m_VillageCamera;
    
    public IEnumerator InstantiateAssets()
    {
        bool done = false;

        Singleton<ABM>.Instance.GetAssetAsync<GameObject>(villageModelAssetName, modelPrefab =>
        {
            if (modelPrefab == null)
            {
                Debug.LogError("The village bundle doesn't have the " + villageModelAssetName + " prefab in it.");
                done = true;
                return;
            }

            // A null prefab ends the load early, so Instantiate and the name assignment below only run
            // on a loaded prefab.
            m_VillageModel = Instantiate(modelPrefab);
            m_VillageModel.name = "VillageModel";

            //Get reference of our village lightmaps for faster optimize time post-props state visit.
            m_LightmapsVillage = new LightmapData[LightmapSettings.lightmaps.Length];
            // The lightmap array is copied entry by entry so later assignments to
            // LightmapSettings.lightmaps cannot alter the saved village set.
            for (int i = 0; i < m_LightmapsVillage.Length; i++)
            {
                m_LightmapsVillage[i] = new LightmapData();
                m_LightmapsVillage[i].lightmapNear = LightmapSettings.lightmaps[i].lightmapNear;
                m_LightmapsVillage[i].lightmapFar = LightmapSettings.lightmaps[i].lightmapFar;
            }

            
            // The bundle is unloaded only after the model is instantiated and the lightmaps are
            // copied.
            Singleton<ABM>.Instance.unloadPrefabsAssetBundle(villageModelAssetName);

            m_VillageCamera = m_VillageModel.GetComponentInChildren<Camera>();

            done = true;
        });

        // The coroutine resumes one frame at a time until the load callback sets done, so callers
        // can yield on it.
        while (!done)
        {
            yield return null;
        }
    }

    private void ShaderFix(GameObject parentObj)
    {
    }

    public void SetSceneLightMapsToVillage()
    {
        // Restores the lightmaps copied at load; before InstantiateAssets completes, the saved
        // array is still null.
        LightmapSettings.lightmaps = m_LightmapsVillage;
        LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;

    }

}
