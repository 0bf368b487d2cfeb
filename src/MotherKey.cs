using UnityEngine;

/// <summary>Marks the village's summon key model; VillageManager hangs a SummonKeyNotifier on the first one.</summary>
public class MotherKey : MonoBehaviour
{
}
