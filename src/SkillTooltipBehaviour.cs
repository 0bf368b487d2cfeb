/*
 * Shows a tooltip box for either a skill or a status effect, fills its texts, and plays a pop-in
 * tween that grows the box from a quarter of its scale back to its current scale. ShowSkill places
 * the box at a given x, pushed right so it stays inside the left padding. ShowEffect places it
 * relative to a source RectTransform and also sets an icon. Awake caches the CanvasGroup and left
 * padding that these methods and FadeOut use. FadeOut hides the box, and the box is also shown or
 * hidden whenever this component is enabled or disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkillToolTipBehaviour : MonoBehaviour {
    public delegate void TooltipTapped();
    /// <summary>
    /// Raised from OnPointerDown when the tooltip is pressed.
    /// </summary>
    public event TooltipTapped onTooltipTapped;
    
    public Text skillNameText;
    public Text skillDescriptionText;
    public Text skillCooldownText;
    public SpriteSwapper iconCircle;
    public SpriteSwapper icon;
	
	public RectTransform boxTransform;
    CanvasGroup canvasGroup;
	/// <summary>
	/// Left offset of the box, read once in Awake and used as the lowest allowed left edge when
	/// ShowSkill clamps.
	/// </summary>
	float leftPadding;
	
	public Color m_PositiveColor;
	public Color m_NegativeColor;
	
	public float bloopDuration = 0.2f;
    public float bloopOvershoot = 1.1f;
    public Ease bloopEase = DG.Tweening.Ease.OutBack;
	
	
	public void Awake() {
		canvasGroup = boxTransform.GetComponent<CanvasGroup> ();
		leftPadding = boxTransform.offsetMin.x;
	}
	
    public void OnPointerDown() {
        onTooltipTapped();
    }
    public void ShowSkill(Skill skill, float x) {
		boxTransform.gameObject.SetActive(true);
		float centerX = x;
		// Keeps the box's left half from crossing the padding: with leftPadding 20 and width 300
		// the smallest centre is 170, so x 100 becomes 170 while x 400 stays 400.
		if (centerX < leftPadding + boxTransform.sizeDelta.x / 2) centerX = leftPadding + boxTransform.sizeDelta.x / 2;
		boxTransform.anchoredPosition = new Vector2 (centerX, boxTransform.anchoredPosition.y);

        skillNameText.text = skill.localizedDisplayName.ToUpper();
        skillDescriptionText.text = skill.localizedDescription;

        if (skill.cooldown > 0) {
            skillCooldownText.gameObject.SetActive(true);
            LocUtil.LocalizeAndAssignText(skillCooldownText, "TXT_SCRIPTS_Skills_CooldownTurns", new object[] { skill.cooldown });
        } else {
            skillCooldownText.gameObject.SetActive(false);
        }

		canvasGroup.alpha = 1;
        // The current scale is captured before shrinking so the tween has a scale to return to.
        Vector3 targetSize = boxTransform.localScale;
        boxTransform.localScale = boxTransform.localScale * 0.25f;
		boxTransform.DOScale (targetSize, bloopDuration).SetEase(bloopEase, bloopOvershoot);
    }

    public void ShowEffect(Effect effect, RectTransform sourceRT) {
		string effectName = effect.effectType.localizedDisplayName.ToUpper ();
		// A "{0}" in the effect name is filled with the effect's property value.
		skillNameText.text = effectName.Replace("{0}", effect.property);

		string description = effect.effectType.localizedDescription;
		// When the effect comes from the caster's pet passive skill, the pet's name is put in
		// front of the description.
		if (effect.caster.character.pet != null && effect.sourceSkill.id == effect.caster.character.pet.passiveSkill.id) {
			description = effect.caster.character.pet.localizedName + " - " + description;
		}
		
		if (effect.type == EffectType.Buff || effect.type == EffectType.Debuff) {
			// Relies on every Buff or Debuff effect being a StatChangeEffect; the cast throws
			// otherwise.
			StatChangeEffect statChangeEffect = (StatChangeEffect)effect;
			// Shows the fraction as a positive percentage with at most one decimal: 0.25 gives
			// "25", and -0.1234 gives "12.3".
			description = description.Replace ("{0}", Mathf.Abs (statChangeEffect.fraction * 100).ToString ("0.#"));
        }
        skillDescriptionText.text = description;

        skillCooldownText.gameObject.SetActive(true);
        if (effect.isPermanent) {
            LocUtil.LocalizeAndAssignText(skillCooldownText, "TXT_SCRIPTS_Skills_Passive", new object[] { effect.duration });
        } else {
            LocUtil.LocalizeAndAssignText(skillCooldownText, "TXT_SCRIPTS_Skills_DurationTurns", new object[] { effect.duration });
        }
		
		boxTransform.gameObject.SetActive(true);
		// Converts the source rect's position into this object's local space, then raises it by 35
		// units.
		Vector2 anchorPosition = SwitchToRectTransform(sourceRT, GetComponent<RectTransform>());
		anchorPosition.y += 35;
		float centerX = anchorPosition.x;
		boxTransform.anchoredPosition = new Vector2 (centerX, anchorPosition.y);

		if (iconCircle != null && icon != null) {
			iconCircle.gameObject.SetActive (true);
			icon.SetSprite(effect.effectType.iconImage);
			iconCircle.myImg.color = effect.effectType.isBeneficial ? m_PositiveColor : m_NegativeColor;
		}

		// Looks for the CanvasGroup on the box or its parents and replaces the one cached in
		// Awake, so FadeOut fades this one.
		canvasGroup = boxTransform.GetComponentInParent<CanvasGroup>();
		canvasGroup.alpha = 1;
		Vector3 targetSize = boxTransform.localScale;
		boxTransform.localScale = boxTransform.localScale * 0.25f;
		// SetUpdate(true) runs the tween on unscaled time, so it still plays while Time.timeScale
		// is 0.
		boxTransform.DOScale (targetSize, bloopDuration).SetEase(bloopEase, bloopOvershoot).SetUpdate(true);
    }
	
	/// <summary>
	/// Passing a null camera makes both conversions treat screen space as the canvas's own space,
	/// as an overlay canvas does. The point is moved by the pivot-derived offset of the source
	/// rect, converted into the target rect, and then the target's pivot-derived offset is taken
	/// away.
	/// </summary>
	public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to) {
		Vector2 localPoint;
		Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
		Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
		screenP += fromPivotDerivedOffset;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);
		Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
		return localPoint - pivotDerivedOffset;
	}

    public void FadeOut() {
        // Fades out over 0.15 seconds on unscaled time, then deactivates the box; the Show methods
        // set the alpha back to 1.
        canvasGroup.DOFade(0, 0.15f)
            .SetUpdate(true)
            .OnComplete(() => {
                boxTransform.gameObject.SetActive(false);
            });
    }
	void OnEnable() {
		boxTransform.gameObject.SetActive(true);
	}
	
	void OnDisable() {
		boxTransform.gameObject.SetActive(false);
	}
	
	void bux()
    {
		boxTransform.gameObject.SetActive (false);
		
	}
}
