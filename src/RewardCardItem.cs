/*
 * Holds inspector references for one reward card's animator, text, glow, hero image, canvases,
 * particles and rarity sprite, and has no methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCardItem : MonoBehaviour
{
    public Animator anim;
    public Text zoopText;
    public SpriteSwapper currentItem;
    public Image glowImage;
    public Color cardGlowColor;

    public GameObject HeroGO;
    public SpriteSwapper HeroImage;
    public Canvas canvasGlow;
    public Canvas canvasUI;

    public GameObject particles;
    public UIPulse pulse;
    public bool showParticles = false;
    public SpriteSwapper rarityImage;
}
