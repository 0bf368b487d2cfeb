// Stand-in for the Unity engine: UnityEngine.UI.InputField (text with validation and limit; setting it fires onValueChanged, ending an edit fires onEndEdit).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class InputField : Selectable, ISubmitHandler {
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] Text m_TextComponent;
		string m_Text = "";
		string m_OriginalText = "";
		ContentType m_ContentType = ContentType.Standard;
		int m_CaretPosition, m_SelectPosition;
		bool m_AllowInput;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get; set; }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public OnValidateInput onValidateInput { get; set; }
		public int characterLimit { get; set; }
		public CharacterValidation characterValidation { get; set; } = CharacterValidation.None;
		public LineType lineType { get; set; } = LineType.SingleLine;
		public InputType inputType { get; set; } = InputType.Standard;
		public bool multiLine { get { return lineType != LineType.SingleLine; } }
		public char asteriskChar { get; set; } = '*';
		public bool readOnly { get; set; }
		public bool onFocusSelectAll { get; set; } = true;
		public bool shouldActivateOnSelect { get; set; } = true;
		/// <summary>
		/// Never set to true in this stub, which handles no key presses, so ending an edit never
		/// brings back the text from before it; in Unity, Escape sets it and the old text is
		/// restored.
		/// </summary>
		public bool wasCanceled { get; private set; }
		public bool isFocused { get { return m_AllowInput; } }
		public int caretPosition { get { return m_SelectPosition; } set { m_CaretPosition = m_SelectPosition = Clamp(value); } }
		public int selectionAnchorPosition { get { return m_CaretPosition; } set { m_CaretPosition = Clamp(value); } }
		public int selectionFocusPosition { get { return m_SelectPosition; } set { m_SelectPosition = Clamp(value); } }
		int Clamp(int pos) { return Math.Max(0, Math.Min(pos, m_Text.Length)); }

		public ContentType contentType {
			get { return m_ContentType; }
			set {
				m_ContentType = value;
				switch (value) {
					case ContentType.Standard: inputType = InputType.Standard; characterValidation = CharacterValidation.None; break;
					case ContentType.Autocorrected: inputType = InputType.AutoCorrect; characterValidation = CharacterValidation.None; break;
					case ContentType.IntegerNumber: Single(InputType.Standard, CharacterValidation.Integer); break;
					case ContentType.DecimalNumber: Single(InputType.Standard, CharacterValidation.Decimal); break;
					case ContentType.Alphanumeric: Single(InputType.Standard, CharacterValidation.Alphanumeric); break;
					case ContentType.Name: Single(InputType.Standard, CharacterValidation.Name); break;
					case ContentType.EmailAddress: Single(InputType.Standard, CharacterValidation.EmailAddress); break;
					case ContentType.Password: Single(InputType.Password, CharacterValidation.None); break;
					case ContentType.Pin: Single(InputType.Password, CharacterValidation.Integer); break;
				}
			}
		}
		void Single(InputType input, CharacterValidation validation) { lineType = LineType.SingleLine; inputType = input; characterValidation = validation; }

		// Each character goes through onValidateInput (or the content type's validation) and the character limit.
		public string text {
			get { return m_Text; }
			set {
				string v = (value ?? "").Replace("\0", "");
				if (lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\t", "");
				if (onValidateInput != null || characterValidation != CharacterValidation.None) {
					string kept = "";
					int n = characterLimit > 0 ? Math.Min(characterLimit, v.Length) : v.Length;
					for (int i = 0; i < n; i++) {
						char c = onValidateInput != null ? onValidateInput(kept, kept.Length, v[i]) : Validate(kept, kept.Length, v[i]);
						if (c != '\0') kept += c;
					}
					v = kept;
				} else if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_Text) return;
				m_Text = v;
				// Unity leaves the caret where it was and pulls it back only when it lies past the
				// new end; this stub always moves caret and selection to the end of the text.
				m_CaretPosition = m_SelectPosition = v.Length;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		protected char Validate(string text, int pos, char ch) {
			switch (characterValidation) {
				case CharacterValidation.Integer:
					if (char.IsDigit(ch) && ch < 128) return ch;
					return ch == '-' && pos == 0 && !text.Contains("-") ? ch : '\0';
				case CharacterValidation.Decimal:
					if (char.IsDigit(ch) && ch < 128) return ch;
					if (ch == '.' && !text.Contains(".")) return ch;
					return ch == '-' && pos == 0 && !text.Contains("-") ? ch : '\0';
				case CharacterValidation.Alphanumeric:
					return ch < 128 && char.IsLetterOrDigit(ch) ? ch : '\0';
				case CharacterValidation.Name:
					if (char.IsLetter(ch)) return pos == 0 || text[pos - 1] == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
					if (ch == ' ' && pos > 0 && text[pos - 1] != ' ') return ch;
					return ch == '\'' && !text.Contains("'") && pos > 0 && text[pos - 1] != ' ' ? ch : '\0';
				case CharacterValidation.EmailAddress:
					if (ch < 128 && char.IsLetterOrDigit(ch)) return ch;
					if (ch == '@' && !text.Contains("@")) return ch;
					if ("!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0) return ch;
					return ch == '.' && pos > 0 && text[pos - 1] != '.' ? ch : '\0';
			}
			return ch;
		}

		void UpdateLabel() {
			if (m_TextComponent != null) m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
			if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
		}
		public void ForceLabelUpdate() { UpdateLabel(); }

		protected override void OnEnable() { UpdateLabel(); }
		protected override void OnDisable() { DeactivateInputField(); }

		// Focus is taken at once (Unity waits for the next frame); the field becomes the selected object.
		public void ActivateInputField() {
			if (m_TextComponent == null || !IsActive() || !IsInteractable() || m_AllowInput) return;
			m_AllowInput = true;
			m_OriginalText = m_Text;
			wasCanceled = false;
			if (onFocusSelectAll) SelectAll(); else MoveTextEnd(false);
			EventSystem es = EventSystem.current;
			if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
		}
		public void DeactivateInputField() {
			if (!m_AllowInput) return;
			m_AllowInput = false;
			// Unity restores the text and resets the caret only when a text component is set and
			// the field is interactable; here both happen regardless, and onEndEdit fires in
			// either case.
			if (wasCanceled) text = m_OriginalText;
			m_CaretPosition = m_SelectPosition = 0;
			m_OnEndEdit.Invoke(m_Text);
		}

		protected void SelectAll() { m_CaretPosition = 0; m_SelectPosition = m_Text.Length; }
		public void MoveTextEnd(bool shift) { m_SelectPosition = m_Text.Length; if (!shift) m_CaretPosition = m_SelectPosition; }
		public void MoveTextStart(bool shift) { m_SelectPosition = 0; if (!shift) m_CaretPosition = 0; }

		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); if (shouldActivateOnSelect) ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
		public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !isFocused) ActivateInputField(); }
	}
}
