// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public class dfMouseEventArgs
{
    public dfMouseEventArgs(dfControl source)
    {
        Source = source;
    }

    public dfControl Source { get; private set; }
}
