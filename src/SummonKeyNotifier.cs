/*
 * Shows the summon key marker and its village effect object whenever the current user holds at
 * least one item in the Key category. It checks once in Start and again on every ItemManager items
 * update. SetShowable lets other code hide the marker; becoming showable again triggers a new
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonKeyNotifier : MonoBehaviour
{

    bool newKeysAvailable = false;
    GameObject m_FxGameObject;
    private bool loop = true;
    private bool isActive = true;
    private bool isShowable = true;
    
    // Use this for initialization
    void Start()
    {

		// Stays subscribed while the object is inactive, so a later item update can turn the
		// marker back on.
		ItemManager.OnItemsUpdate += CheckForAvailableSummons;
		m_FxGameObject = GameObject.Find( "MotherKey_VillageFX");
        CheckForAvailableSummons(null, null);

        Debug.LogWarning(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> summon key notifier active");
    }
    
    void OnDestroy()
    {
        ItemManager.OnItemsUpdate -= CheckForAvailableSummons;

    }

    public void SetShowable(bool showable)
    {
        // True only for a change from not showable to showable.
        bool becameShowable = (isShowable == false && showable == true) ? true : false;
        isShowable = showable;

        if (!isShowable && base.gameObject.activeInHierarchy)
        {
            SetVisualsActive(false);
        }

            
        if (becameShowable == true)
            CheckForAvailableSummons(null, null);
    }

	// Sets availability of summon keys
	public void CheckForAvailableSummons(Dictionary<int,int> newItems, string source)
	{
		// Any positive count of a Key-category item is enough, so the loop stops at the first one.
		newKeysAvailable = false;
        if (BlitzHelper.currentUser.items != null)
        {
            foreach (int item_id in BlitzHelper.currentUser.items.Keys)
            {
                if ((DB.ItemDB.GetItem(item_id)).category == (int)global::ItemCategory.Key && BlitzHelper.currentUser.items[item_id] > 0)
                {
                    //found one. break out
                    newKeysAvailable = true;
                    break;
                }
            }
        }

        if (!newKeysAvailable)
        {
            SetVisualsActive(false);
        }
        else if (newKeysAvailable && isShowable)
        {
            SetVisualsActive(true);
        }


    }

    void SetVisualsActive(bool b)
    {
        if (m_FxGameObject != null)
        {
            m_FxGameObject.SetActive(b);
        }
        else
        {
            // Looks the effect object up again when it was not found earlier; that object is only
            // toggled on a later call.
            m_FxGameObject = GameObject.Find("MotherKey_VillageFX");
        }
        base.gameObject.SetActive(b);

    }

}
