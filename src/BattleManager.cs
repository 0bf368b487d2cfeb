using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ServerObjects;

/// <summary>
/// Runs a battle in the Battle scene from BattleInitData: spawns the heroes and each wave, takes
/// turns in speed order (the player picks skill and target on a hero's turn unless auto battle is
/// on), applies skills through EffectProcessor and raises onBattleOver when a side is wiped out.
/// The animation side (ActionController sequences, boss intros, camera rails) is left out: a turn
/// applies its effects at once and waits a short fixed time.
/// </summary>
public class BattleManager : MonoBehaviour
{
	public enum BattleState
	{
		INIT,
		WAVE_START,
		PLAYER_SKILL_SELECTION,
		ENEMY_TURN,
		EXECUTING,
		BATTLE_OVER
	}

	public delegate void battleOver(bool playerWin, List<BattleCharacter> defeatedEnemies);
	public static event battleOver onBattleOver;
	public delegate void characterTapped(BattleCharacter battleCharacter);
	public static event characterTapped onCharacterTapped;

	public class CharacterManager
	{
		public Dictionary<int, BattleCharacter> heroes = new Dictionary<int, BattleCharacter>();
		public Dictionary<int, BattleCharacter> enemies = new Dictionary<int, BattleCharacter>();

		public IEnumerable<BattleCharacter> GetTeam(bool heroTeam) { return heroTeam ? heroes.Values : enemies.Values; }
		public IEnumerable<BattleCharacter> GetAll() { return heroes.Values.Concat(enemies.Values); }

		/// <summary>Team 1 = heroes, team 2 = enemies.</summary>
		public List<Character> getChars(int team)
		{
			return GetTeam(team == 1).Select(x => x.character).ToList();
		}
	}

	public class SkillManager
	{
		public BattleCharacter m_TargetedCharacter;
	}

	public const float TURN_DELAY = 0.5f;

	static BattleManager s_Instance;
	static BattleState s_State = BattleState.INIT;

	public CharacterManager characterManager = new CharacterManager();
	public CharTurnManager characterTurnManager = new CharTurnManager();
	public SkillManager skillManager = new SkillManager();
	public RailManager map;
	public int currentGroup;
	public bool isHeroesTurn;
	public bool delayStart;
	public bool isTutorialBattle;
	// The tutorial blocks the taps on characters in its battle.
	bool TapsBlocked { get { return isTutorialBattle && IntroTutorialManager.blockCharacterSelection; } }

	readonly List<BattleCharacter> m_DefeatedEnemies = new List<BattleCharacter>();
	BattleCharacter m_ChosenTarget;

	public static BattleManager Instance() { return s_Instance; }

	public static BattleState GetCurrentState() { return s_State; }

	/// <summary>Puts what the server granted for a won battle into the result data the screens read.</summary>
	public static void RewardsReceived(ServerObj_Response resp, bool win)
	{
		if (resp == null || !win) return;
		if (resp.curAdded != null) BattleOverData.currencyGained = resp.curAdded;
		BattleInitData.lastBattleWon = true;
	}

	void Awake()
	{
		s_Instance = this;
		s_State = BattleState.INIT;
	}

	void OnDestroy()
	{
		if (s_Instance == this) s_Instance = null;
	}

	IEnumerator Start()
	{
		yield return null;
		if (map == null) map = FindObjectOfType<RailManager>();
		if (map == null) map = LoadMap(BattleInitData.mapID);
		if (BattleInitData.heroes == null || BattleInitData.enemies == null)
		{
			Debug.LogError("BattleManager: no battle data.");
			yield break;
		}
		for (int i = 0; i < BattleInitData.heroes.Length; i++)
		{
			if (BattleInitData.heroes[i] == null) continue;
			characterManager.heroes[i] = Spawn(BattleInitData.heroes[i], true, i);
		}
		while (delayStart) yield return null;

		for (currentGroup = 0; currentGroup < BattleInitData.enemies.Count; currentGroup++)
		{
			s_State = BattleState.WAVE_START;
			SpawnWave(BattleInitData.enemies[currentGroup]);
			yield return StartCoroutine(PlayStory(DB.StoryDB.storyType.battleBefore));
			BattleUIManager ui = BattleUIManager.Instance();
			if (ui != null)
			{
				ui.updateProgressText(currentGroup);
				yield return StartCoroutine(ui.ShowWaveIndicator(BattleInitData.areaName, BattleInitData.levelName, currentGroup + 1, BattleInitData.enemies.Count));
			}
			characterTurnManager.Clear();
			while (HeroesAlive() && EnemiesAlive())
			{
				BattleCharacter actor = characterTurnManager.NextTurn(characterManager.GetAll().ToList());
				if (actor == null) break;
				yield return StartCoroutine(Turn(actor));
				m_DefeatedEnemies.AddRange(characterManager.enemies.Values.Where(e => e.isDead && !m_DefeatedEnemies.Contains(e)));
				yield return new WaitForSeconds(TURN_DELAY);
			}
			if (!HeroesAlive())
			{
				EndBattle(false);
				yield break;
			}
			yield return StartCoroutine(PlayStory(DB.StoryDB.storyType.battleAfter));
		}
		EndBattle(true);
	}

	/// <summary>The story StoryDB has for this battle's wave (its BattleDB group) before or after it, until closed.</summary>
	IEnumerator PlayStory(DB.StoryDB.storyType when)
	{
		int battleID = BattleInitData.GetBattleID(), group = currentGroup + 1;
		if (!DB.StoryDB.BattleWaveHasPreCutscene(battleID, group, (int)when)) yield break;
		bool closed = false;
		PopupManager.Instance().NewStoryPopup(DB.StoryDB.GetStoryEntry(battleID, group, (int)when), () => closed = true);
		while (!closed) yield return null;
	}

	/// <summary>The battle map of MapDB (its prefab's RailManager); a plain one when the map is unknown.</summary>
	static RailManager LoadMap(int mapID)
	{
		DB.MapDB.MapItem item;
		GameObject prefab = DB.MapDB.getAllMaps() != null && DB.MapDB.getAllMaps().TryGetValue(mapID, out item) ? Singleton<ABM>.Instance.loadAsset<GameObject>(item.assetName) : null;
		GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("Map");
		RailManager rail = go.GetComponent<RailManager>() ?? go.AddComponent<RailManager>();
		rail.m_MapID = mapID;
		return rail;
	}

	BattleCharacter Spawn(Character c, bool heroTeam, int index)
	{
		var go = new GameObject((heroTeam ? "Hero_" : "Enemy_") + index + "_" + c.classID);
		go.transform.SetParent(transform, false);
		go.transform.position = new Vector3(heroTeam ? -3f : 3f, 0f, index * 2f);
		BattleChar model = go.AddComponent<BattleChar>();
		if (!heroTeam) model.flip();
		BattleCharacter bc = go.AddComponent<BattleCharacter>();
		bc.battleChar = model;
		bc.Setup(c, heroTeam, index);
		c.hp = c.maxHP;
		if (heroTeam) map.AddMember(go.transform, index);
		else if (c.isBoss) map.AddBoss(go.transform, index);
		return bc;
	}

	void SpawnWave(Character[] wave)
	{
		foreach (BattleCharacter old in characterManager.enemies.Values)
		{
			if (old != null) Destroy(old.gameObject);
		}
		characterManager.enemies.Clear();
		for (int i = 0; i < wave.Length; i++)
		{
			if (wave[i] == null) continue;
			characterManager.enemies[i] = Spawn(wave[i], false, i);
		}
		if (wave.Any(e => e != null && e.isBoss)) map.SetupBossIntro();
	}

	bool HeroesAlive() { return characterManager.heroes.Values.Any(x => !x.isDead); }
	bool EnemiesAlive() { return characterManager.enemies.Values.Any(x => !x.isDead); }

	public IEnumerable<BattleCharacter> GetEnemyTeam() { return characterManager.enemies.Values; }

	static bool Usable(Skill s) { return s != null && !s.isLocked && s.currentCooldown <= 0 && s.isEnabled; }

	/// <summary>
	/// One turn: cooldowns count down, damage and healing over time land, a frozen or tangled
	/// character loses the turn, a charged skill is released; otherwise the player picks skill and
	/// target (unless auto battle is or gets switched on) or the AI does. Durations count down at
	/// the end.
	/// </summary>
	IEnumerator Turn(BattleCharacter actor)
	{
		isHeroesTurn = actor.isHeroTeam;
		actor.TickCooldowns();
		EffectProcessor.StartTurn(actor);
		if (!actor.isDead && !EffectProcessor.SkipsTurn(actor))
		{
			BattleUIManager ui = BattleUIManager.Instance();
			Skill skill = null;
			BattleCharacter target = null;
			ChargeUpEffect charge = (ChargeUpEffect)actor.statusEffects.FirstOrDefault(e => e is ChargeUpEffect);
			if (charge != null)
			{
				actor.statusEffects.Remove(charge);
				skill = charge.chargeUpSkill;
				skill.isChargeUpHit = true;
				target = charge.applyTo;
				if (target == null || target.isDead) target = RandomTarget(actor, skill);
			}
			else if (actor.isHeroTeam && !menu_BattleOptions.IsAutoBattle() && ui != null)
			{
				m_ChosenTarget = null;
				skillManager.m_TargetedCharacter = null;
				actor.selectedSkill = null;
				s_State = BattleState.PLAYER_SKILL_SELECTION;
				ui.initSkillMenu(actor.activeSkills, actor.character);
				ui.bottomPanel.battleCharacter = actor;
				ui.showBottomBar();
				int first = actor.activeSkills.FindIndex(Usable);
				if (first >= 0) ui.tutorialSkillSelect(first);
				// In a tutorial battle the heroes' turns play themselves while the tutorial blocks the taps on characters.
				while (m_ChosenTarget == null && !menu_BattleOptions.IsAutoBattle() && !TapsBlocked) yield return null;
				skill = actor.selectedSkill;
				target = m_ChosenTarget;
				// Taps on characters blocked by the tutorial leave the selected skill to a target of its own.
				if (target == null && Usable(skill) && TapsBlocked) target = RandomTarget(actor, skill);
			}
			if (target == null)
			{
				s_State = BattleState.ENEMY_TURN;
				ChooseAction(actor, out skill, out target);
			}
			if (skill != null && target != null)
			{
				s_State = BattleState.EXECUTING;
				if (ui != null)
				{
					ui.hideSkillMenu();
					ui.ShowSkillActivation(skill);
				}
				Execute(actor, skill, target);
			}
		}
		actor.TickStatusEffects();
	}

	static BattleCharacter RandomTarget(BattleCharacter actor, Skill skill)
	{
		List<BattleCharacter> targets = SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(actor, skill));
		return targets.Count == 0 ? null : targets[Random.Range(0, targets.Count)];
	}

	/// <summary>AI: a usable skill (in order when useSkillsInSequence, else at random) on a random valid target.</summary>
	void ChooseAction(BattleCharacter actor, out Skill skill, out BattleCharacter target)
	{
		skill = null;
		target = null;
		List<Skill> usable = actor.activeSkills.Where(s => Usable(s) && (actor.isHeroTeam || s.aiUsable) && RandomTarget(actor, s) != null).ToList();
		if (usable.Count == 0) return;
		skill = actor.character.useSkillsInSequence ? usable[0] : usable[Random.Range(0, usable.Count)];
		target = RandomTarget(actor, skill);
		actor.selectedSkill = skill;
	}

	/// <summary>
	/// The skill and each skill of its sequence hit the target (every possible target when it has
	/// more than one); its caster effects land once; it goes on cooldown.
	/// </summary>
	void Execute(BattleCharacter actor, Skill skill, BattleCharacter target)
	{
		foreach (Skill s in skill.sequence)
		{
			List<BattleCharacter> targets = s.numTargets == 1 ? new List<BattleCharacter> { target }
				: SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(actor, s));
			foreach (BattleCharacter t in targets)
			{
				new EffectProcessor(s.SpawnEffects(actor, t)).Process();
			}
			List<Effect> casterEffects = s.SpawnCasterEffects(actor, target);
			if (casterEffects != null) new EffectProcessor(casterEffects).Process();
		}
		skill.currentCooldown = skill.cooldown;
	}

	/// <summary>Valid targets for the active character's skill (the UI marks them).</summary>
	public List<BattleCharacter> setupTargetIndicators(Character character, Skill skill)
	{
		BattleCharacter caster = character.battleCharacter ?? characterTurnManager.activeCharacter;
		return SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(caster, skill));
	}

	/// <summary>A tap on a character: on the player's turn a valid target confirms the selected skill.</summary>
	public void charClicked(BattleCharacter battleCharacter)
	{
		if (onCharacterTapped != null) onCharacterTapped(battleCharacter);
		if (s_State != BattleState.PLAYER_SKILL_SELECTION || battleCharacter == null) return;
		BattleCharacter actor = characterTurnManager.activeCharacter;
		if (actor == null || actor.selectedSkill == null) return;
		List<BattleCharacter> targets = setupTargetIndicators(actor.character, actor.selectedSkill);
		if (!targets.Contains(battleCharacter))
		{
			if (BattleUIManager.Instance() != null)
				BattleUIManager.Instance().ShowCombatInfoError(I2.Loc.ScriptLocalization.TXT_SCRIPTS_CombatInfo_NoPossibleTargets);
			return;
		}
		skillManager.m_TargetedCharacter = battleCharacter;
		m_ChosenTarget = battleCharacter;
	}

	void EndBattle(bool win)
	{
		s_State = BattleState.BATTLE_OVER;
		isHeroesTurn = false;
		BattleInitData.lastBattleWon = win;
		if (onBattleOver != null) onBattleOver(win, new List<BattleCharacter>(m_DefeatedEnemies));
	}
}
