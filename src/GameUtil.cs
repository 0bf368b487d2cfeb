/*
 * Shared helpers for game code: number formatting with spaces as thousands separators, an estimate
 * of how long a visual effect plays, and a cubic easing curve.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public static class GameUtil
{
    public static readonly float LOADING_SPINNER_THRESHOLD_DURATION = 0.25f;

    /// <summary>
    /// Builds a new format object on each access, with a space as the group separator;
    /// FormatNumber(1234567) gives "1 234 567".
    /// </summary>
    public static System.Globalization.NumberFormatInfo SPACE_SEPARATED_NUMBER_FORMAT
    {
        get
        {
            return new System.Globalization.NumberFormatInfo
            {
                NumberGroupSeparator = " ",
            };
        }
    }

    /// <summary>
    /// Takes the longest of three kinds of child: particle systems (start delay + duration + start
    /// lifetime) and Spine graphics or animations (the duration of the animation on track 0 divided
    /// by timeScale). For example, a 3-second track at timeScale 2 counts as 1.5; no children give
    /// 0.
    /// </summary>
    public static float CalculateEffectLifetime(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return 0.0f;
        }

        float lifetime = 0.0f;

        foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
        {
            lifetime = Mathf.Max(lifetime, ps.startDelay + ps.duration + ps.startLifetime);
        }

        foreach (SkeletonGraphic animation in gameObject.GetComponentsInChildren<SkeletonGraphic>())
        {
            TrackEntry track = animation.AnimationState.GetCurrent(0);
            lifetime = Mathf.Max(lifetime, track.Animation.Duration / animation.timeScale);
        }

        foreach (SkeletonAnimation animation in gameObject.GetComponentsInChildren<SkeletonAnimation>())
        {
            TrackEntry track = animation.state.GetCurrent(0);
            lifetime = Mathf.Max(lifetime, track.Animation.Duration / animation.timeScale);
        }

        return lifetime;
    }

    public static string FormatNumber(long number)
    {
        return number.ToString("N0", SPACE_SEPARATED_NUMBER_FORMAT);
    }

    public static string FormatNumber(int number)
    {
        return number.ToString("N0", SPACE_SEPARATED_NUMBER_FORMAT);
    }

    /// <summary>
    /// Returns the y value of a cubic Bezier at parameter t, with the start point at y 0 and the
    /// end point at y 1. For example, t 0.5, p1y 0 and p2y 1 give 0.375 + 0.125 = 0.5.
    /// </summary>
    public static float CubicBezier(float t, float p1x, float p1y, float p2x, float p2y)
    {
        float oneMinusT = 1.0f - t;
        return (3.0f * oneMinusT * oneMinusT * t * p1y) +
        (3.0f * oneMinusT * t * t * p2y) +
        (t * t * t);
    }
}
