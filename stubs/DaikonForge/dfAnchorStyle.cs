// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
[System.Flags]
public enum dfAnchorStyle
{
    None = 0,
    CenterHorizontal = 1,
    CenterVertical = 2
}
