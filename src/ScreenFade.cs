using UnityEngine;

/// <summary>
/// 
/// it's simple script for fade screen
/// use curve for custom animation.
/// </summary>

public class ScreenFade : MonoBehaviour
{
    /// <summary>
    /// EnableFade
    /// 
    /// If you turn this false, 
    /// this script will be disable. 
    /// </summary>
    public bool EnableFade;

    /// <summary>
    /// FadeTime
    /// 
    /// Fading time
    /// </summary>
    public float FadeTime = 3f;

    /// <summary>
    /// MaskTexture
    /// 
    /// The texture that use for screen fade.
    /// </summary>
    public Texture2D MaskTexture;

    /// <summary>
    /// UseCurveForFade
    /// 
    /// if you enable this option, 
    /// you can use curve for other animation
    /// </summary>
    public bool UseCurveForFade;

    /// <summary>
    /// FadeCurve
    /// 
    /// Use curve animation for fading process
    /// </summary>
    public AnimationCurve FadeCurve;

    private bool IsFadeDone = false;
    private Color color;
    private float inTimer;

    void Start()
    {
        // The timer starts full and counts down, so the ratio inTimer / FadeTime runs from 1 to 0
        // and the screen goes from opaque black to clear.
        inTimer = FadeTime;
    }

    void Update()
    {
        if (!IsFadeDone)
        {
            if (EnableFade)
            {
                // The timer only runs while EnableFade is on, so turning it off pauses the fade
                // where it stands.
                inTimer -= Time.deltaTime;
                if (inTimer <= 0)
                {
                    IsFadeDone = true;
                }
            }
        }

    }

    void OnGUI()
    {
        if (!IsFadeDone)
        {
            if (EnableFade)
            {
                GUI.depth = -1;
                color = Color.black;
                if(!UseCurveForFade)
                {
                    // Lerp clamps its ratio to 0..1, so an overshoot on the last frame still gives
                    // alpha 0. With FadeTime 3, after 1.5 s alpha is 0.5.
                    color.a = Mathf.Lerp(0, 1, inTimer / FadeTime);
                    
                }
                else {
                    // The curve is read from x = 1 down to x = 0, so its right end sets the
                    // starting alpha.
                    color.a = FadeCurve.Evaluate(inTimer/FadeTime);
                }

                GUI.color = color;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), MaskTexture);
            }
        }
    }
}
