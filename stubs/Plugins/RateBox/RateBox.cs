// Stand-in for the RateBox plug-in (PaperPlaneTools.RateBox; its RateBoxSettings stays in src): no
// dialog is shown; each Show is recorded in RateBox.Recorded.
using System.Collections.Generic;

namespace PaperPlaneTools {
	public class RateBox {
		public static readonly List<string> Recorded = new List<string>();
		static RateBox s_Instance;

		static RateBox() {
			UnityEngine.Engine.WorldReset += () => { Recorded.Clear(); s_Instance = null; };
		}

		public static RateBox Instance { get { if (s_Instance == null) s_Instance = new RateBox(); return s_Instance; } }

		public void Show(string title, string message, string rateButton, string postponeButton) {
			Recorded.Add("Show " + title + " | " + message + " | " + rateButton + " | " + postponeButton);
		}
	}
}
