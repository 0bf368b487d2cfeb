using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PvE stamina (stamina type 1). The state is LocalUser.stamina[type]: amountUsed below the level's
/// maximum at the unix time elapsedTime. One point comes back every regen interval (server clock,
/// DBTimeHelper) until the maximum; a value above the maximum (bought refills) does not regen.
/// </summary>
public class StaminaManager : Singleton<StaminaManager>
{
	public const int STAMINA_TYPE = 1;
	public const float DEFAULT_REGEN_SECONDS = 300f;

	public delegate void StaminaUpdated(float before, float after, string source);
	public static event StaminaUpdated OnStaminaUpdate;

	float m_LastReported = -1f;

	public override void Reset()
	{
		base.Reset();
		m_LastReported = -1f;
	}

	public float GetStaminaMax()
	{
		DB.AccountLevelObj lvl = BlitzHelper.currentUser != null ? DB.AccountLevelDB.GetAccountLevelData(BlitzHelper.currentUser.GetLevel()) : null;
		return lvl != null ? lvl.maxStamPVE : 0;
	}

	public static float GetRegenSeconds()
	{
		float s = GSProperties.ByIdAsFloat("stamina regen seconds");
		return s > 0 ? s : DEFAULT_REGEN_SECONDS;
	}

	public float GetStamina()
	{
		return StaminaRegen.Current(STAMINA_TYPE, GetStaminaMax(), GetRegenSeconds());
	}

	public float GetSecondsUntilFullStam()
	{
		return StaminaRegen.SecondsUntilFull(STAMINA_TYPE, GetStaminaMax(), GetRegenSeconds());
	}

	/// <summary>Sets the stamina the server reports (value at timestamp; a negative timestamp means now).</summary>
	public void SetStamina(float value, long timestamp, string source)
	{
		float before = GetStamina();
		StaminaRegen.Set(STAMINA_TYPE, value, timestamp, GetStaminaMax());
		Report(before, source);
	}

	/// <summary>Spends stamina locally (the server's reply then sets the exact value).</summary>
	public void UseStamina(float amount, string source)
	{
		SetStamina(GetStamina() - amount, -1, source);
	}

	/// <summary>Applies a reply's stamina/staminaTimestamp when it carries one.</summary>
	public void ApplyResponse(ServerObjects.ServerObj_Response resp, string source)
	{
		if (resp != null && resp.stamina >= 0)
			SetStamina(resp.stamina, resp.staminaTimestamp, source);
	}

	void Report(float before, string source)
	{
		float after = GetStamina();
		m_LastReported = after;
		if (OnStaminaUpdate != null)
			OnStaminaUpdate(before, after, source);
	}

	void Update()
	{
		if (BlitzHelper.currentUser == null || !DBTimeHelper.initialized)
			return;
		float now = GetStamina();
		if (m_LastReported < 0)
			m_LastReported = now;
		else if (now != m_LastReported)
			Report(m_LastReported, "regen");
	}
}

/// <summary>Regen arithmetic shared by StaminaManager and QuickLootStaminaManager.</summary>
public static class StaminaRegen
{
	static DataUsedStamina Entry(int type)
	{
		LocalUser user = BlitzHelper.currentUser;
		if (user == null || user.stamina == null)
			return null;
		DataUsedStamina d;
		if (!user.stamina.TryGetValue(type, out d) || d == null)
			user.stamina[type] = d = new DataUsedStamina(type, 0, 0);
		return d;
	}

	static long Now()
	{
		return DBTimeHelper.GetCurrentDBTimestamp();
	}

	public static float Current(int type, float max, float regenSeconds)
	{
		DataUsedStamina d = Entry(type);
		if (d == null)
			return 0;
		float atStamp = max - d.amountUsed;
		if (atStamp >= max)
			return atStamp;
		long elapsed = System.Math.Max(0, Now() - d.elapsedTime);
		float regained = Mathf.Floor(elapsed / regenSeconds);
		return Mathf.Min(max, atStamp + regained);
	}

	public static float SecondsUntilFull(int type, float max, float regenSeconds)
	{
		DataUsedStamina d = Entry(type);
		if (d == null)
			return 0;
		float missing = max - Current(type, max, regenSeconds);
		if (missing <= 0)
			return 0;
		long elapsed = System.Math.Max(0, Now() - d.elapsedTime);
		float intoPoint = elapsed % (long)Mathf.Max(1f, regenSeconds);
		return missing * regenSeconds - intoPoint;
	}

	public static void Set(int type, float value, long timestamp, float max)
	{
		DataUsedStamina d = Entry(type);
		if (d == null)
			return;
		d.amountUsed = Mathf.RoundToInt(max - Mathf.Max(0f, value));
		d.elapsedTime = timestamp >= 0 ? timestamp : Now();
	}
}
