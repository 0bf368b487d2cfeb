// Stand-in for the Unity engine: Input (no touches, no keys; the mouse stays put unless the host clicks) and TouchScreenKeyboard.
using System;

namespace UnityEngine {
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input {
		static int s_DownFrame = -1, s_UpFrame = -1;
		static Input() { Engine.WorldReset += () => { s_DownFrame = s_UpFrame = -1; mousePosition = Vector3.zero; multiTouchEnabled = true; }; }

		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		// Not Unity: the host's left click at a screen point; the button is down during the next frame and up the frame after.
		public static void Click(Vector2 position) {
			mousePosition = new Vector3(position.x, position.y, 0f);
			s_DownFrame = Time.frameCount + 1;
			s_UpFrame = s_DownFrame + 1;
		}

		public static bool GetMouseButton(int button) { return button == 0 && Time.frameCount == s_DownFrame; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_DownFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_UpFrame; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetButton(string name) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static float GetAxis(string name) { return 0f; }
	}

	public class TouchScreenKeyboard {
		public static bool isSupported { get { return false; } }
		public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard { text = text ?? "", active = true }; }
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
	}
}
