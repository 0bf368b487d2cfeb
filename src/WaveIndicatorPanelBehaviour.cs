/*
 * Starts hidden. ShowWaveMessage sets the area name and the localized "wave n of max" text,
 * resizes both blocks to fit their text, places the area block to the left and the wave block to
 * the right, and plays the animation sequence. FightSoundEvent plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.Events;
using Core.UI;

public class WaveIndicatorPanelBehaviour : MonoBehaviour {

    // Public
    public UISizeFromText area;
    public Text areaText;
    public Text fightText;
    public UISizeFromText wave;
    public Text waveText;
    public UIAnimationSequence sequence;

    public Color fightColor;
    public Color waveColor;

    public void Awake() {
        this.gameObject.SetActive(false);
    }

    public void ShowWaveMessage(string areaName, string levelName, int waveNumber, int maxWaves) {
        // Update the text
        areaText.text = areaName;
        LocUtil.LocalizeAndAssignText(waveText, "TXT_SCRIPTS_BattleUI_Wave",
            new object[] { waveNumber, maxWaves });

        // Update the sizes based on the text
        area.SetSizeFromText();
        RectTransform areaRT = area.GetComponent<RectTransform>();
        // Moves the area block left by half its width: a width of 200 gives x -100. The wave block
        // is moved right the same way.
        areaRT.anchoredPosition = new  Vector2(-areaRT.rect.width / 2, areaRT.anchoredPosition.y);
        wave.SetSizeFromText();
        RectTransform waveRT = wave.GetComponent<RectTransform>();
        waveRT.anchoredPosition = new Vector2(waveRT.rect.width / 2, waveRT.anchoredPosition.y);

        // Play the animation
        sequence.Play();
    }

    public void FightSoundEvent() {
        // Does nothing when no AudioManager instance exists.
        if (AudioManager.Instance != null) {
            AudioManager.Instance.PlaySoundAndForget("ui_badge_fight");
        }
    }
}
