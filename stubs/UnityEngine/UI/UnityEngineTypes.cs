// Stand-in for the Unity engine: UnityEngine.RectOffset and UnityEngine.TextGenerator, which the UI stand-in needs (plain values).
namespace UnityEngine {
	[System.Serializable]
	public class RectOffset {
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		public Rect Add(Rect rect) { return new Rect(rect.x - left, rect.y - bottom, rect.width + horizontal, rect.height + vertical); }
		public Rect Remove(Rect rect) { return new Rect(rect.x + left, rect.y + bottom, rect.width - horizontal, rect.height - vertical); }
		public override string ToString() { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
	}

	// The counts of the last (estimated) text layout; Text fills it in when asked for cachedTextGenerator.
	public class TextGenerator {
		public TextGenerator() { }
		public TextGenerator(int initialCapacity) { }
		public int characterCount { get; internal set; }
		public int characterCountVisible { get; internal set; }
		public int lineCount { get; internal set; }
		public int fontSizeUsedForBestFit { get; internal set; }
		public void Invalidate() { characterCount = characterCountVisible = lineCount = 0; }
	}
}
