/*
 * Counts a currency display up from a base amount toward base plus a reward. Init sets the base
 * and the reward. Each UpdateCurrency call turns a progress value into the share of the reward
 * shown so far and spawns tick and finishing effects. Update redraws both labels every frame from
 * that share.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;


public class RewardCurrency : MonoBehaviour {

    public GameObject m_TickEffectPrefab;
    public GameObject m_FinishedEffectPrefab;

    public RectTransform m_EffectsLocator;
    public int m_CurrencyPerEffect = 100;
    public int m_Type;
    public Text m_BaseCurrency;
    public Text m_AddCurrency;

    /// <summary>
    /// Base amount, reward amount, reward share shown so far, and the amount gained since the last
    /// tick effect.
    /// </summary>
    long mCurrency;
    long mNewCurrency;
    long mDeltaCurrency;
    long mAccum;

    void Update()
    {
        m_BaseCurrency.text = (mCurrency+mDeltaCurrency).ToString();
        if (mNewCurrency - mDeltaCurrency < 1)
        {
            m_AddCurrency.gameObject.SetActive(false);
        }
        else
        {
            m_AddCurrency.gameObject.SetActive(true);
            m_AddCurrency.text = "+" + (mNewCurrency - mDeltaCurrency);
        }
    }

    public void UpdateCurrency(float delta)
    {
        // Scaling by 1.2 before clamping completes the count at about 0.83 progress. Example:
        // reward 500 at delta 0.5 gives 0.6, which is 300.
        delta *= 1.2f;

        long new_delta = Mathf.RoundToInt(Mathf.Clamp01(delta) * mNewCurrency);

        mAccum += new_delta - mDeltaCurrency;
        

        // A tick effect spawns only when the parent canvas has a world camera. Otherwise mAccum
        // keeps growing.
        if (mAccum > m_CurrencyPerEffect)
        {
            var canvas = GetComponentInParent<Canvas>();
            if(canvas != null && canvas.worldCamera != null)
            {
                GameObject effect_go = Instantiate(m_TickEffectPrefab);
                effect_go.transform.position = m_EffectsLocator.position;
                mAccum = 0;
            }            
        }
        // The finished effect spawns on the step that reaches the full reward. Later calls leave
        // new_delta equal to mDeltaCurrency, so it does not repeat.
        if (new_delta == mNewCurrency && new_delta != mDeltaCurrency)
        {
            GameObject effect_go = Instantiate(m_FinishedEffectPrefab);
            effect_go.transform.position = m_EffectsLocator.position;
        }


        mDeltaCurrency = new_delta;
    }

    public void Init(long currency, long newCurrency)
    {

        // A negative base is shown as 0.
        if(currency < 0)
        {
            mCurrency = 0;
        }
        else
        {
            mCurrency = currency;
        }

        m_BaseCurrency.text = mCurrency.ToString();

        mNewCurrency = newCurrency;
        if (mNewCurrency < 1)
        {
            m_AddCurrency.gameObject.SetActive(false);
        }
        else
        {
            m_AddCurrency.gameObject.SetActive(true);
            m_AddCurrency.text = "+" + mNewCurrency;
        }
    }
}
