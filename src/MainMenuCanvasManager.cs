using System;
using UnityEngine;

/// <summary>
/// The main menu canvas: its buttons raise the events its scene manager listens to.
/// </summary>
public class MainMenuCanvasManager : MonoBehaviour {
	public event Action findMatchEvent;
	public event Action quitEvent;

	public void ButtonFindMatch() {
		if (findMatchEvent != null) findMatchEvent();
	}

	public void ButtonQuit() {
		if (quitEvent != null) quitEvent();
	}
}
