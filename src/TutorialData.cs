using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The tutorial script: every step keyed by id, and the step-id lists of the intro and of each
/// conditional tutorial. Loaded once from the "TutorialData" JSON table (asset bundle, else
/// Resources); with no table every list is empty, so no tutorial runs.
/// </summary>
public class TutorialData
{
	private static TutorialData s_Instance;

	public static TutorialData Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = Load();
			return s_Instance;
		}
	}

	/// <summary>Multiplies every step duration; below 1 the intro plays faster.</summary>
	public float timescale = 1f;
	public Dictionary<string, TutorialStep> steps = new Dictionary<string, TutorialStep>();

	public List<string> introSequence = new List<string>();
	public List<string> rankupSequence = new List<string>();
	public List<string> firstDefeatSequence = new List<string>();
	public List<string> petSequence = new List<string>();
	public List<string> arenaFirstBattleSequence = new List<string>();
	public List<string> arenaFirstWinSequence = new List<string>();
	public List<string> arenaPostFirstBattle = new List<string>();
	public List<string> arenaEndSequence = new List<string>();
	public List<string> skillGemSequence = new List<string>();
	public List<string> preCaerProperties = new List<string>();
	public List<string> hardmode = new List<string>();
	public List<string> slot4unlock = new List<string>();
	public List<string> summonerReview = new List<string>();
	public List<string> sideQuest_Part1Start = new List<string>();
	public List<string> sideQuest_Part1SpeedUp = new List<string>();
	public List<string> sideQuest_Part1Collect = new List<string>();
	public List<string> sideQuest_Part1End = new List<string>();
	public List<string> sideQuest_Part2Start = new List<string>();
	public List<string> sideQuest_Part2End = new List<string>();
	public List<string> sideQuest_FirstLoss = new List<string>();

	public static void Reset()
	{
		s_Instance = null;
	}

	public static TutorialData FromJson(string json)
	{
		JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
		TutorialData data = JsonConvert.DeserializeObject<TutorialData>(json, settings) ?? new TutorialData();
		if (data.steps == null)
			data.steps = new Dictionary<string, TutorialStep>();
		// A step's id defaults to its key, so the table need not repeat it.
		foreach (KeyValuePair<string, TutorialStep> pair in data.steps)
		{
			if (pair.Value != null && string.IsNullOrEmpty(pair.Value.id))
				pair.Value.id = pair.Key;
		}
		return data;
	}

	private static TutorialData Load()
	{
		TextAsset asset = null;
		try
		{
			asset = DB.DBFileHelper.TestLoadFromAB("TutorialData");
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("TutorialData: asset bundle load failed: " + e.Message);
		}
		if (asset == null)
			asset = Resources.Load<TextAsset>("TutorialData");
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			Debug.LogError("TutorialData: no TutorialData table; tutorials are skipped.");
			return new TutorialData();
		}
		return FromJson(asset.text);
	}
}

/// <summary>
/// One tutorial step; type picks what IntroTutorialManager.ExecuteStep does, and each type reads
/// only some of the fields.
/// </summary>
[System.Serializable]
public class IntroTutorialStep
{
	public string id;
	public string type;
	/// <summary>Null keeps the buttons the previous step allowed.</summary>
	public UITutorialType[] allowedUIButtons;

	public string prefab;
	public Vector3 prefabScale = Vector3.one;
	public List<string> texts;
	public float prefabTimescale = 1f;
	public List<UITutorialLabelData> labels;
	public bool blackoutAfter;

	public string specialAction;
	public float duration;
	public float nonSkipableDuration;

	public int storyGroup;
	public int storySpawnOn;
	public List<DB.StoryDB.BattleStoryEntry> story = new List<DB.StoryDB.BattleStoryEntry>();

	public string glowFocus;
	public TipArrowData tipArrowData;

	public Character character;
	public int heroPieceQuantity;

	public int mapID;
	public int battleID;
	public bool useHeroPicker;
	public int stepNumber;
}

[System.Serializable]
public class TutorialStep : IntroTutorialStep
{
}
