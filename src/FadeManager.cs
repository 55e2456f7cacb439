using UnityEngine;

/// <summary>
/// The full-screen fade: a black widget over the scene, opaque (alpha 1) while the screen is black
/// and clear (alpha 0) while the scene shows.
/// </summary>
public class FadeManager : UnitySingleton<FadeManager>
{
    /// <summary>The black widget.</summary>
    public UIWidget Overlay;

    /// <summary>Sets the alpha at once.</summary>
    public void SetFade(float alpha)
    {
        StartFadeTo(alpha, 0);
    }

    /// <summary>Fades from the present alpha to this one over time seconds.</summary>
    public void StartFadeTo(float alpha, float time)
    {
        TweenColor.Begin(Overlay.gameObject, time, new Color(0, 0, 0, alpha));
    }
}
