/*
 * On Start, scales the EventSystem drag threshold by screen DPI; at 420 dpi, 6 * 420 / 210 = 12
 * pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragCorrector : MonoBehaviour 
{
	public int dragTH;

	public int baseTH = 6;//原始阈值
	public int basePPI = 210;//原始dpi
	void Start () {
		dragTH = baseTH * (int)Screen.dpi / basePPI;
		var e = GetComponent<EventSystem>();
		if( e )
		{
			e.pixelDragThreshold = dragTH;
		}
	}
}
