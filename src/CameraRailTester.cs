/*
 * Previews the rail camera by placing the attached camera, in edit mode as well as in play, at a
 * chosen point on the scene's RailManager player rail. Update finds the RailManager and
 * orientation settings when they are missing, refreshes the inspector label whenever the map ID or
 * boss flag changes, and normalizes the segment index and percent. It then interpolates the camera
 * between the first and last waypoints of that segment. Boss mode shortens the last segment, and
 * past that segment it uses the boss orientation at the final waypoint.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class CameraRailTester : MonoBehaviour 
{
	/// <summary>
	/// Boss flag last applied by UpdateMapID; when it differs from m_Boss, Update calls UpdateMapID
	/// again.
	/// </summary>
	private bool 						m_BossCheck;
	private RailManager					m_RailManager;
	private CameraOrientationSettings	m_CameraOrientationSettings;

	/// <summary>
	/// -1 until resolved; Update calls UpdateMapID whenever this differs from the rail's m_MapID.
	/// </summary>
	public int 							m_CurrentMapID = -1;
	public string 						m_CurrentCameraSettings = string.Empty;
	/// <summary>
	/// One-based: values 1 to segment count name a segment, and segment count + 1 means the end of
	/// the rail.
	/// </summary>
	public int 							m_SegmentIndex = 1;
	public float 						m_SegmentPercent;
	public bool 						m_Boss;

	void OnRenderObject () 
	{
		Camera cameraComponent = GetComponent<Camera>();

		// Because tan of half the vertical angle is 1 / (FIXED_WIDTH * aspect), tan of half the
		// horizontal angle is 1 / FIXED_WIDTH at any aspect ratio, so horizontal coverage stays
		// fixed.
		cameraComponent.fieldOfView = Mathf.Atan(1/ (CameraMovementController.FIXED_WIDTH * cameraComponent.aspect)) * Mathf.Rad2Deg * 2;
	}

	private void UpdateMapID()
	{
		m_CurrentMapID = m_RailManager.m_MapID;

		m_BossCheck = m_Boss;

		m_RailManager.m_PlayerRail.mBossRail = m_Boss;

		if (m_Boss)
		{
			var orientation = Array.Find(m_CameraOrientationSettings.m_BossCameraOrientations, (x) =>
				{
					return x.m_MapID == m_CurrentMapID;
				});
			// This is only a label for the inspector; the offsets actually applied come from
			// GetCameraOrientation by map ID.
			m_CurrentCameraSettings = orientation == null ? "Default_Boss" : orientation.m_Name;
		}
		else
		{			
			var orientation = Array.Find(m_CameraOrientationSettings.m_NormalCameraOrientations, (x) =>
				{
					return x.m_MapID == m_CurrentMapID;
				});
			m_CurrentCameraSettings = orientation == null ? "Default" : orientation.m_Name;
		}
	}

	void Update ()
	{
		if (m_RailManager == null)
		{
			m_RailManager = FindObjectOfType<RailManager>();
		}
		if (m_CameraOrientationSettings == null)
		{
			m_CameraOrientationSettings = RailManager.LoadCameraOrientationSettings ();
		}

		// The reason is written into m_CurrentCameraSettings so the inspector shows why the camera
		// is not moving.
		if (m_RailManager == null || m_CameraOrientationSettings == null)
		{
			m_CurrentMapID = -1;
			m_CurrentCameraSettings = m_RailManager == null ? "No RailManager in scene." : "Cannot find CameraOrientationSettings file.";
			
			return;
		}

		if (m_CurrentMapID != m_RailManager.m_MapID || m_BossCheck != m_Boss)
		{
			UpdateMapID();
		}

		Camera cameraComponent = GetComponent<Camera>();

		cameraComponent.fieldOfView = Mathf.Atan(1 / (CameraMovementController.FIXED_WIDTH * cameraComponent.aspect)) * Mathf.Rad2Deg * 2;

		// Rolls over at most one segment per frame: index 2 with percent 1.3 becomes index 3 with
		// percent 0.3 (approximately, since these are floats).
		if (m_SegmentPercent > 1 + Core.Util.EPSILON &&
			m_SegmentIndex < m_RailManager.m_PlayerRail.GetSegmentCount() + 1)
		{
			m_SegmentPercent -= 1;
			++m_SegmentIndex;
		}
		if (m_SegmentPercent < 0 - Core.Util.EPSILON &&
			m_SegmentIndex > 1)
		{
			m_SegmentPercent += 1;
			--m_SegmentIndex;
		}
		// Need the lastsegment not to be 'percent driven' but 'time driven'.
		m_SegmentIndex = Mathf.Clamp(m_SegmentIndex, 1, m_RailManager.m_PlayerRail.GetSegmentCount() + 1);

		m_SegmentPercent = Mathf.Clamp01(m_SegmentPercent);
		// At the end position, the percent is zeroed and percentOnRail below becomes 1, so the
		// last real segment is drawn at its end.
		if (m_SegmentIndex == m_RailManager.m_PlayerRail.GetSegmentCount() + 1)
		{
			m_SegmentPercent = 0;
		}

		// Zero-based segment to sample; the end position, count + 1, maps to the last segment,
		// count - 1.
		int segmentIndex = Mathf.Clamp(m_SegmentIndex - 1, 0, m_RailManager.m_PlayerRail.GetSegmentCount() - 1);

		float percentOnRail = m_SegmentIndex == m_RailManager.m_PlayerRail.GetSegmentCount() + 1 ? 1 : m_SegmentPercent;

		//Trying to fix the cameras final rotation.
		float time = m_RailManager.m_PlayerRail.GetActiveSegment(segmentIndex).distance / CharacterMovementController.SPEED;
		float travelTime = (time - RailManager.BOSSINTRO_READY_TIME);

		if (m_Boss && m_SegmentIndex == m_RailManager.m_PlayerRail.GetSegmentCount())
		{
			// Scales progress by the part of the segment travelled before the boss intro time:
			// with time 10 and BOSSINTRO_READY_TIME 2, a percent of 1 reaches 0.8.
			percentOnRail *= (travelTime / time);
		}

		// A segment without waypoints leaves the camera where it was.
		if (m_RailManager.m_PlayerRail.GetActiveSegment(segmentIndex).mWaypoints.Length < 1)
		{
			return;
		}

		int firstIndex = 0;
		int lastIndex = m_RailManager.m_PlayerRail.GetActiveSegment(segmentIndex).mWaypoints.Length - 1;

		Waypoint firstWaypoint = m_RailManager.m_PlayerRail.GetActiveSegment(segmentIndex).mWaypoints[firstIndex];
		Waypoint lastWaypoint = m_RailManager.m_PlayerRail.GetActiveSegment(segmentIndex).mWaypoints[lastIndex];

		if (firstWaypoint == null || lastWaypoint == null)
		{
			return;
		}

		// Past the last boss segment, the boss offsets are applied in the final waypoint's frame
		// without interpolation.
		if (m_Boss && m_SegmentIndex == m_RailManager.m_PlayerRail.GetSegmentCount() + 1)
		{
			Vector3 position,
					lookAt;
			m_CameraOrientationSettings.GetCameraOrientation(m_CurrentMapID, true, out position, out lookAt);
			Vector3 convertedPosition = lastWaypoint.transform.localToWorldMatrix.MultiplyPoint(position);
			Vector3 convertedLookAt = lastWaypoint.transform.localToWorldMatrix.MultiplyPoint(lookAt);

			transform.position = convertedPosition;
			transform.rotation = Quaternion.LookRotation((convertedLookAt - transform.position).normalized);
			return;
		}

		Vector3 position_0, 
				position_1, 
				lookAt_0,
				lookAt_1;
		m_CameraOrientationSettings.GetCameraOrientation(m_CurrentMapID, false, out position_0, out lookAt_0);
		// Both ends use the same offsets, so any movement comes from the two waypoints' different
		// transforms.
		position_1 = position_0;
		lookAt_1 = lookAt_0;

		//Use the waypoint to find the current segment, apply player orientation
		Vector3 toCameraPosition_0 = firstWaypoint.transform.localToWorldMatrix.MultiplyPoint(position_0),
				toCameraPosition_1 = lastWaypoint.transform.localToWorldMatrix.MultiplyPoint(position_1),
				lookAtPlayer_0 = firstWaypoint.transform.localToWorldMatrix.MultiplyPoint(lookAt_0),
				lookAtPlayer_1 = lastWaypoint.transform.localToWorldMatrix.MultiplyPoint(lookAt_1);

		transform.position = Vector3.Lerp(toCameraPosition_0, 
		                                            toCameraPosition_1, 
		                                            percentOnRail);
		Vector3 lookAtPlayer =	Vector3.Lerp(lookAtPlayer_0, lookAtPlayer_1, percentOnRail);
		transform.rotation = Quaternion.LookRotation((lookAtPlayer - transform.position).normalized);
	}
}
