// Stand-in for the Unity engine: UnityEngine.UI.Dropdown (options and value; setting the value fires onValueChanged and shows the caption).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Dropdown : Selectable {
		[Serializable]
		public class OptionData {
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
			public string text { get; set; }
			public Sprite image { get; set; }
		}
		[Serializable]
		public class OptionDataList {
			public List<OptionData> options { get; set; } = new List<OptionData>();
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] Text m_CaptionText;
		List<OptionData> m_Options = new List<OptionData>();
		int m_Value;
		DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public Image captionImage { get; set; }
		public RectTransform template { get; set; }
		public Text itemText { get; set; }
		public Image itemImage { get; set; }
		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }

		public int value {
			get { return m_Value; }
			set {
				if (m_Options.Count == 0) return;
				int v = Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (v == m_Value) return;
				m_Value = v;
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		/// <summary>
		/// Unity's Awake also deactivates the template object so the list starts hidden; here the
		/// template is left as set and only the caption is refreshed.
		/// </summary>
		protected override void Awake() { base.Awake(); RefreshShownValue(); }

		public void RefreshShownValue() {
			OptionData data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
			if (m_CaptionText != null) m_CaptionText.text = data?.text ?? "";
			if (captionImage != null) { captionImage.sprite = data?.image; captionImage.enabled = data?.image != null; }
		}
		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
		public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
		public void AddOptions(List<Sprite> options) { foreach (Sprite s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
		public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
	}
}
