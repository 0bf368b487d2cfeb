/*
 * Shows a row of star objects for a rank. The first starQ stars are full, and the rest are either
 * empty up to maxStars or hidden. GetNextActiveStar depends on the count stored by the last
 * SetStars call.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankStars : MonoBehaviour {

    private int m_StarQ = 0;

    public Sprite imgFullStar;
    public Sprite imgEmptyStar;
    [SerializeField]
    GameObject[] rankStars = new GameObject[0];


    /// <summary>
    /// A negative maxStars means every slot, and hideTheRest overrides maxStars. Example: 5 slots,
    /// starQ 2, maxStars 3 gives two full stars, one empty star and two hidden slots.
    /// </summary>
    public void SetStars(int starQ, int maxStars = -10, bool hideTheRest = false)
    {
        m_StarQ = starQ;

        if (rankStars == null) return;
        if (maxStars < 0) maxStars = rankStars.Length;

        for (int i = 0; i < rankStars.Length; i++)
        {
            if (i < starQ)
            {
                rankStars[i].SetActive(true);
                rankStars[i].GetComponent<Image>().sprite = imgFullStar;
            }
            else if (hideTheRest)
            {
                rankStars[i].SetActive(false);
            }
            else if (i < maxStars)
            {
                rankStars[i].SetActive(true);
                rankStars[i].GetComponent<Image>().sprite = imgEmptyStar;
            }
            else
            {
                rankStars[i].SetActive(false);
            }
        }
    }

    public GameObject GetNextActiveStar()
    {
        // Returns the star at index starQ, capped at the last slot.
        int index = m_StarQ - 1;
        int nextStar = Mathf.Min(rankStars.Length - 1, index + 1);
        return rankStars[nextStar];
    }
}
