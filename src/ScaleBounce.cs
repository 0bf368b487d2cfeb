using UnityEngine;

/// <summary>
/// Uses a sine wave to bounce the scale of the sprite between the initial scale
/// and a chosen value bounceSize.
/// </summary>
public class ScaleBounce : MonoBehaviour {

	private float timer = 0;		//this is the spin loop counter
	public float scaleSize = 1.5f;		//this is the of our scale -- 0.5 squashes by half... 2 doubles the size...
	public float speed = 1;			//this is the bounce speed...

	public Transform[] m_TargetTransforms = new Transform[0];

	void OnEnable() {
		// Restarting at 0 puts the object back at scale one each time it is enabled.
		timer = 0;
		SetScale();
	}

	void Update () {
		timer += Time.deltaTime;
		SetScale();
	}

	/// <summary>
	/// The scale follows a triangle wave from one to scaleSize over a period of 2/speed seconds,
	/// not from the object's original scale. Example: speed 2 gives a 1 s period, and timer 0.25
	/// gives lerpVal 0.5.
	/// </summary>
	private void SetScale() {
		if (m_TargetTransforms.Length == 0) {
			float halfPeriod = 1 / speed;	//for speed 1 a full bounce takes 2 seconds
			timer = timer % (halfPeriod * 2);
			
			////negate timer > halfPeriod to bounce back and forth...
			float lerpVal = 1 - Mathf.Abs(timer-halfPeriod) / halfPeriod;
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * scaleSize, lerpVal);
		} else {
			foreach (Transform t in m_TargetTransforms) {
				float halfPeriod = 1 / speed;	//for speed 1 a full bounce takes 2 seconds
				timer = timer % (halfPeriod * 2);

				////negate timer > halfPeriod to bounce back and forth...
				float lerpVal = 1 - Mathf.Abs(timer-halfPeriod) / halfPeriod;
				t.localScale = Vector3.Lerp(Vector3.one, Vector3.one * scaleSize, lerpVal);
			}
		}
	}
}
