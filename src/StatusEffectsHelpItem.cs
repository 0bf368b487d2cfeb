/*
 * Holds the icon and text references for one help entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusEffectsHelpItem : MonoBehaviour {

    public SpriteSwapper icon;
    public Text title;
    public Text duration;

    void Start() {

    }

    void Update() {

    }
}
