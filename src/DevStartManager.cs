using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using LitJson;
using Kender.uGUI;

using AssetBundles;

public class DevStartManager : MonoBehaviour {

	BlitzPlayerPrefs.GameMode gameMode;

	//UI

	public Text selectedLanguageText;
	public Text selectedEnvironment;
	public Toggle newUserToggle;
	public Toggle doIntroToggle;
	public Toggle forceTutorialOptions;
	public Toggle useSocialLinker;
	public Toggle tutDebugger;
	public GameObject introTutorialPrefab;
	public ComboBox qualityComboBox;

	public GameObject loadingManager;
	public InputField userIDInputField;

	public Dropdown serverSelector;

	public class servListObj
	{
		public string assetBundleLocation;
		public string gameServer;
		public string jsonLocation;
		public string analyticsServer;
	}

	//language selection
	public void langaugeChanged(string newLanguage)
	{
		Settings.language = newLanguage;

		if (selectedLanguageText != null)
		{
			selectedLanguageText.text = "Selected Language: " + newLanguage;
		}
	}

	public void ButtonForceQuality(int quality)
	{
		GSQuality.s_ForcedQuality = quality - 1;
	}

	IEnumerator Start()
	{
		ELog.initAndSetAutoInit("http://elog.example/phpTools/elog_log.php");
		ELog.startTimer("devstart");

		Profiler.maxNumberOfSamplesPerFrame = 8388608;

		Input.multiTouchEnabled = false;

		//Defaults
		{
			newUserToggle.isOn = false;
			doIntroToggle.isOn = 1 == PlayerPrefs.GetInt("devStart_doIntro", 1);
			useSocialLinker.isOn = 1 == PlayerPrefs.GetInt("devStart_useSocial", 1);	

			string selectedPlatform = string.Empty;
			gameMode = BlitzPlayerPrefs.GameMode.Stable;

			#if UNITY_ANDROID
			selectedPlatform = "android";
			#elif UNITY_IPHONE
			selectedPlatform = "ios";
			#endif
			BlitzPlayerPrefs.setupGameMode(gameMode);

			selectedEnvironment.text = "Platform: " + gameMode.ToString() + " " + selectedPlatform;
		}

		serverSelector.ClearOptions();
		serverSelector.AddOptions(new List<string> { "Automatic", "Dev", "Stable", "Live" }.Select(x => new Dropdown.OptionData(x)).ToList());

		if (PlayerPrefs.HasKey("DevStartServerIndex"))
		{
			serverSelector.value = PlayerPrefs.GetInt("DevStartServerIndex");
		}
		serverSelector.onValueChanged.AddListener((val) => 
		{
			PlayerPrefs.SetInt("DevStartServerIndex", val);
		});

		if (BlitzPlayerPrefs.HasKey("userID"))
		{
			userIDInputField.text = BlitzPlayerPrefs.GetInt("userID").ToString();
		}
		userIDInputField.onValidateInput += delegate(string input, int charIndex, char addedChar) 
		{
			return "0123456789".Contains(addedChar) ? addedChar : '\0';
		};

		userIDInputField.onValueChanged.AddListener((value) => 
		{
			if (value == null || value.Length == 0)
			{
				return;
			}

			var userID = Convert.ToInt32(value);
			if (userID <= 0)
			{
				return;
			}
			newUserToggle.isOn = false;
			BlitzPlayerPrefs.SetInt("userID", userID);
		});
		newUserToggle.onValueChanged.AddListener((on) => 
		{
			if (on)
			{
				userIDInputField.text = null;
			}
			else if (BlitzPlayerPrefs.HasKey("userID"))
			{
				userIDInputField.text = BlitzPlayerPrefs.GetInt("userID").ToString();
			}
		});

		ELog.endTimer("devstart");

		yield return null;
	}

	//f start pressed -- this basically starts the whole game
	public void startGame()
	{
		if(newUserToggle.isOn)
		{
			PlayerPrefs.DeleteAll();
		}
		
		if (useSocialLinker.isOn == false)
		{
			DevCheats.ignoreSocialLinks = true;
		}

		PlayerPrefs.SetInt("DevStartServerIndex", serverSelector.value);
		PlayerPrefs.SetInt("devStart_newUser", newUserToggle.isOn ? 1 : 0);
		if(forceTutorialOptions.isOn)
		{
			PlayerPrefs.SetInt("devStart_forceTutOptionsOn", 1);
		}
		else
		{
			PlayerPrefs.SetInt("devStart_forceTutOptionsOn", 0);
		}
		PlayerPrefs.SetInt("devStart_doIntro", doIntroToggle.isOn ? 1 : 0);
		PlayerPrefs.SetInt("devStart_useSocial", useSocialLinker.isOn ? 1 : 0);
		
		LoadingManager loadingMan = FindObjectOfType<LoadingManager>();
		if(loadingMan == null)
		{
			GameObject loadMan = Instantiate(loadingManager);
			DontDestroyOnLoad(loadMan);
		}
		
		LoadingManager.Instance.ShowBigLoad(() => SceneManager.LoadScene("StartScene"), -1);
	}
	
	public void testBattlePressed()
	{
		Settings.loadCustomSettingsScene = true;
		SceneManager.LoadScene("StartScene");
	}

	public void BattleTesterButton()
	{
		LoadingManager loadingMan = FindObjectOfType<LoadingManager>();
		if(loadingMan == null)
		{
			GameObject loadMan = Instantiate(loadingManager);
			DontDestroyOnLoad(loadMan);
		}
		
		LoadingManager.Instance.ShowBigLoad(null, -1, () => SceneManager.LoadScene("BattleTester"));
	}

	public void ButtonFrameRateCounter()
	{
		if (FindObjectOfType<DMDebugFPSCounter>() == null)
		{
			var go = new GameObject("FPSCounter");
			go.AddComponent<DMDebugFPSCounter>();
		}
	}
}
