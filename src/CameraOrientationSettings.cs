/*
 * Asset holding per-map camera offsets for normal and boss battles. GetCameraOrientation searches
 * the matching array for the first non-null entry with the map ID and returns its offsets. When
 * none matches, it returns the boss or normal defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// Camera offsets per map, in waypoint-local space: where the camera sits and where it looks.
/// Maps without an entry use the defaults.
/// </summary>
public class CameraOrientationSettings : ScriptableObject
{
	[Serializable]
	public class CameraOrientation
	{
		public int m_MapID;
		public string m_Name = string.Empty;
		public Vector3 m_PositionOffset;
		public Vector3 m_LookAtOffset;
	}

	public CameraOrientation[] m_NormalCameraOrientations = new CameraOrientation[0];
	public CameraOrientation[] m_BossCameraOrientations = new CameraOrientation[0];
	public Vector3 m_DefaultPositionOffset = new Vector3(0f, 6f, -12f);
	public Vector3 m_DefaultLookAtOffset = new Vector3(0f, 1f, 4f);
	public Vector3 m_DefaultBossPositionOffset = new Vector3(0f, 8f, -16f);
	public Vector3 m_DefaultBossLookAtOffset = new Vector3(0f, 2f, 6f);

	public void GetCameraOrientation(int mapID, bool boss, out Vector3 position, out Vector3 lookAt)
	{
		CameraOrientation[] set = boss ? m_BossCameraOrientations : m_NormalCameraOrientations;
		// A null array behaves like an empty one. If two entries share a map ID, the first one
		// wins.
		CameraOrientation o = set == null ? null : Array.Find(set, x => x != null && x.m_MapID == mapID);
		if (o != null)
		{
			position = o.m_PositionOffset;
			lookAt = o.m_LookAtOffset;
			return;
		}
		// Example: map 12 missing from the boss list returns position (0, 8, -16) and look-at (0,
		// 2, 6), unless the asset overrides these defaults.
		position = boss ? m_DefaultBossPositionOffset : m_DefaultPositionOffset;
		lookAt = boss ? m_DefaultBossLookAtOffset : m_DefaultLookAtOffset;
	}
}
