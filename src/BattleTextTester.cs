using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

using System;

//This is a script which will help with testing out battle text behaviour. Place this script on a canvas along side the 
//standard Devmode canvas.

//Once placed that way you would have to add whatever text family you wanted to use. Once added you click play and every tile should be ready
//to press. This is so you could quickly go down the list and see if you like look of the animation.

public class BattleTextTester : MonoBehaviour 
{
	/// <summary>
	/// Serializable so each entry can be edited as a list item in the inspector.
	/// </summary>
	[Serializable]
	public class TextTypeTester
	{
		public bool				m_ScreenScrolling;	//true = screen / false = world
		public string 			m_TextType				= "default";
		public string 			m_Text					= "test";
	}

	public Button				m_SampleButton;
	public Toggle				m_QueueToggle;
    public TextTypeTester[]     m_Testers               = new TextTypeTester[] { new TextTypeTester() };

	void Start()
	{
		foreach( var tTester in m_Testers )
		{
			// The sample button is only a template; each clone is activated and parented here, so
			// the sample itself can stay hidden.
			var tButtonObject			= Instantiate( m_SampleButton ).gameObject;
			var tButton					= tButtonObject.GetComponent<Button>();

			tButtonObject.SetActive( true );
			tButtonObject.transform.SetParent( transform, false );

			var tText					= tButton.GetComponentInChildren<Text>();
			tText.text					= tTester.m_TextType;

			// Copied into locals so each listener closure keeps its own entry's values rather than
			// reading the shared loop variable.
			var tShowText				= tTester.m_Text;
			var tTextType				= tTester.m_TextType;

			// An empty text falls back to the type name in upper case, so the button still shows
			// something readable.
			if( tTester.m_Text.Length == 0 )
			{
				tShowText				= tTextType.ToUpper();
			}

			if( tTester.m_ScreenScrolling == true )
			{
				tButton.onClick.AddListener( () => 
				{
					// Screen text is placed at the viewport centre, half of width and height.
					BattleTextManager.StartScreenText( new Vector2( 0.5f, 0.5f ), tTextType, tShowText, 0 );
				});
			}
			else
			{
				tButton.onClick.AddListener( () => 
				{
					BattleTextManager.StartWorldText( Vector3.zero, tTextType, tShowText, 0, 0, null, 1 );
				});
			}
		}
	}
}
