/*
 * Loads a smoke effect prefab asynchronously, parents it under this object and plays its "Smoke"
 * animation once. removeSmoke can run before the load finishes, so two flags pass its request to
 * the load callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class PetEquip : MonoBehaviour {
    public SkeletonGraphic smokeSkeletonGraphic;
    bool loadingSmoke = false;
    bool removedSmoke = false;
	public void playSmoke() {
        if (loadingSmoke) {
            return;
        }
        removedSmoke = false;
        // A second call while this is set returns early, so only one load is pending at a time.
        loadingSmoke = true;
        Singleton<ABM>.Instance.GetPrefabAsync("UI_PetUpgrade", (prefab) => {
            loadingSmoke = false;
            // removedSmoke being set here means removeSmoke ran mid-load, so the loaded prefab is
            // dropped.
            if(prefab != null && !removedSmoke) {
                var p = Instantiate(prefab);
                p.SetActive(false);
                p.transform.SetParent(transform);
                p.transform.SetAsFirstSibling();
                p.transform.localScale = Vector3.one * 5f;
                p.transform.localPosition = new Vector3(-15, 30f, 0);
                p.transform.rotation = Quaternion.identity;
                smokeSkeletonGraphic = p.GetComponentInChildren<SkeletonGraphic>(true);
                smokeSkeletonGraphic.AnimationState.SetAnimation(0, "Smoke", false);
                smokeSkeletonGraphic.Update(0);
                p.SetActive(true);
            }
        }, null, null);
	}

	public void removeSmoke(){
        // No instance exists yet while loading, so the flag alone tells the callback to skip it.
        if (loadingSmoke) {
            removedSmoke = true;
        }
        if(smokeSkeletonGraphic == null) {
            return;
        }
        Destroy(smokeSkeletonGraphic.gameObject);
        smokeSkeletonGraphic = null;
    }
}
