/*
 * Paints a control's face as a rounded rectangle with a border, over its parent's back colour so
 * the corners blend into whatever the control sits on.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public static class RoundPaint
{
    public static void Fill(Graphics g, Control control, Color face, Color border, int radius)
    {
        g.Clear(control.Parent != null ? control.Parent.BackColor : control.BackColor);
        SmoothingMode keep = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // Half a pixel in, so the one-pixel border lands fully inside the control.
        RectangleF r = new RectangleF(0.5f, 0.5f, control.Width - 1f, control.Height - 1f);
        using (GraphicsPath p = PanelPill.Round(r, radius))
        {
            using (SolidBrush b = new SolidBrush(face)) g.FillPath(b, p);
            if (border.A > 0) using (Pen pen = new Pen(border, 1f)) g.DrawPath(pen, p);
        }
        g.SmoothingMode = keep;
    }
}
