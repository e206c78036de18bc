/*
 * Holds one theme's text, effect and lock flags, cost, and colors.
 */
using System.Drawing;
using System.Windows.Forms;

public class ThemeTile
{
    public string Key, Name, Group, Effect, Note;
    /// <summary>
    /// FxOn starts true even though HasFx starts false.
    /// </summary>
    public bool HasFx, FxOn = true;
    public bool Locked;
    public int  Cost;

    public Color Bar, Btn, Ink, Accent;
    public Color[] Ring;
}
