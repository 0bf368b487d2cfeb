/// <summary>
/// Quick-loot stamina ("kitsune" tokens, stamina type 2), kept and regenerated like StaminaManager
/// with the level's maxStamQuickLoot.
/// </summary>
public class QuickLootStaminaManager : Singleton<QuickLootStaminaManager>
{
	/// <summary>
	/// Slot passed to StaminaRegen, which keeps this value apart from other kinds of stamina.
	/// </summary>
	public const int STAMINA_TYPE = 2;
	public const float DEFAULT_REGEN_SECONDS = 600f;

	public delegate void QuickLootStaminaUpdated(float before, float after, string source);
	public static event QuickLootStaminaUpdated OnQuickLootStaminaUpdate;

	/// <summary>
	/// -1 means nothing has been reported yet. Update then takes the current value as its baseline
	/// without firing.
	/// </summary>
	float m_LastReported = -1f;

	public override void Reset()
	{
		base.Reset();
		m_LastReported = -1f;
	}

	public float GetQuickLootStaminaMax()
	{
		DB.AccountLevelObj lvl = BlitzHelper.currentUser != null ? DB.AccountLevelDB.GetAccountLevelData(BlitzHelper.currentUser.GetLevel()) : null;
		// 0 when no user is logged in or the level has no data.
		return lvl != null ? lvl.maxStamQuickLoot : 0;
	}

	public static float GetRegenSeconds()
	{
		float s = GSProperties.ByIdAsFloat("quick loot stamina regen seconds");
		// A missing or non-positive setting falls back to 600 seconds.
		return s > 0 ? s : DEFAULT_REGEN_SECONDS;
	}

	public float GetQuickLootStamina()
	{
		return StaminaRegen.Current(STAMINA_TYPE, GetQuickLootStaminaMax(), GetRegenSeconds());
	}

	public float GetSecondsUntilFull()
	{
		return StaminaRegen.SecondsUntilFull(STAMINA_TYPE, GetQuickLootStaminaMax(), GetRegenSeconds());
	}

	public void SetQuickLootStamina(float value, long timestamp, string source)
	{
		float before = GetQuickLootStamina();
		StaminaRegen.Set(STAMINA_TYPE, value, timestamp, GetQuickLootStaminaMax());
		Report(before, source);
	}

	public void UseQuickLootStamina(float amount, string source)
	{
		// Spending goes through SetQuickLootStamina with timestamp -1, so the same Report path
		// fires the event with the value from before spending.
		SetQuickLootStamina(GetQuickLootStamina() - amount, -1, source);
	}

	public void ApplyResponse(ServerObjects.ServerObj_Response resp, string source)
	{
		// A negative quickLootStamina means the reply carries no value.
		if (resp != null && resp.quickLootStamina >= 0)
			SetQuickLootStamina(resp.quickLootStamina, resp.quickLootStaminaTimestamp, source);
	}

	void Report(float before, string source)
	{
		float after = GetQuickLootStamina();
		// Recording the new value here stops Update from reporting the same change again as regen.
		m_LastReported = after;
		if (OnQuickLootStaminaUpdate != null)
			OnQuickLootStaminaUpdate(before, after, source);
	}

	void Update()
	{
		if (BlitzHelper.currentUser == null || !DBTimeHelper.initialized)
			return;
		// Polled every frame. When the computed value differs from the last reported one, the
		// change is reported with source "regen".
		float now = GetQuickLootStamina();
		if (m_LastReported < 0)
			m_LastReported = now;
		else if (now != m_LastReported)
			Report(m_LastReported, "regen");
	}
}
