/*
 * Awake gives each window background its own copy of its material, so changing one window does not
 * alter the others or the shared asset.
 */
using UnityEngine;
using UnityEngine.UI;


public class MapHeroWindows : MonoBehaviour {
    public MapHeroWindow[] m_Windows = new MapHeroWindow[0];
    public GameObject m_FourthWindowLockIcon = null;
    public Text m_FourthWindowLockText = null;

    void Awake() {
        // Clone windows material.
        foreach (MapHeroWindow window in m_Windows) {
            if (window.m_Background != null) {
                window.m_Background.material = Instantiate(window.m_Background.material);
            }
        }
    }

    void OnDestroy() {
        foreach (MapHeroWindow window in m_Windows) {
            if (window.m_Background != null) {
                // Destroys the per-window material copies made in Awake.
                Destroy(window.m_Background.material);
            }
        }
    }
}
