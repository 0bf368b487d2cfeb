// The inspector data of the village hub that host/Tables.cs names: its buttons and panels under the
// names the tutorial finds them by, each button gated by a UITutorialStateHandler of its type.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
	static class Hub {
		internal static Func<GameObject, object> Button(string name, UITutorialType type) {
			return owner => {
				GameObject go = Panel(name)(owner) as GameObject;
				go.AddComponent<Image>();
				Button button = go.AddComponent<Button>();
				go.AddComponent<UITutorialStateHandler>().SetUIType(type);
				return button;
			};
		}

		// A toggle of the options menu named for the AudioManager method its change calls (the prefab's
		// inspector wiring to the kept AudioManager), on as AudioManager reads the saved setting (isOn).
		internal static Entry AudioToggle(string method, Func<bool> isOn) {
			return new Entry(method, "Image", "Toggle").Set("m_IsOn", go => { go.GetComponent<Toggle>().onValueChanged.AddPersistentListener(AudioManager.Instance, method); return isOn(); });
		}

		// A placeholder under the name its prefab gives it (a name the code finds it by).
		internal static Component Named(Component part, string name) {
			part.name = name;
			return part;
		}

		internal static Func<GameObject, object> Panel(string name) {
			return owner => {
				var go = new GameObject(name, typeof(RectTransform));
				go.SetActive(false);
				go.transform.SetParent(owner.transform, false);
				go.SetActive(true);
				return go;
			};
		}
	}
}
