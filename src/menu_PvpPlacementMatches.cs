using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placement panel of the arena: one marker per placement match, filled for each won; markers
/// earned since the last visit zoop in.
/// </summary>
public class menu_PvpPlacementMatches : MonoBehaviour
{
	public GameObject[] completedMarkers = new GameObject[0];
	public Text progressText;

	public void Setup(int progress, int highestShown)
	{
		int total = DB.PvpDB.s_PlacementMatchkeys.Length;
		if (progressText != null)
			progressText.text = progress + "/" + total;
		for (int i = 0; i < completedMarkers.Length; i++)
		{
			GameObject marker = completedMarkers[i];
			if (marker == null)
				continue;
			bool done = i < progress;
			if (done && i >= highestShown)
			{
				marker.SetActive(false);
				ZoopAnimation.StartZoop(marker, true, null);
			}
			else
			{
				marker.SetActive(done);
			}
		}
	}
}
