/*
 * Places battle participants along waypoint rails. Each wave walks one segment of the player rail:
 * StartMovement clamps the segment index, hands that segment's waypoints to every member's
 * CharacterMovementController and returns the walk time from the segment's length. The player pose
 * is the first waypoint of the active player segment. The enemy pose is the last waypoint of the
 * enemy segment, or of the player segment when there is no enemy rail, with this object's own
 * transform as the final fallback. Camera settings are loaded in Awake from Resources, or created
 * blank so the defaults apply.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rails of a battle map: the player party walks a segment of waypoints between waves; the
/// enemies stand at the end of the active segment. Keeps the party and boss it moves.
/// </summary>
public class RailManager : MonoBehaviour
{
	/// <summary>Seconds before the end of the last segment at which a boss intro starts.</summary>
	public const float BOSSINTRO_READY_TIME = 1.5f;
	public const string CAMERA_ORIENTATION_SETTINGS_PATH = "CameraOrientationSettings";

	[System.Serializable]
	public class RailSegment
	{
		public Waypoint[] mWaypoints = new Waypoint[0];

		public float distance
		{
			get
			{
				float d = 0f;
				// Example: waypoints at x 0, 3 and 7 give 3 + 4 = 7. A pair that includes a null
				// waypoint adds nothing, so the gaps on both sides of a null are skipped.
				for (int i = 1; i < mWaypoints.Length; i++)
				{
					if (mWaypoints[i] != null && mWaypoints[i - 1] != null)
						d += Vector3.Distance(mWaypoints[i - 1].transform.position, mWaypoints[i].transform.position);
				}
				return d;
			}
		}
	}

	[System.Serializable]
	public class Rail
	{
		public RailSegment[] mSegments = new RailSegment[0];
		public bool mBossRail;

		public int GetSegmentCount() { return mSegments.Length; }
		/// <summary>
		/// No bounds check here; callers clamp the index first.
		/// </summary>
		public RailSegment GetActiveSegment(int index) { return mSegments[index]; }
	}

	public int m_MapID;
	public Rail m_PlayerRail = new Rail();
	public Rail m_EnemyRail = new Rail();
	public CameraOrientationSettings m_CameraOrientationSettings;

	/// <summary>
	/// Each member's Transform paired with the int passed to AddMember.
	/// </summary>
	readonly List<KeyValuePair<Transform, int>> m_Members = new List<KeyValuePair<Transform, int>>();
	Transform m_Boss;
	/// <summary>
	/// Set by StartMovement and read by both orientation getters.
	/// </summary>
	int m_Segment;

	public static CameraOrientationSettings LoadCameraOrientationSettings()
	{
		return Resources.Load<CameraOrientationSettings>(CAMERA_ORIENTATION_SETTINGS_PATH);
	}

	void Awake()
	{
		if (m_CameraOrientationSettings == null) m_CameraOrientationSettings = LoadCameraOrientationSettings();
		// Ensures a settings object always exists, holding only the built-in defaults when no
		// asset is found.
		if (m_CameraOrientationSettings == null) m_CameraOrientationSettings = ScriptableObject.CreateInstance<CameraOrientationSettings>();
	}

	public void AddMember(Transform c, int p)
	{
		m_Members.Add(new KeyValuePair<Transform, int>(c, p));
		// Guarantees the component that StartMovement calls Move on.
		if (c.GetComponent<CharacterMovementController>() == null) c.gameObject.AddComponent<CharacterMovementController>();
	}

	public void AddBoss(Transform c, int p)
	{
		m_Boss = c;
	}

	public void SetupBossIntro()
	{
		m_PlayerRail.mBossRail = true;
		// Places the boss at the last waypoint of the current enemy segment.
		if (m_Boss != null) m_Boss.position = GetCurrentEnemyControllerOrientation().GetPosition();
	}

	static Core.SimpleTransform Orientation(Rail rail, int segment, bool last, Transform fallback)
	{
		if (rail.GetSegmentCount() > 0)
		{
			// An out-of-range segment clamps to the first or last one.
			RailSegment s = rail.GetActiveSegment(Mathf.Clamp(segment, 0, rail.GetSegmentCount() - 1));
			if (s.mWaypoints.Length > 0)
			{
				Waypoint w = s.mWaypoints[last ? s.mWaypoints.Length - 1 : 0];
				if (w != null) return new Core.SimpleTransform(w.transform);
			}
		}
		return new Core.SimpleTransform(fallback);
	}

	public Core.SimpleTransform GetCurrentPlayerControllerOrientation() { return Orientation(m_PlayerRail, m_Segment, false, transform); }

	public Core.SimpleTransform GetCurrentEnemyControllerOrientation()
	{
		// Without enemy segments, the enemies stand at the end of the player's own segment.
		Rail rail = m_EnemyRail.GetSegmentCount() > 0 ? m_EnemyRail : m_PlayerRail;
		return Orientation(rail, m_Segment, true, transform);
	}

	/// <summary>Walks the party along the segment; returns how long that takes.</summary>
	public float StartMovement(int segment)
	{
		if (m_PlayerRail.GetSegmentCount() == 0) return 0f;
		// Stored clamped, so later orientation lookups use the same segment.
		m_Segment = Mathf.Clamp(segment, 0, m_PlayerRail.GetSegmentCount() - 1);
		RailSegment s = m_PlayerRail.GetActiveSegment(m_Segment);
		foreach (var m in m_Members)
		{
			// Destroyed members compare equal to null in Unity and are skipped.
			if (m.Key == null) continue;
			m.Key.GetComponent<CharacterMovementController>().Move(s.mWaypoints);
		}
		// Time is path length divided by CharacterMovementController.SPEED, so a 7-unit segment
		// returns 7 / SPEED.
		return s.distance / CharacterMovementController.SPEED;
	}
}
