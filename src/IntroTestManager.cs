/*
 * Builds one button per configured intro test. Clicking a button hides the button panel, shows the
 * battle HUD, loads that test's map from its asset bundle and spawns the flipped boss. It
 * registers the boss and the test characters on the map's RailManager, then runs the intro
 * coroutine. PlayIntro places the camera from the map's normal orientation offsets and runs the
 * map's starting movement at eight times speed, then again at normal speed. Reset stops
 * coroutines, destroys the map, the boss and every CharacterMovementController object, then
 * restores the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class IntroTestManager : MonoBehaviour
{
	[System.Serializable]
	public class IntroTest : TestEnvironment
	{
		public GameObject m_BossPrefab;
		public IntroController m_IntroControllerPrefab;
	}

	public GameObject m_TestButtonSample;
	public IntroTest[] m_TestIntros = new IntroTest[0]; 
	/// <summary>
	/// Scene characters handed to the map as party members, with sort orders 0, 1 and 2 in array
	/// order.
	/// </summary>
	public GameObject[] m_TestCharacters = new GameObject[3];
    public RailManager m_Map;    
    public GameObject m_Boss;

	public void Reset()
	{
		// Stops a running PlayIntro so it cannot touch the destroyed map or reset the time scale
		// later.
		StopAllCoroutines ();

		if (m_Map != null)
		{
			Destroy (m_Map.gameObject);
		}
		if (m_Boss != null)
		{
			Destroy (m_Boss.gameObject);
		}

		var players = FindObjectsOfType<CharacterMovementController> ();
		for (int i = 0 ; i < players.Length ; i++)
		{
			Destroy (players[i].gameObject);
		}

		m_TestButtonSample.transform.parent.gameObject.SetActive (true);
		IntroManager.Get().m_BattleHUD.SetActive (false);
	}

	// Use this for initialization
	void Awake ()
	{
		for (int i = 0 ; i < m_TestIntros.Length ; ++i)
		{
			//Local copied variable.
			int tI = i;
			//Create Button
			Button tButton = Instantiate(m_TestButtonSample).GetComponent<Button>();			
			tButton.GetComponent<RectTransform>().SetParent(m_TestButtonSample.transform.parent, false);
			tButton.GetComponentInChildren<Text>().text = m_TestIntros[tI].m_BossPrefab.name;
			// Captures tI, not i: the for variable is shared across iterations, so capturing i
			// would give every button the final value, m_TestIntros.Length.
			tButton.onClick.AddListener(()=>
			                            {
					TestIntro(tI);
				});
			tButton.gameObject.SetActive(true);
		}

		Singleton<AudioManager>.Instance.SetGameState (AudioManager.GameState.TEST, string.Empty, false);
	}

	void TestIntro (int index)
	{
		IntroManager.Get().m_BattleHUD.SetActive (true);
		
		m_TestButtonSample.transform.parent.gameObject.SetActive (false);
		LoadIntro(index);
	}

	void LoadIntro (int index)
	{		
		// The intro controller is set on IntroManager before the map and boss are created.
		IntroManager.Get().m_IntroTestPrefab = m_TestIntros[index].m_IntroControllerPrefab;
		GameObject mapPrefab = TestEnvironment.LoadPrefab(m_TestIntros[index].m_MapBundlePath, m_TestIntros[index].m_MapPrefabName);
		// A missing bundle or prefab leaves the HUD shown and the button panel hidden, with
		// nothing spawned.
		if (mapPrefab == null) return;
        
        m_Map = Instantiate(mapPrefab).GetComponent<RailManager>();
        m_Boss = Instantiate(m_TestIntros[index].m_BossPrefab);
		m_Boss.GetComponent<BattleChar>().flip();
		IntroManager.Get().m_Boss = m_Boss;


		int sortOrder = 0;
		// The boss takes sort order 0, and the first character also gets 0.
		m_Map.AddBoss(c: m_Boss.transform, p: sortOrder);

        foreach (GameObject character in m_TestCharacters)
        {
            m_Map.AddMember(c: character.transform, p: sortOrder);
			++sortOrder;
        }

        m_Map.SetupBossIntro();

        StartCoroutine(PlayIntro());
    }

	Core.SimpleTransform CalculateCameraOrientation(Core.SimpleTransform waypointOrientation, Vector3 cameraPositionOffset, Vector3 cameraLookPointOffset)
	{
		// Both offsets are rotated into the waypoint's frame, and the camera then looks from its
		// position toward the look point.
		Vector3 playerLookPoint = waypointOrientation.GetPosition() + waypointOrientation.GetRotation() * cameraLookPointOffset;
		Vector3 cameraPosition = waypointOrientation.GetPosition() + waypointOrientation.GetRotation() * cameraPositionOffset;
		
		Vector3 rotationLookPoint = (playerLookPoint - cameraPosition).normalized;
		return new Core.SimpleTransform(cameraPosition,Quaternion.LookRotation(rotationLookPoint));
	}

	IEnumerator PlayIntro ()
	{
		// Waits two frames so the newly created map and characters have run before the player
		// orientation is read.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		
		Core.SimpleTransform waypointOrientation = m_Map.GetCurrentPlayerControllerOrientation();

		Vector3 cameraPositionOffset;
		Vector3 cameraLookPointOffset;
		m_Map.m_CameraOrientationSettings.GetCameraOrientation(m_Map.m_MapID, false, out cameraPositionOffset, out cameraLookPointOffset);
		
		Core.SimpleTransform cameraOrientation = CalculateCameraOrientation(
			waypointOrientation, cameraPositionOffset, cameraLookPointOffset);
		
		CameraMovementController.Get().StartTransition(cameraOrientation, 0);
		
		Time.timeScale = 8f;
		
		// WaitForSeconds uses scaled time, so at scale 8 a movement of 5 seconds plus 0.1 finishes
		// in about 0.64 real seconds.
		yield return new WaitForSeconds (m_Map.StartMovement (0) + 0.1f);
		
		Time.timeScale = 1f;
		
		// Starts the movement again at normal speed and waits for it to end.
		yield return new WaitForSeconds (m_Map.StartMovement (0) + 0.1f);
		
	}
}
