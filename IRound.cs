/*
 * Implementers expose only getters, so callers can read these values but never set them through
 * this interface.
 */
using System.Drawing;

using System.Windows.Forms;

public interface IRound
{
    int Radius { get; }
    Color BorderColor { get; }
}
