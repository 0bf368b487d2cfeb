/*
 * Spawns the prefab at this object's position plus the offset, either on enable or after a
 * countdown in Update, and destroys it after its computed lifetime.
 */
using UnityEngine;

public class SpawnFXBehaviour : MonoBehaviour {

	public GameObject m_FXPrefab;
	/// <summary>
	/// A negative value plays at once on enable; 2 plays about two seconds later.
	/// </summary>
	public float m_DelayTimer = -1f;
	public Vector3 m_Offset = Vector3.zero;

	private float m_Time = -1f;

	public void PlayFX() {		
		GameObject fx = Instantiate(m_FXPrefab);
		fx.transform.position = transform.position + m_Offset;
		
		float fxLifetime = GameUtil.CalculateEffectLifetime(fx);
		Destroy(fx, fxLifetime);
	}

#region Unity functions
	void OnEnable() {
		m_Time = m_DelayTimer;
		if ( m_Time < 0 ) {
			PlayFX();
		}
	}

	void Update() {
		if ( m_Time < 0 ) {
			return;
		}
		m_Time -= Time.deltaTime;
		if ( m_Time < 0 ) {
			PlayFX();
		}
	}
#endregion

}
