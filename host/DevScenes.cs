// The inspector data of the dev and test scenes that host/Tables.cs names: what the unwritten scenes
// held in their fields (a test map with its rail, the testers' people, materials and characters).
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	static class DevScenes {
		// The test map (a scene object, and the prefab of the bundle data/StreamingAssets/map_test).
		internal const string MapBundle = "StreamingAssets/map_test";
		internal static readonly Entry Map = new Entry("Map_Test", "RailManager").Set("m_MapID", _ => 2000).Set("m_PlayerRail", Rail);

		// Three segments of two waypoints each, one after another along z.
		static object Rail(GameObject map) {
			var rail = new RailManager.Rail { mSegments = new RailManager.RailSegment[3] };
			for (int i = 0; i < rail.mSegments.Length; i++)
				rail.mSegments[i] = new RailManager.RailSegment { mWaypoints = new[] { Child<Waypoint>(map, "Waypoint", 20 * i), Child<Waypoint>(map, "Waypoint", 20 * i + 20) } };
			return rail;
		}

		internal static T Child<T>(GameObject parent, string name, float z) where T : Component {
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = new Vector3(0f, 0f, z);
			return go.AddComponent<T>();
		}

		// A list panel holding a sample button (with its label) that the code clones.
		internal static GameObject ButtonSample(GameObject owner, string panel) {
			var list = new GameObject(panel, typeof(RectTransform));
			list.transform.SetParent(owner.transform, false);
			var sample = new GameObject("ButtonSample", typeof(RectTransform), typeof(Image), typeof(Button));
			sample.transform.SetParent(list.transform, false);
			new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(sample.transform, false);
			return sample;
		}

		internal static object IntroTests(GameObject _) {
			return new[] { new IntroTestManager.IntroTest { m_MapBundlePath = MapBundle, m_MapPrefabName = Map.Name, m_BossPrefab = Placeholders.BlankPrefab("Boss_Test") } };
		}

		internal static object Heroes(GameObject parent) {
			return new[] { Child<Transform>(parent, "Hero1", 0).gameObject, Child<Transform>(parent, "Hero2", -2).gameObject, Child<Transform>(parent, "Hero3", -4).gameObject };
		}

		internal static object StatusMaterials(GameObject _) {
			return new[] { new Material((Shader)null) { name = "Mat_Poison" }, new Material((Shader)null) { name = "Mat_Freeze" }, new Material((Shader)null) { name = "Mat_Burning" } };
		}

		// Fades in and grows from half size over half a second.
		internal static object UIAnimations(GameObject _) {
			return new[] { new UIAnimatorTest.UIAnimationHandler { m_AlphaCurve = AnimationCurve.Linear(0f, 0f, 0.5f, 1f), m_ScaleXCurve = AnimationCurve.Linear(0f, 0.5f, 0.5f, 1f), m_ScaleYCurve = AnimationCurve.Linear(0f, 0.5f, 0.5f, 1f) } };
		}

		// A party of four, fastest first (the heroes' order of speed), in the sims' small units.
		static readonly string[] s_Names = { "Rogue", "Archer", "Knight", "Mage" };
		static readonly float[] s_Speeds = { 1f, 0.9f, 0.8f, 0.7f };

		internal static object People(GameObject _) {
			var people = new SpeedSim.SimPerson[s_Names.Length];
			for (int i = 0; i < people.Length; i++) people[i] = new SpeedSim.SimPerson { name = s_Names[i], speed = s_Speeds[i], seedValue = i, tieBreaker = i };
			return people;
		}

		internal static object People2(GameObject _) {
			var people = new SpeedSim2.SimPerson[s_Names.Length];
			for (int i = 0; i < people.Length; i++) people[i] = new SpeedSim2.SimPerson { name = s_Names[i], speed = s_Speeds[i] };
			return people;
		}
	}
}
