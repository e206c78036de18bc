/*
 * A floating window that fades in where it is opened and fades out when dismissed, shared by the
 * volume pill and the hint cards. Each subclass draws its whole surface in Picture; every state
 * change ends in Render, which presents that picture at the current fade level.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public abstract class FadeForm : FloatForm
{
    /// <summary>
    /// True from Dismiss until the fade-out ends and the window hides, or until Open takes it back.
    /// </summary>
    public bool Dismissing;
    Point at;
    byte alpha;
    bool fadingIn;
    Timer fade;

    protected FadeForm()
    {
        PerPixelAlpha = true;
        Draggable = false;
        // 40 a tick at 15 ms: about 100 ms for a whole fade either way.
        fade = new Timer { Interval = 15 };
        fade.Tick += (s, e) => {
            int v = alpha + (fadingIn ? 40 : -40);
            if (v >= 255) { v = 255; fade.Stop(); }
            if (v <= 0) { v = 0; fade.Stop(); Hide(); Dismissing = false; }
            alpha = (byte)v;
            if (Visible) SetAlpha(alpha);
        };
    }

    protected abstract Bitmap Picture();

    /// <summary>
    /// Starts a picture: clears it and draws the dark rounded surface with its thin rim.
    /// </summary>
    protected static void Back(Graphics g, int width, int height, float radius)
    {
        g.Clear(Color.Transparent);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
        using (GraphicsPath p = PanelPill.Round(new RectangleF(0.5f, 0.5f, width - 1, height - 1), radius))
        {
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 16, 16, 18))) g.FillPath(fill, p);
            using (Pen edge = new Pen(Color.FromArgb(255, 70, 72, 80), 1)) g.DrawPath(edge, p);
        }
    }

    protected void Render() { using (Bitmap b = Picture()) Present(b, at.X, at.Y, alpha); }

    /// <summary>
    /// A hidden window fades in from nothing; one still fading out turns back from where it is.
    /// </summary>
    public void Open(Point where)
    {
        at = where;
        if (!Visible) alpha = 0;
        Dismissing = false;
        fadingIn = true;
        Render();
        if (!Visible) Show();
        fade.Start();
    }

    public void Dismiss()
    {
        if (!Visible) return;
        Dismissing = true;
        fadingIn = false;
        fade.Start();
    }

    public void HideFast() { fade.Stop(); alpha = 0; Dismissing = false; Hide(); }

    /// <summary>
    /// Creates the window and draws it once, so the first showing does not stall.
    /// </summary>
    public void Warm()
    {
        IntPtr force = Handle; GC.KeepAlive(force);
        Picture().Dispose();
    }
}
