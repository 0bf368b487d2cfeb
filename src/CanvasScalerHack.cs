using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CanvasScalerHack
{
    public static IEnumerator fixCanvasScalerIssue()
    {
        //fix for the missing canvas scaler issue. 
        //set the resolution + 1 to force the issue.
        //Will set back to original value after 1 frame.
        CanvasScaler[] scalers = Object.FindObjectsOfType<CanvasScaler>();
        foreach (CanvasScaler scaler in scalers)
        {
            Vector2 oldRes = scaler.referenceResolution;
            scaler.referenceResolution = new Vector2(oldRes.x, oldRes.y + 1);
            yield return null;
            scaler.referenceResolution = oldRes;
        }
    }
}
