using UnityEngine;

/// <summary>
/// On the PvP reward chest prefab: plays the opening burst.
/// </summary>
public class PVPChestAnimController : MonoBehaviour
{
	public GameObject openEffect;
	public ParticleSystem[] openParticles = new ParticleSystem[0];

	public void PlayChestOpenEffect()
	{
		if (openEffect != null)
			openEffect.SetActive(true);
		foreach (ParticleSystem particles in openParticles)
		{
			if (particles != null)
				particles.Play();
		}
	}
}
