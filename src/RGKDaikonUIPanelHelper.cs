using UnityEngine;

/// <summary>
/// A panel with AutoShow set shows itself on Start through its "Show" tween.
/// </summary>
public class RGKDaikonUIPanelHelper : MonoBehaviour
{
    public bool AutoShow;

    void Start()
    {
        if (!AutoShow)
        {
            return;
        }
        foreach (dfTweenGroup tween in GetComponents<dfTweenGroup>())
        {
            if (tween.TweenName == "Show")
            {
                tween.Play();
                break;
            }
        }
    }
}
