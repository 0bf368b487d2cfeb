using UnityEngine;
using UnityEngine.UI;

/// <summary>One labelled stat row of the battle tester's hero info: a value label and an edit field.</summary>
public class listItem_BattleTesterHeroStat : MonoBehaviour
{
	public Text label;
	public Text value;
	public InputField input;

	public string text
	{
		get { return value != null ? value.text : null; }
		set { if (this.value != null) this.value.text = value; }
	}
}
