/*
 * Holds the intro tutorial's overlay widgets and the small behaviors they need: a focus gradient
 * placed by RectTransform settings, a black cover faded by a coroutine, a pressed flag for the
 * overlay button, and a click whitelist. While SetAllowedButtons is in effect, an input blocker
 * takes raycasts, and Update passes each left click to any UITutorialStateHandler under the
 * pointer whose type is on the list. ClearUITutorialRequiredTarget lifts the whitelist. ButtonMap
 * and ButtonBack run the SpecialActionComplete callback and then hide their own prompt.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IntroTutorialOverlay : MonoBehaviour
{
    public Button skipButton;
    public Image blackCover;
    public Spine.Unity.SkeletonGraphic glowFocusSkeleton;
    public UITutorialLabel labelPrefab;

    public GameObject specialActionKey;
    public GameObject specialActionKey2;
    public GameObject specialActionMap;
    public GameObject specialActionBack;
    public GameObject specialActionDefeatPotions;
    public GameObject specialActionPropertyWheel;
    public GameObject specialActionPropertyDialog;
    public GameObject specialActionSlot4UnlockAnim;
    public GameObject specialActionPropertyDialog_Strong;
    public GameObject specialActionPropertyDialog_Weak;
    public RectTransform keyTarget;
    public GameObject keyDemoAnimation;
    public GameObject tapToAttack;
    public ZoopAnimation zoopAnim;
    public GameObject potion;
    public GameObject SelectEnemiesArrows;
    public RectTransform arrowGeneral;
    public RectTransform arrowParent;
    public RectTransform arrowGeneralTextBox;
    public Text arrowGeneralText;

    public GameObject dragHero_Map;
    public GameObject dragHero_SideQuest;

    [SerializeField]
    GameObject focusGradient;
    [SerializeField]
    GameObject focusGradientTextContainer;
    [SerializeField]
    Text txtFocusGradient;

    public Button overlayButton;
    /// <summary>
    /// Set to true by ButtonOverlayPressed; nothing in this class sets it back to false.
    /// </summary>
    public bool overlayButtonPressed = false;

    float keyAnimationTimer = Mathf.Infinity;
    Vector3 droppedKeyPosition = Vector3.zero;

    public delegate void OnSpecialActionComplete();
    public OnSpecialActionComplete SpecialActionComplete;

    [SerializeField]
    private UnityEngine.UI.Image tutorialInputBlocker;

    /// <summary>
    /// Null means no whitelist, and Update then forwards nothing; otherwise it lists the UI types
    /// whose handlers receive forwarded clicks.
    /// </summary>
    private UITutorialType[] allowedButtons;
    private bool wasDraggingKey = false;

    public ZoopAnimation zoopTapToAttack;
    public ZoopAnimation zoopUseAoe;
    public Text zoopUseAoeTextHead;
    public Text zoopUseAoeTextBody;
    public ZoopAnimation zoopDefeatPotions;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Forwarding runs only while a whitelist is set, which is also when the input blocker
            // takes raycasts.
            if (allowedButtons != null)
            {
                UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                // -1 is the pointer id Unity's event system uses for the left mouse button.
                pointer.pointerId = -1;
                pointer.position = Input.mousePosition;

                System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> results = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
                if (pointer != null && UnityEngine.EventSystems.EventSystem.current != null)
                {
                    // RaycastAll returns every hit under the pointer, not only the topmost one, so
                    // handlers beneath the blocker are still found.
                    UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, results);
                    if (results.Count > 0)
                    {
                        foreach (UnityEngine.EventSystems.RaycastResult result in results)
                        {
                            if (result.gameObject.GetComponent<UITutorialStateHandler>() != null)
                            {
                                UITutorialStateHandler handler = result.gameObject.GetComponent<UITutorialStateHandler>();
                                // A handler is invoked once per matching entry, so a type listed
                                // twice in allowedButtons gets two clicks.
                                foreach (UITutorialType uiType in allowedButtons)
                                {
                                    if (handler.MyUIType == uiType)
                                    {
                                        handler.InvokeClickTargetButton();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null text hides the caption box and keeps the old caption; any other text shows the box
    /// and replaces the caption.
    /// </summary>
    public void Focus(Vector2 anchorPosition, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector3 scale, string text = null)
    {
        focusGradient.SetActive(true);
        focusGradientTextContainer.SetActive(text != null);
        if (text != null)
            txtFocusGradient.text = text;

        RectTransform rect = focusGradient.GetComponent<RectTransform>();
        rect.anchorMin = anchorMin;
        rect.anchorMax = anchorMax;
        rect.pivot = pivot;
        rect.anchoredPosition = anchorPosition;
        rect.localScale = scale;
    }

    public void HideFocus()
    {
        focusGradient.SetActive(false);
    }

    public void SetAllowedButtons(UITutorialType[] uiTypes)
    {
        // Activates the blocker and makes it catch raycasts; the whitelist it pairs with is what
        // Update uses to decide which clicks still get through.
        tutorialInputBlocker.gameObject.SetActive(true);
        allowedButtons = uiTypes;
        tutorialInputBlocker.raycastTarget = true;
    }

    public void ClearUITutorialRequiredTarget()
    {
        // Turns raycasts off but leaves the blocker object active.
        allowedButtons = null;
        tutorialInputBlocker.raycastTarget = false;
    }

    /// <summary>
    /// The parent dialog is shown whenever at least one of the strong or weak parts is shown, and
    /// each part follows its own flag.
    /// </summary>
    public void ShowSpecialActionPropertyDialog(bool showStrong, bool showWeak)
    {
        if (!showStrong && !showWeak)
        {
            specialActionPropertyDialog.SetActive(false);
        }
        else
        {
            specialActionPropertyDialog.SetActive(true);
        }
        specialActionPropertyDialog_Strong.SetActive(showStrong);
        specialActionPropertyDialog_Weak.SetActive(showWeak);
    }

    public void SetOverlayBlack()
    {
        blackCover.color = new Color(blackCover.color.r, blackCover.color.g, blackCover.color.b, 1f);
    }

    /// <summary>
    /// Moves the cover's alpha linearly from its current value to alpha over duration seconds of
    /// Time.time, one step per frame. For example, going from 1 to 0 over 2 s gives 1 + (0.5 / 2) ×
    /// -1 = 0.75 after 0.5 s. A left click ends the fade early, and the target alpha is written at
    /// the end either way.
    /// </summary>
    public IEnumerator FadeOverlay(float alpha, float duration)
    {
        Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!!!!! [INTRO FADING OVERLAY]: currentAlpha: " + blackCover.color.a + " targetAlpha: " + alpha + " duration: " + duration);

        //If it's already the target alpha, don't bother.
        if (alpha == blackCover.color.a)
        {
            yield break;
        }

        float time = Time.time;
        Color c = blackCover.color;
        float startAlpha = blackCover.color.a;
        float alphaChange = alpha - startAlpha;

        // The click test runs before each step, so a click on the frame the coroutine starts goes
        // straight to the final alpha.
        while (!Input.GetMouseButtonDown(0))
        {
            float elapsed = Time.time - time;
            c.a = startAlpha + (elapsed / duration) * alphaChange;
            blackCover.color = c;

            // The break comes after the write, so the last step can overshoot a little; the
            // assignment after the loop snaps the alpha to the exact target.
            if (elapsed >= duration)
                break;

            yield return null;
        }

        c = blackCover.color;
        c.a = alpha;
        blackCover.color = c;
    }

    public void ButtonOverlayPressed()
    {
        overlayButtonPressed = true;
    }

    /// <summary>
    /// The callback runs before the map prompt is hidden.
    /// </summary>
    public void ButtonMap()
    {
        if (SpecialActionComplete != null)
        {
            SpecialActionComplete();
        }

        specialActionMap.SetActive(false);
    }

    public void ButtonBack()
    {
        if (SpecialActionComplete != null)
        {
            SpecialActionComplete();
        }

        specialActionBack.SetActive(false);
    }
}
