/*
 * On wake, immediately loads StartScene unless BlitzHelper.startSceneRan is set, in which case it
 * loads LoginScene; the text, server and port fields go unused.
 */
using UnityEngine; 
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using AssetBundles;

public class ConnectionSceneManager : MonoBehaviour 
{
	public Text connText;
	public string server = "dev-server.example";
	public int port = 9933;

    void Awake()
    {
        if (!BlitzHelper.startSceneRan)
        {
            SceneManager.LoadScene("StartScene");
        }
        else
        {
            SceneManager.LoadScene("LoginScene");
        }
    }
}
