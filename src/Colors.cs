/// <summary>
/// Rich-text colour names, written by StringLoggingExtensions.Colored into &lt;color=...&gt;, so each
/// name must be one that rich text understands.
/// </summary>
public enum Colors
{
    aqua,
    black,
    blue,
    brown,
    cyan,
    darkblue,
    fuchsia,
    green,
    grey,
    lightblue,
    lime,
    magenta,
    maroon,
    navy,
    olive,
    orange,
    purple,
    red,
    silver,
    teal,
    white,
    yellow
}
