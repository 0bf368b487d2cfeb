using UnityEngine;


/// <summary>
/// Dynamically snaps the current gameobject to the ground below it using Physics.Raycast.
/// </summary>
public class SnapToGround : MonoBehaviour
{
	public float raycastOffset = 10.0f;				//how high above the gameobject should the raycast be fired from
	public LayerMask mask;					//the layer mask to restrict the gameobject to
	public bool snapRotation = false;		//whether or not to snap the rotation of the gameobject as well
	public bool matchGroundRotation = false;//if snapping the rotation, whether to match the ground normal or use set a value
	public Vector3 snapRotationValue;		//the value to snap the rotation to
	private Transform t;					//the transform of our gameobject

	/// <summary>
	/// Assigns the object's transform
	/// </summary>
	void Start() {
		// Must run before snapToGround, which uses t.
		t = transform;
	}
	
	/// <summary>
	/// Snaps the object to its position on the ground
	/// as well as snaps and/or matches the rotation if enabled.
	/// </summary>
	void LateUpdate() {
		//try to snap to the ground
		snapToGround();
		
		// if the rotation should be snapped...
		if (snapRotation && !matchGroundRotation)
			snapTransformRotation();
	}
	
	/// <summary>
	/// Snaps the transform's rotation to the specified direction.
	/// </summary>
	void snapTransformRotation() {
		t.eulerAngles = snapRotationValue;
	}
	
	/// <summary>
	/// Snaps the object to the ground below it, if any ground within the layer mask is hit.
	/// </summary>
	public void snapToGround() {
		//try to parent the transform from...
		Transform parent = t.parent ?? t;
		
		//apply an offset to the position of the ray to make sure it starts above the object
		Ray r = new Ray(new Vector3(parent.position.x, parent.position.y+raycastOffset, parent.position.z), Vector3.down);
	
		RaycastHit hit;
		//fire the ray out and returns true if it hits something and is within the specified layermask
		if (Physics.Raycast(r, out hit, Mathf.Infinity, mask.value)) {
			// snap position and ssssometimes rotation to point of collision
			t.position = new Vector3(parent.position.x, hit.point.y, parent.position.z);
			// FromToRotation aligns the up axis with the ground normal.
			if (snapRotation && matchGroundRotation) t.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
			return;
		}
	}
}
