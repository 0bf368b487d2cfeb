using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent loading screens: the big load (full screen with a progress bar and a tip) and the
/// small load (a dimmed spinner), each faded in and out over real time, plus an input blocker.
/// ShowBigLoad's callbacks both run once the big load is fully shown.
/// </summary>
public class LoadingManager : Singleton<LoadingManager> {
	public const float FADE_DURATION = 0.25f;

	[SerializeField] GameObject m_BigLoad;
	[SerializeField] CanvasGroup m_BigLoadGroup;
	[SerializeField] Image m_ProgressFill;
	[SerializeField] Text m_TxtProgress;
	[SerializeField] Text m_TxtTip;
	[SerializeField] Text m_TxtBytes;
	[SerializeField] GameObject m_SmallLoad;
	[SerializeField] CanvasGroup m_SmallLoadGroup;
	[SerializeField] GameObject m_InputBlocker;

	float m_BigAlpha, m_BigTarget;
	float m_SmallAlpha, m_SmallTarget, m_SmallMax = 1f;
	bool m_BigShown, m_SmallShown, m_InputBlocked;
	float m_Progress;
	float m_ApproachTarget = -1f, m_ApproachSpeed;
	readonly List<Action> m_OnBigShown = new List<Action>();

	/// <summary>The live instance, or null; unlike Instance it never creates one.</summary>
	public static LoadingManager Get {
		get { return FindObjectOfType<LoadingManager>(); }
	}

	public float progress {
		get { return m_Progress; }
		set {
			m_Progress = Mathf.Clamp01(value);
			m_ApproachTarget = -1f;
			UpdateBar();
		}
	}

	public bool isFading {
		get { return !Mathf.Approximately(m_BigAlpha, m_BigTarget) || !Mathf.Approximately(m_SmallAlpha, m_SmallTarget); }
	}

	public bool IsLoading() {
		return m_BigShown || m_SmallShown;
	}

	public bool IsBigLoadShown() { return m_BigShown; }
	public bool IsInputBlocked() { return m_InputBlocked; }

	void Awake() {
		if (transform.parent == null) DontDestroyOnLoad(gameObject);
		SetBigLoadActive(false);
		SetActive(m_SmallLoad, false);
		SetActive(m_InputBlocker, false);
		SetActive(m_TxtBytes != null ? m_TxtBytes.gameObject : null, false);
	}

	/// <summary>
	/// Shows the big load; progress >= 0 sets the bar, -1 keeps it. onShown, then onFadeComplete,
	/// run once the screen is fully shown (at once if it already was).
	/// </summary>
	public void ShowBigLoad(Action onShown = null, float progress = -1f, Action onFadeComplete = null) {
		if (progress >= 0f) {
			this.progress = progress;
		}
		if (!m_BigShown) {
			m_BigShown = true;
			m_BigTarget = 1f;
			SetBigLoadActive(true);
			ShowTip();
		}
		if (onShown != null) m_OnBigShown.Add(onShown);
		if (onFadeComplete != null) m_OnBigShown.Add(onFadeComplete);
		if (!isFading) RunShownCallbacks();
	}

	/// <summary>Hides the big load, at once when instant, else by fading it out.</summary>
	public void HideBigLoad(bool instant) {
		m_BigShown = false;
		m_BigTarget = 0f;
		m_ApproachTarget = -1f;
		if (instant) {
			m_BigAlpha = 0f;
			ApplyAlpha();
			SetBigLoadActive(false);
		}
		RunShownCallbacks();
	}

	public void HideBigLoad() {
		HideBigLoad(false);
	}

	/// <summary>Shows the small load, dimming the screen to the given alpha.</summary>
	public void ShowSmallLoad(float alpha) {
		m_SmallShown = true;
		m_SmallMax = Mathf.Clamp01(alpha);
		m_SmallTarget = m_SmallMax;
		SetActive(m_SmallLoad, true);
	}

	public void ShowSmallLoad() {
		ShowSmallLoad(1f);
	}

	public void HideSmallLoad() {
		m_SmallShown = false;
		m_SmallTarget = 0f;
	}

	/// <summary>Moves the bar towards target at speed (fraction per second).</summary>
	public void ApproachProgress(float target, float speed) {
		m_ApproachTarget = Mathf.Clamp01(target);
		m_ApproachSpeed = Mathf.Max(0f, speed);
	}

	/// <summary>Marks the bar as at least this far along.</summary>
	public void MarkPartialProgress(float fraction) {
		if (fraction > m_Progress) {
			progress = fraction;
		}
	}

	public void EnableInputBlocker() {
		m_InputBlocked = true;
		SetActive(m_InputBlocker, true);
	}

	public void DisableInputBlocker() {
		m_InputBlocked = false;
		SetActive(m_InputBlocker, false);
	}

	public void SetBytesTextActive(bool active) {
		if (m_TxtBytes != null) m_TxtBytes.gameObject.SetActive(active);
	}

	public void SetBytesText(string text) {
		if (m_TxtBytes != null) m_TxtBytes.text = text;
	}

	void Update() {
		float dt = Time.unscaledDeltaTime;
		float step = FADE_DURATION > 0f ? dt / FADE_DURATION : 1f;
		m_BigAlpha = Mathf.MoveTowards(m_BigAlpha, m_BigTarget, step);
		m_SmallAlpha = Mathf.MoveTowards(m_SmallAlpha, m_SmallTarget, step * Mathf.Max(m_SmallMax, 0.01f));
		ApplyAlpha();
		if (!m_BigShown && m_BigAlpha <= 0f) SetBigLoadActive(false);
		if (!m_SmallShown && m_SmallAlpha <= 0f) SetActive(m_SmallLoad, false);

		if (m_ApproachTarget >= 0f) {
			m_Progress = Mathf.MoveTowards(m_Progress, m_ApproachTarget, m_ApproachSpeed * dt);
			if (Mathf.Approximately(m_Progress, m_ApproachTarget)) m_ApproachTarget = -1f;
			UpdateBar();
		}

		if (m_BigShown && Mathf.Approximately(m_BigAlpha, 1f)) RunShownCallbacks();
	}

	void RunShownCallbacks() {
		if (m_OnBigShown.Count == 0) return;
		List<Action> now = new List<Action>(m_OnBigShown);
		m_OnBigShown.Clear();
		foreach (Action a in now) a();
	}

	void ShowTip() {
		if (m_TxtTip == null) return;
		// Tips come from a bundled table, readable only once the boot preload and login are done.
		string tip = BlitzHelper.currentUser != null ? GSLoadingTip.PickLoadingTip() : null;
		m_TxtTip.text = tip ?? string.Empty;
	}

	void ApplyAlpha() {
		if (m_BigLoadGroup != null) m_BigLoadGroup.alpha = m_BigAlpha;
		if (m_SmallLoadGroup != null) m_SmallLoadGroup.alpha = m_SmallAlpha;
	}

	void UpdateBar() {
		if (m_ProgressFill != null) m_ProgressFill.fillAmount = m_Progress;
		if (m_TxtProgress != null) m_TxtProgress.text = Mathf.RoundToInt(m_Progress * 100f) + "%";
	}

	// The bar and its texts belong to the big load and show and hide with it.
	void SetBigLoadActive(bool active) {
		SetActive(m_BigLoad, active);
		foreach (Component part in new Component[] { m_ProgressFill, m_TxtProgress, m_TxtTip })
			SetActive(part != null ? part.gameObject : null, active);
	}

	static void SetActive(GameObject go, bool active) {
		if (go != null && go.activeSelf != active) go.SetActive(active);
	}

	public override void Reset() {
		m_OnBigShown.Clear();
		m_BigShown = m_SmallShown = m_InputBlocked = false;
		m_BigAlpha = m_BigTarget = m_SmallAlpha = m_SmallTarget = 0f;
		m_Progress = 0f;
		m_ApproachTarget = -1f;
	}
}
