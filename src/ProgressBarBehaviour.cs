/*
 * Animates a horizontal bar whose fill image's right edge tracks a fraction of mMaximumFill.
 * SetCurrentFill, Fill and Drain change mCurrentFill and the optional percentage text at once.
 * They also queue the visual change as a fraction in mPercentFilled or mPercentDrained, where -1
 * means nothing is pending, and opposing pending amounts cancel each other. Each frame, Update
 * uses up at most mChangeRate of the pending fraction and shifts fillTransform.offsetMax by that
 * fraction of the empty image's width. While draining, the fill colour is blended from red to
 * green by the current fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarBehaviour : MonoBehaviour {

    public	GameObject		mFullImage;
    public	GameObject		mEmptyImage;
    public	GameObject		mProgressText;		// Optional, shows fill amount.
    /// <summary>
    /// This is a fraction of the bar animated per frame, so 0.01 covers the full width in 100
    /// frames.
    /// </summary>
    public float			mChangeRate = 0.01f;
    public bool             mSetAsFirstSibling = true;

    float				mCurrentFill;

    RectTransform		fillTransform;
    RectTransform		emptyTransform;
    RectTransform		barTransform;
    Image				fillImage;

    float				mBorderFlashTimer = -1.0f;

    /// <summary>
    /// These hold pending visual change as fractions, and any value of zero or less means none is
    /// pending.
    /// </summary>
    float				mPercentFilled = -1.0f;
    float				mPercentDrained = -1.0f;

    float				mMaximumFill = 1.0f;

    float currentFillTarget;

    public float CurrentFillTarget
    {
        get
        {
            return currentFillTarget;
        }
    }

    public bool m_AllowColorChange = true;
    /// <summary>
    /// This sets the target rather than adding to it: a current fill of 0.4 and a target of 0.7
    /// call Fill(0.3).
    /// </summary>
    public void SetCurrentFill( float amount )
    {
        currentFillTarget = amount;

        if (mCurrentFill < amount)
        {
            Fill(amount - mCurrentFill);
        }
        else if (mCurrentFill > amount)
        {
            Drain(mCurrentFill - amount);
        }
    }

    public void Fill ( float amount )
    {
        // Clamping keeps mCurrentFill at or below mMaximumFill.
        amount = Mathf.Min(mMaximumFill - mCurrentFill, amount);
        // Max covers an empty pending value of -1. With a maximum of 1, pending -1 and an amount
        // of 0.3 give max(0.3, -0.7) = 0.3, while pending 0.2 and 0.3 give 0.5.
        mPercentFilled = Mathf.Max(amount / mMaximumFill, (mPercentFilled + amount) / mMaximumFill);

        // A pending drain is netted against the new fill. Filled 0.3 against drained 0.5 leaves
        // filled -0.2 and drained 0.2, while drained 0.1 leaves filled 0.2 and drained -1.
        if (mPercentDrained > 0)
        {
            mPercentFilled -= mPercentDrained;

            mPercentDrained = mPercentFilled < 0 ? -mPercentFilled : -1.0f;
        }

        mCurrentFill += amount;

        if (mProgressText != null)
        {
            Text text = mProgressText.GetComponent<Text> ();
            // The "00" format pads to two digits, so 5% shows as "05%" and a full bar as "100%".
            text.text = string.Format("{0:00}%", (mCurrentFill / mMaximumFill) * 100.0f);
        }
    }

    public void Drain ( float amount )
    {
        // Clamping keeps mCurrentFill from going below zero; the netting below mirrors Fill.
        amount = Mathf.Min(mCurrentFill, amount);
        mPercentDrained = Mathf.Max(amount / mMaximumFill, (mPercentDrained + amount) / mMaximumFill);

        if (mPercentFilled > 0)
        {
            mPercentDrained -= mPercentFilled;

            mPercentFilled = mPercentDrained < 0 ? -mPercentDrained : -1.0f;
        }

        mCurrentFill -= amount;

        if (mProgressText != null)
        {
            Text text = mProgressText.GetComponent<Text> ();
            text.text = string.Format("{0:00}%", (mCurrentFill / mMaximumFill) * 100.0f);
        }
    }

    void Start ()
    {
        if (mSetAsFirstSibling)
        {
            // Making the bar the first sibling draws it behind its siblings.
            RectTransform trans = this.gameObject.GetComponent<RectTransform>();
            if (trans != null)
                trans.SetAsFirstSibling();
        }
    }

    void Awake ()
    {
        mCurrentFill = 0.0f;

        fillTransform = mFullImage.GetComponent<RectTransform>();
        emptyTransform = mEmptyImage.GetComponent<RectTransform>();

        // Moves the fill image's right edge left by the empty image's width plus its left offset,
        // so the bar starts visually empty to match mCurrentFill 0.
        fillTransform.offsetMax = new Vector2 ( -emptyTransform.offsetMin.x - emptyTransform.rect.width, fillTransform.offsetMax.y );
    }

    void Update () {
        // The references are fetched again if they are not cached yet.
        if (barTransform == null)
        {
            barTransform = this.GetComponent<RectTransform>();
        }

        if (fillTransform == null)
        {
            fillTransform = mFullImage.GetComponent<RectTransform>();
        }

        if (fillImage == null)
        {
            fillImage = mFullImage.GetComponent<Image>();
        }

        if (emptyTransform == null)
        {
            emptyTransform = mEmptyImage.GetComponent<RectTransform>();
        }
        // Fill is animated before drain each frame. With mChangeRate 0.01 and 0.025 pending, the
        // steps are 0.01, 0.01 and 0.005, and then the value resets to -1.
        if (mPercentFilled > 0)
        {
            float dif = mChangeRate;
            if(mPercentFilled < dif)
            {
                dif = mPercentFilled;
                mPercentFilled = -1f;
            }
            else
            {
                mPercentFilled -= dif;
            }

            // The fraction becomes pixels through the empty image's width, and the edge is clamped
            // to the empty image's right edge.
            fillTransform.offsetMax += new Vector2(dif * emptyTransform.rect.width, 0);

            if ( fillTransform.offsetMax.x > emptyTransform.offsetMax.x )
            {
                fillTransform.offsetMax = new Vector2 ( emptyTransform.offsetMax.x, fillTransform.offsetMax.y );
            }
        }
        else if (mPercentDrained > 0)
        {
            float dif = mChangeRate;
            if(mPercentDrained < dif)
            {
                dif = mPercentDrained;
                mPercentDrained = -1f;
            }
            else
            {
                mPercentDrained -= dif;
            }

            if (m_AllowColorChange)
            {
                // The colour comes from the final mCurrentFill, not the animated edge, so 0.5 of
                // maximum gives the midpoint between red and green.
                fillImage.color = Color.Lerp(Color.red, Color.green, mCurrentFill / mMaximumFill);
            }
            fillTransform.offsetMax -= new Vector2(dif * emptyTransform.rect.width, 0.0f);
        }
    }
}
