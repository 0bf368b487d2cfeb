using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Xml.Serialization;

public class SettingsSceneManager : MonoBehaviour {

    [SerializeField]
    Canvas uiCanvas;
    
    /// <summary>
    /// Opening this scene directly sends the player through StartScene first; StartScene's own
    /// visit (the dev launcher's test battle) opens it once.
    /// </summary>
    void Awake() {
        // if app starte from settings scene
        if (!BlitzHelper.startSceneRan && !Settings.loadCustomSettingsScene) {
            // load start scene
            SceneManager.LoadScene("StartScene");            
            return;
        }
        Settings.loadCustomSettingsScene = false;

        Resources.UnloadUnusedAssets();
    }

    public void startGame() {
        SceneManager.LoadScene("ConnectionScene");
    }
    
    public void setLanguage(string langCode) {
        Settings.language = langCode;
    }

    public void testBattlePressed() {
        SceneManager.LoadScene("TestBattleSetup");
    }
}
