/*
 * Holds the glow, lock, button and desaturation parts of one difficulty button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapDifficultyButton : MonoBehaviour
{
    public GameObject glowImg;
    public GameObject lockImg;
    public Button button;
    public UIDesaturater desaturator; 
	
}
