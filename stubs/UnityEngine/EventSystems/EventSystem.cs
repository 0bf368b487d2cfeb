// Stand-in for the Unity engine: UnityEngine.EventSystems.EventSystem (selection only; no pointer is over any UI and raycasts hit nothing).
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public class EventSystem : UIBehaviour {
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		GameObject m_CurrentSelected;
		bool m_Selecting;

		static EventSystem() { Engine.WorldReset += () => s_Systems.Clear(); }

		public static EventSystem current {
			get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
			set {
				int i = s_Systems.IndexOf(value);
				if (i < 0) return;
				s_Systems.RemoveAt(i);
				s_Systems.Insert(0, value);
			}
		}

		public bool sendNavigationEvents { get; set; } = true;
		public int pixelDragThreshold { get; set; } = 10;
		public GameObject firstSelectedGameObject { get; set; }
		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
		public bool alreadySelecting { get { return m_Selecting; } }
		/// <summary>
		/// Always true in this stub; in Unity it follows whether the application has focus.
		/// </summary>
		public bool isFocused { get { return true; } }

		protected override void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
			if (m_Selecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
			if (selected == m_CurrentSelected) return;
			m_Selecting = true;
			try {
				// Only handlers that are Behaviours and active and enabled are called here, while
				// Unity's event dispatch also calls handler components that are not Behaviours.
				if (m_CurrentSelected != null)
					foreach (IDeselectHandler h in m_CurrentSelected.GetComponents<IDeselectHandler>())
						if (h is Behaviour b && b.isActiveAndEnabled) h.OnDeselect(pointer);
				m_CurrentSelected = selected;
				if (selected != null)
					foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>())
						if (h is Behaviour b && b.isActiveAndEnabled) h.OnSelect(pointer);
			} finally { m_Selecting = false; }
		}

		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
		public override string ToString() { return "EventSystem: selected " + (m_CurrentSelected != null ? m_CurrentSelected.name : "none"); }
	}
}
