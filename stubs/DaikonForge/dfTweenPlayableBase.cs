// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public delegate void TweenNotification(dfTweenPlayableBase sender);

public abstract class dfTweenPlayableBase : MonoBehaviour
{
    [SerializeField] private string m_tweenName = "";

    public event TweenNotification TweenCompleted;

    public string TweenName
    {
        get { return m_tweenName; }
        set { m_tweenName = value; }
    }

    public abstract bool IsPlaying { get; }

    public abstract void Play();

    public abstract void Stop();

    protected void OnTweenCompleted()
    {
        if (TweenCompleted != null)
        {
            TweenCompleted(this);
        }
    }
}
