/*
 * Turns a UI object on or off by the current user's level. The object counts as enabled once the
 * level reaches the level GSLevelUnlock gives for feature; setting opposite reverses this. On
 * enable, and on each new-level event from LevelManager, a button has its interactable state and
 * image raycasts set, while any other object, or any object with alwaysSetInactive, is activated
 * or deactivated. Objects in goDestroyArr are destroyed in Awake if the check already passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelUnlock : MonoBehaviour
{
    public string feature;
    public GameObject[] goDestroyArr;
    public bool opposite;
    public bool alwaysSetInactive; //used for things like ability button that are requiring opposite but still need panel to exist

    public bool ShouldBeEnabled()
    {
        int reqLvl = GSLevelUnlock.ByFeature(feature);

        // With no current user the level test fails, so a normal gate is off and an opposite gate
        // is on.
        bool toEnable = (BlitzHelper.currentUser != null && BlitzHelper.currentUser.GetLevel() >= reqLvl);
        if (opposite)
        {
            toEnable = !toEnable;
        }

        return toEnable;
    }

    void UpdateState()
    {
        if (gameObject == null)
        {
            return;
        }

        if (gameObject.GetComponent<Button>() != null && !alwaysSetInactive)
        {
            gameObject.GetComponent<Button>().interactable = ShouldBeEnabled();
            if (gameObject.GetComponent<Image>() != null)
            {
                gameObject.GetComponent<Image>().raycastTarget = ShouldBeEnabled();
            }
        }
        else
        {
            gameObject.SetActive(ShouldBeEnabled());
        }
    }

    void Awake()
    {
        // The level-event subscription made here is removed in OnDestroy.
        LevelManager.OnLevelUpdate += LevelUpdated;

        if (goDestroyArr != null && ShouldBeEnabled())
        {
            for (int i = 0; i < goDestroyArr.Length; i++)
            {
                if (goDestroyArr[i] != null)
                {
                    Destroy(goDestroyArr[i]);
                }
            }

            goDestroyArr = null;
        }
    }

    void LevelUpdated(bool newLevel)
    {
        if (newLevel)
            UpdateState();
    }

    void OnDestroy()
    {
        LevelManager.OnLevelUpdate -= LevelUpdated;
    }

    void OnEnable()
    {
        UpdateState();
    }
}
