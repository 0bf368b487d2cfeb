/*
 * A popup whose close button fades its CanvasGroup to zero in 0.2 seconds of unscaled time and
 * then deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StatusEffectsHelpPopup : MonoBehaviour {

    public GameObject popup;
    public GameObject positiveGroup;
    public GameObject negativeGroup;
    public GameObject lightRow;
    public GameObject darkRow;
    public Button closeButton;

    void Awake() {
        closeButton.onClick.AddListener(() => Hide());
    }

    public void Hide() {
        // Needs a CanvasGroup on this same object.
        var group = GetComponent<CanvasGroup>();
        group.DOFade(0, 0.2f)
            .SetUpdate(true)
            .OnComplete(() => gameObject.SetActive(false));
    }

    void buz() {
        gameObject.SetActive(false);
    }
}
