/*
 * Each applied effect gets a new positive ID and a record of its target and material, and the
 * material is appended to every renderer under the target. Ending an effect drops the record and
 * removes that material from those renderers again. A failed apply returns -1, which never matches
 * a record.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Material overlays for status effects on a character's renderers: ApplyEffect adds the material
/// and returns an id, PulseEffect restarts its pulse, EndEffect removes it.
/// </summary>
public static class StatusEffects
{
	class Applied
	{
		public GameObject target;
		public Material material;
		public float pulseTime;
	}

	static int s_NextID = 1;
	static readonly Dictionary<int, Applied> s_Applied = new Dictionary<int, Applied>();

	public static int ApplyEffect(GameObject target, Material material)
	{
		if (target == null || material == null) return -1;
		int id = s_NextID++;
		s_Applied[id] = new Applied { target = target, material = material, pulseTime = Time.time };
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>())
		{
			var mats = new List<Material>(r.sharedMaterials ?? new Material[0]);
			mats.Add(material);
			r.sharedMaterials = mats.ToArray();
		}
		return id;
	}

	public static void PulseEffect(GameObject target, int id)
	{
		Applied a;
		// The pulse time restarts only when the given target matches the recorded one.
		if (s_Applied.TryGetValue(id, out a) && a.target == target) a.pulseTime = Time.time;
	}

	public static void EndEffect(GameObject target, int id)
	{
		Applied a;
		if (!s_Applied.TryGetValue(id, out a)) return;
		// The record is dropped even when the target is gone, so IsActive turns false either way.
		s_Applied.Remove(id);
		if (target == null) return;
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>())
		{
			var mats = new List<Material>(r.sharedMaterials ?? new Material[0]);
			// List.Remove takes out one occurrence, so two effects sharing a material each remove
			// one copy.
			mats.Remove(a.material);
			r.sharedMaterials = mats.ToArray();
		}
	}

	public static bool IsActive(int id) { return s_Applied.ContainsKey(id); }
}
