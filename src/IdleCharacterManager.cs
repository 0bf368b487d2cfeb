using UnityEngine;

/// <summary>The idle heroes standing around the village model.</summary>
public class IdleCharacterManager : MonoBehaviour
{
	public Transform[] m_Spots = new Transform[0];
}
