// Stand-in for the Unity engine: UnityEngine.UI.Text (the string and its settings as plain state; sizes estimated from the text length).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		string m_Text = "";
		TextGenerator m_Generator, m_LayoutGenerator;

		public virtual string text {
			get { return m_Text; }
			set {
				if (string.IsNullOrEmpty(value)) value = "";
				if (m_Text == value) return;
				m_Text = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; } = FontStyle.Normal;
		public float lineSpacing { get; set; } = 1f;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public bool alignByGeometry { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		/// <summary>
		/// Fixed at 1 in this stub; Unity computes it from the parent canvas's scale factor.
		/// </summary>
		public float pixelsPerUnit { get { return 1f; } }

		/// <summary>
		/// Each read lays the text out again here with the length-based estimate; Unity's cached
		/// generators are filled only when the text's mesh or layout is rebuilt, using real glyph
		/// metrics.
		/// </summary>
		public TextGenerator cachedTextGenerator { get { return Layout(m_Generator ?? (m_Generator = new TextGenerator()), true); } }
		public TextGenerator cachedTextGeneratorForLayout { get { return Layout(m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator()), false); } }

		// Widest line without wrapping, and the height of the text wrapped to the current width.
		public virtual float preferredWidth {
			get {
				float w = 0f;
				foreach (string line in VisibleText.Split('\n')) w = Math.Max(w, line.Length * CharWidth(fontSize));
				return w;
			}
		}
		public virtual float preferredHeight { get { return Lines(VisibleText, fontSize, Size.x).Count * LineHeight(fontSize); } }

		string VisibleText { get { return supportRichText ? s_Tags.Replace(m_Text, "") : m_Text; } }
		Vector2 Size { get { RectTransform rt = rectTransform; return rt != null ? rt.rect.size : Vector2.zero; } }

		static readonly Regex s_Tags = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);
		static float CharWidth(int size) { return size * 0.5f; }
		float LineHeight(int size) { return size * 1.15f * lineSpacing; }

		// Greedy wrapping at spaces (mid-word when a word is longer than a line); each entry is how many
		// characters of the string a line takes, its ending newline included.
		static List<int> Lines(string s, int size, float width) {
			var lines = new List<int>();
			int perLine = width > 0f ? Math.Max(1, (int)(width / CharWidth(size))) : int.MaxValue;
			string[] paras = s.Split('\n');
			for (int p = 0; p < paras.Length; p++) {
				string rest = paras[p];
				while (rest.Length > perLine) {
					int cut = rest.LastIndexOf(' ', perLine);
					cut = cut <= 0 ? perLine : cut + 1;
					lines.Add(cut);
					rest = rest.Substring(cut);
				}
				lines.Add(rest.Length + (p < paras.Length - 1 ? 1 : 0));
			}
			return lines;
		}

		TextGenerator Layout(TextGenerator g, bool truncate) {
			string s = VisibleText;
			Vector2 size = Size;
			int fs = fontSize;
			List<int> lines = Lines(s, fs, size.x);
			if (resizeTextForBestFit && size.y > 0f) {
				for (fs = resizeTextMaxSize; fs > resizeTextMinSize; fs--) {
					lines = Lines(s, fs, size.x);
					if (lines.Count * LineHeight(fs) <= size.y) break;
				}
				lines = Lines(s, fs, size.x);
			}
			int shown = lines.Count;
			if (truncate && size.y > 0f) shown = Math.Min(lines.Count, (int)(size.y / LineHeight(fs)));
			int visible = 0;
			for (int i = 0; i < shown; i++) visible += lines[i];
			g.characterCount = s.Length;
			g.characterCountVisible = Math.Min(visible, s.Length);
			g.lineCount = shown;
			g.fontSizeUsedForBestFit = fs;
			return g;
		}
	}
}
