using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;



public class SpriteFlyer : MonoBehaviour
{
	public enum FlyerAnimType
	{
     none,
     BurstAndFlyToPoint, 
     HeroPieceBuyAnim
	}
	
    /*********************************************************************************************************/
    /// <summary>
    /// Creates the flying hero piece.
    /// </summary>
    /// <param name="aParent">A parent.</param>
    /// <param name="rtTargetPoint">Rt target point.</param>
    public static void CreateFlyingHeroPiece( FlyerAnimType flyAnim, Transform aParent, RectTransform rtTargetPoint, int quantity, GSCharacter c )
    {
    	listItem_HeroPiece newpiece;
    	for( int i = 0; i < quantity; i++ )
    	{
    		newpiece = listItem_HeroPiece.Instantiate( c, quantity );
    		RectTransform rt = newpiece.GetComponent<RectTransform>();
    		
    		//fly new pieces
    		ProcessNewSpawnedObect( rt, flyAnim, aParent, rtTargetPoint );
    		
		}
    }

	public static void CreateFlyingCurrencySprite (FlyerAnimType flyAnim, Transform aParent, RectTransform rtTargetPoint, int quantity, int currencyType)
    {
		// Range on ints excludes the top, so randomMod is 0 to 4; when quantity is smaller than
		// randomMod + 1 no swap happens.
		int randomMod = UnityEngine.Random.Range(0,5);
    	for( int i = 0; i < quantity; i++ )
    	{
			// For coins exactly one spawned sprite, at the random index, is item 42
			// instead.
			if (currencyType == CurrencyManager.SOFT_CURRENCY_TYPE && i == randomMod)
			{
				RectTransform rt2 = listItem_GenericItem.InstantiateAsCurrency(42, 1).GetComponent<RectTransform>();

				//fly newly created object
				ProcessNewSpawnedObect( rt2, flyAnim, aParent, rtTargetPoint );
				// Skips the normal spawn so the swapped sprite replaces one rather than adding
				// one.
				continue;
			}

			RectTransform rt = listItem_GenericItem.InstantiateAsCurrency(currencyType, 1).GetComponent<RectTransform>();
    		//fly newly created object
    		ProcessNewSpawnedObect( rt, flyAnim, aParent, rtTargetPoint );

		}
    }
	
	public const int FLYING_CURRENCY_SPRITES = 5;

	/// <summary>
	/// Bursts a few currency sprites out of the anchor and waits until the last one has flown back
	/// into it.
	/// </summary>
	public static IEnumerator FlyingCurrencySpriteRoutine(int currencyType, RectTransform anchor)
	{
		CreateFlyingCurrencySprite(FlyerAnimType.BurstAndFlyToPoint, anchor, anchor, FLYING_CURRENCY_SPRITES, currencyType);
		yield return null;
		while (anchor != null && anchor.Find("flyingSprite") != null)
			yield return null;
	}

	public static void CreateStaminaFlyingSprite (FlyerAnimType flyAnim, Transform aParent, RectTransform rtTargetPoint, int quantity)
    {
    	for( int i = 0; i < quantity; i++ )
    	{
			RectTransform rt = listItem_GenericItem.InstantiateWithSprite(ResourcePaths.PATH_STAMINA_ICONS + "Ico_Energy" ).GetComponent<RectTransform>();

    		//fly newly created object
    		ProcessNewSpawnedObect( rt, flyAnim, aParent, rtTargetPoint );

		}
    }
	
	public static void CreateQuickLootStaminaFlyingSprite (FlyerAnimType flyAnim, Transform aParent, RectTransform rtTargetPoint, int quantity)
    {
    	for( int i = 0; i < quantity; i++ )
    	{
			RectTransform rt = listItem_GenericItem.InstantiateWithSprite(ResourcePaths.PATH_QUICKLOOT_ICON, false, false, true).GetComponent<RectTransform>();

    		//fly newly created object
    		ProcessNewSpawnedObect( rt, flyAnim, aParent, rtTargetPoint );

		}
    }
	
    /*********************************************************************************************************/
    /// <summary>
    /// Processes the new spawned objects by bouncing around a bit and then flying to the target point
    /// </summary>
    /// <param name="rt">Rt.</param>
    /// <param name="aParent">A parent.</param>
    /// <param name="rtTargetPoint">Rt target point.</param>
    private static void ProcessNewSpawnedObect( RectTransform rt, FlyerAnimType flyAnim, Transform aParent, RectTransform rtTargetPoint )
    {
    		GameObject go = rt.gameObject;
    		go.name = "flyingSprite";
    		go.transform.SetParent( aParent );
    		go.transform.localPosition = Vector3.zero;

            go.transform.localScale = new Vector3(0.8f, 0.8f, 1);


            // set to a propper anchor
            rt.anchorMax = new Vector2( 0.5f, 0.5f );
    		rt.anchorMin = new Vector2( 0.5f, 0.5f );
    		rt.pivot = new Vector2( 0.5f, 0.5f );
    		rt.anchoredPosition = new Vector2( 0, 0 );
    		
    		switch( flyAnim )
    		{
    			case FlyerAnimType.BurstAndFlyToPoint :
    				BurstAndFlyToPoint( rt, rtTargetPoint );
    			break;
				case FlyerAnimType.HeroPieceBuyAnim:
					HeroPieceBuyAnim(rt, rtTargetPoint);
					break;
    			default :
    				break;
			}
	}
	
	
	/// <summary>
	/// Bursts and fly to point.
	/// </summary>
	/// <param name="rt">Rt.</param>
	/// <param name="rtTarget">Rt target.</param>
	private static void BurstAndFlyToPoint( RectTransform rt, RectTransform rtTarget )
    {
        //burst to a random spot near its current position
        float xMod = UnityEngine.Random.Range(-2, 2);
        float yMod = UnityEngine.Random.Range(-1.5f, 1.5f);
        float zMod = 0f;

        Vector3 newPos = new Vector3(rt.transform.position.x + xMod, rt.transform.position.y + yMod, rt.transform.position.z + zMod);

        // Burst lasts 0.35 to 0.59 seconds, then the flight starts from wherever the burst ended.
        Tween t = rt.DOMove(newPos, UnityEngine.Random.Range(35, 60) / 100f, false).SetEase(Ease.InSine).
            OnComplete(
            () =>
            {
                // Flight and final shrink share this 0.10 to 0.49 second duration.
                float flightSpeed = UnityEngine.Random.Range(10, 50) / 100f;
                // The target position is read when the flight starts, so later target moves are
                // not followed.
                Tween t2 = rt.DOMove(rtTarget.transform.position, flightSpeed, false).SetEase(Ease.InBack);
                t2.OnComplete(() =>
                {
                    // Destroyed only after the shrink ends; killing tweens early leaves the sprite
                    // behind.
                    rt.DOScale(new Vector3(.5f, .5f, 1), flightSpeed).OnComplete(() => { SequenceOver(rt); });
                });
            });
    }
	
	private static void HeroPieceBuyAnim(RectTransform rt, RectTransform rtTarget)
	{
		rt.DORotate(new Vector3(0, 180, 0), .4f);
		rt.DOScale(new Vector3(1.4f, 1.4f, 1.4f), .4f);
		// Moving to its own position just waits 0.4 seconds while the flip and grow run.
		Tween t = rt.DOMove(rt.transform.position, .4f, false).SetEase(Ease.InSine).OnComplete(() => 
		{
			float flightSpeed = UnityEngine.Random.Range(10, 50) / 100f;
			Tween t2 = rt.DOMove(rtTarget.transform.position, flightSpeed, false).SetEase(Ease.InBack);
			t2.OnComplete(() =>
			{
				rt.DOScale(new Vector3(.5f, .5f, 1), flightSpeed).OnComplete(() => { SequenceOver(rt); });
			});
		});
	}
	
	/// <summary>
	/// Processes the sequence completion and destroys the gameObject
	/// </summary>
	/// <param name="aTrans">A trans.</param>
	private static void SequenceOver( RectTransform aTrans )
    {
    	GameObject.Destroy( aTrans.gameObject );
    }
}
