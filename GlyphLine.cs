/*
 * Plain mutable holder pairing a text string with four public float fields, with no logic.
 */
using System.Drawing.Imaging;

public class GlyphLine
{
    public string Text;
    public float Left, Top, Right, Bottom;
}
