/*
 * Shows sprites on a UI Image by name: a path is cut down to its last segment and loaded through
 * the asset bundle manager. A sprite named in loadOnStart is applied in Start, or polled for in
 * Update while the static s_DelaySwap holds it back. The last loaded name is remembered, so
 * OnEnable can restore it if the Image has lost its sprite. Sprites can also be assigned directly
 * or unloaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AssetBundles;

/********************************************************************************************
* @class SpriteSwapper
* @brief Handles swapping of sprite images
* 
* @section DESCRIPTION
* This class handles the swapping of a sprite (referenced by object name) to a target image 
* object
***********************************************************************************************/

public class SpriteSwapper : MonoBehaviour {

	public Image myImg;
	/// <summary>
	/// Shared by every instance; while true, no instance applies its loadOnStart sprite.
	/// </summary>
	public static bool s_DelaySwap = false; 
	
	/// <summary>
	/// Set by either SetSprite overload, even when loading fails, which ends the polling in Start
	/// and Update.
	/// </summary>
	private bool spriteSwapped = false;
	/// <summary>
	/// Null after UnloadSprite or a direct Sprite assignment, so OnEnable only restores sprites
	/// that were loaded by name.
	/// </summary>
	private string currentSprite;
	public string loadOnStart = string.Empty;

    void OnEnable()
    {
        if (myImg == null)
        {
            myImg = gameObject.GetComponent<Image>();
        }

        if (!Core.Str.IsEmpty(currentSprite) && myImg.sprite == null)
        {
            SetSprite(currentSprite);
        }
    }

	// Use this for initialization
	void Start () 
	{
		if(myImg == null)
		{
			myImg = gameObject.GetComponent<Image>();
		}
		
		if( !s_DelaySwap && !spriteSwapped && !string.IsNullOrEmpty( loadOnStart ) )
			SetSprite( loadOnStart );
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Applies loadOnStart once s_DelaySwap has been cleared, if nothing was set earlier.
		if( !s_DelaySwap && !spriteSwapped && !string.IsNullOrEmpty( loadOnStart ) )
			SetSprite( loadOnStart );
	}
	
	//sets the sprite and changes the object's size
	public void SetSprite( string s, bool setNativeSize = false)
	{
		spriteSwapped = true;
		
		if(myImg == null)
		{
			myImg = gameObject.GetComponent<Image>();
		}	
		
		if( myImg == null )
		{

			Debug.LogError("SpriteSwapper.SetSprite: no Image component found ", this);
			return;
		}

		if( string.IsNullOrEmpty( s ) )
		{

			UnloadSprite();
			return;
		}
		
		// For example, "Sprites\UI\Frame_Dark" becomes "Sprites/UI/Frame_Dark", and only
		// "Frame_Dark" is looked up.
		s = s.Replace('\\', '/');

		string finalname = s.Remove(0, s.LastIndexOf('/')+1);

        Sprite loadedSprite = null;

        loadedSprite = Singleton<ABM>.Instance.loadAsset<Sprite>(finalname);

        if (loadedSprite)
        {
            myImg.sprite = loadedSprite;
            currentSprite = s;
        }
        else
        {
            // Lists every loaded bundle name in the error to help trace a missing sprite.
            string lb = "\n";
            foreach(AssetBundleManager abm in AssetBundleManager.instances.Values)
            {
                foreach (string key in abm.m_LoadedAssetBundles.Keys)
                {
                    lb += key + "\n";
                }
            }


            Debug.LogError("SpriteSwapper.SetSprite: Sprite resource not found: " + s + "... finalname: " + finalname + "\nLoaded Bundles: " + lb, this);
        }
		
		if( setNativeSize )
			myImg.SetNativeSize();
			
	}
	public void UnloadSprite()
	{
		currentSprite = null;

		if(myImg == null)
		{
			myImg = gameObject.GetComponent<Image>();
		}	
		
		if( myImg == null )
		{

			Debug.LogError("SpriteSwapper.SetSprite: no Image component found ", this);
			return;
		}
		if( myImg.sprite == null )
		{
			return;
		}

		// Unloads the sprite's texture through Resources before clearing the Image.
		Resources.UnloadAsset(myImg.sprite.texture);
		myImg.sprite = null;
	}
	public void SetSprite( Sprite aSprite, bool setNativeSize = false )
	{
		// Clearing the name stops OnEnable from replacing a directly assigned sprite with an older
		// named one.
		currentSprite = null;
		spriteSwapped = true;
		if(myImg == null)
		{
			myImg = gameObject.GetComponent<Image>();
		}	
		
		if( myImg == null )
		{

			Debug.LogError("SpriteSwapper.SetSprite: no Image component found ", this);
			return;
		}
		myImg.sprite = aSprite;
		if( setNativeSize )
			myImg.SetNativeSize();
	}
	
	void OnDestroy()
	{
		if( myImg != null )
		{
			myImg.sprite = null;
			myImg = null;
		}		
	}
	
}
