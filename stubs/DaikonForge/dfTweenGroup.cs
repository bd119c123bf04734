// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
// A tween is animation: Play jumps straight to the end values the scene gave it, or plays the
// group's Tweens.
using UnityEngine;

public class dfTweenGroup : dfTweenPlayableBase
{
    public dfControl Target;
    public bool EndVisible = true;
    public float EndOpacity = 1f;
    public int PlayCount;
    public dfTweenPlayableBase[] Tweens = new dfTweenPlayableBase[0];

    public override bool IsPlaying
    {
        get { return false; }
    }

    public override void Play()
    {
        foreach (dfTweenPlayableBase tween in Tweens) tween.Play();
        dfControl target = Target != null ? Target : GetComponent<dfControl>();
        if (target != null && Tweens.Length == 0)
        {
            target.IsVisible = EndVisible;
            target.Opacity = EndOpacity;
        }
        PlayCount++;
        OnTweenCompleted();
    }

    public override void Stop()
    {
    }
}
