using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlaySFXButton : MonoBehaviour {
	
	public AudioManager.ButtonType buttonType;
	public string description;
	
	private Button m_Button;
	private Core.UI.ButtonBehaviour m_ButtonBehaviour;

	// Use this for initialization
	void Start () {
		FindAndHookButton();
	}
		
	/// <summary>
	/// Called when the button is pressed.
	/// </summary>
	void ButtonPressedHook() {
		PlaySound();
	}

	void PlaySound() {
		// NONE lets the component sit on a button without making any sound.
		if ( buttonType != AudioManager.ButtonType.NONE ) {
			Singleton<AudioManager>.Instance.PlayButtonSound(buttonType);
		}
	}
	
	/// <summary>
	/// Finds the Button on this object and hooks its click event, and caches the ButtonBehaviour component.
	/// </summary>
	void FindAndHookButton() {
		// A click listener is added only when this object has a Button; without one, nothing ever
		// plays.
		if (GetComponent<Button>() != null) { 
			
			m_Button = GetComponent<Button>();
			m_Button.onClick.AddListener(() => { ButtonPressedHook();});
		}
		
		if (GetComponent<Core.UI.ButtonBehaviour>() != null) { 
			m_ButtonBehaviour = GetComponent<Core.UI.ButtonBehaviour>();
		}		
	}
}
