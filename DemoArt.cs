/*
 * Drawing shared by the tutorial cards' monitor, whole-screen and Lens demos: a small monitor with
 * a game scene and a subtitle bar on it, and the marks laid over it (dimming, frames, a sweeping
 * light band, label chips and numbered discs). Every mark takes an alpha from 0 to 1 and draws
 * nothing at 0 or below, so a demo can fade a mark simply by passing a smaller value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

public static class DemoArt
{
    /// <summary>
    /// Smoothstep on a clamped input, the same curve as TogglePill's local eases: 0.5 gives 0.5,
    /// and anything outside 0..1 holds at the nearer end.
    /// </summary>
    public static double Ease(double u) { u = Math.Max(0, Math.Min(1, u)); return u * u * (3 - 2 * u); }

    static int A(double alpha, int full) { return (int)(full * Math.Min(1, alpha)); }

    /// <summary>
    /// A bezel filling the bounds but for an 8 px stand underneath, and the screen 4 px inside
    /// the bezel, which is returned.
    /// </summary>
    public static RectangleF Monitor(Graphics g, RectangleF bounds)
    {
        RectangleF bezel = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height - 8);
        float cx = bounds.X + bounds.Width / 2;
        using (SolidBrush stand = new SolidBrush(Color.FromArgb(255, 70, 74, 86)))
        {
            g.FillRectangle(stand, cx - 8, bezel.Bottom, 16, 5);
            using (GraphicsPath p = PanelPill.Round(new RectangleF(cx - 28, bezel.Bottom + 5, 56, 3), 1.5f)) g.FillPath(stand, p);
        }
        using (GraphicsPath p = PanelPill.Round(bezel, 8))
        {
            using (SolidBrush b = new SolidBrush(Color.FromArgb(255, 40, 42, 50))) g.FillPath(b, p);
            using (Pen rim = new Pen(Color.FromArgb(255, 84, 88, 100), 1)) g.DrawPath(rim, p);
        }
        return RectangleF.Inflate(bezel, -4, -4);
    }

    /// <summary>
    /// Dusk sky, a low sun, hills and two figures, clipped to the screen.
    /// </summary>
    public static void Scene(Graphics g, RectangleF screen)
    {
        GraphicsState st = g.Save();
        g.SetClip(screen);
        using (LinearGradientBrush sky = new LinearGradientBrush(screen, Color.FromArgb(255, 52, 70, 104), Color.FromArgb(255, 120, 84, 92), 90f))
            g.FillRectangle(sky, screen);
        using (SolidBrush sun = new SolidBrush(Color.FromArgb(200, 255, 196, 120)))
            g.FillEllipse(sun, screen.Left + screen.Width * 0.62f, screen.Top + screen.Height * 0.22f, 18, 18);
        using (SolidBrush hill = new SolidBrush(Color.FromArgb(255, 30, 38, 52)))
            g.FillPolygon(hill, new PointF[] {
                new PointF(screen.Left, screen.Bottom), new PointF(screen.Left, screen.Top + screen.Height * 0.62f),
                new PointF(screen.Left + screen.Width * 0.35f, screen.Top + screen.Height * 0.48f),
                new PointF(screen.Left + screen.Width * 0.7f, screen.Top + screen.Height * 0.64f),
                new PointF(screen.Right, screen.Top + screen.Height * 0.52f), new PointF(screen.Right, screen.Bottom) });
        using (SolidBrush figure = new SolidBrush(Color.FromArgb(255, 16, 18, 26)))
            for (int i = 0; i < 2; i++)
            {
                float fx = screen.Left + screen.Width * (0.3f + i * 0.12f), fy = screen.Top + screen.Height * 0.5f;
                g.FillEllipse(figure, fx, fy, 6, 6);
                g.FillRectangle(figure, fx, fy + 6, 6, 12);
            }
        g.Restore(st);
    }

    public static void SubBar(Graphics g, RectangleF r, double alpha)
    {
        if (alpha <= 0) return;
        TogglePill.DemoSubtitle(g, Rectangle.Round(r), A(alpha, 255));
    }

    /// <summary>
    /// Darkens the area but its holes, at most to the same black ModeHint lays over the screen.
    /// </summary>
    public static void Dim(Graphics g, RectangleF area, RectangleF[] holes, double alpha)
    {
        if (alpha <= 0) return;
        using (Region dim = new Region(area))
        {
            foreach (RectangleF hole in holes) dim.Exclude(hole);
            using (SolidBrush b = new SolidBrush(Color.FromArgb(A(alpha, 125), 0, 0, 0))) g.FillRegion(b, dim);
        }
    }

    public static void Frame(Graphics g, RectangleF r, Color color, double alpha, float width)
    {
        if (alpha <= 0) return;
        using (GraphicsPath p = PanelPill.Round(r, 4))
        using (Pen pen = new Pen(Color.FromArgb(A(alpha, 255), color), width))
            g.DrawPath(pen, p);
    }

    public static void Band(Graphics g, RectangleF r, Color color, double progress, double alpha)
    {
        TogglePill.DemoBand(g, Rectangle.Round(r), color, progress, alpha);
    }

    public static void Tag(Graphics g, RectangleF r, string text, Color color, double alpha, Font font)
    {
        if (alpha <= 0) return;
        using (GraphicsPath p = PanelPill.Round(r, r.Height / 2))
        using (SolidBrush b = new SolidBrush(Color.FromArgb(A(alpha, 235), color)))
            g.FillPath(b, p);
        using (SolidBrush ink = new SolidBrush(Color.FromArgb(A(alpha, 255), 34, 22, 8)))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
            g.DrawString(text, font, ink, r, sf);
    }

    /// <summary>
    /// A 12 px disc whose top-left corner is at the point.
    /// </summary>
    public static void Badge(Graphics g, PointF at, string text, Color color, double alpha, Font font)
    {
        if (alpha <= 0) return;
        RectangleF disc = new RectangleF(at.X, at.Y, 12, 12);
        using (SolidBrush b = new SolidBrush(Color.FromArgb(A(alpha, 255), color))) g.FillEllipse(b, disc);
        using (SolidBrush ink = new SolidBrush(Color.FromArgb(A(alpha, 255), 10, 40, 24)))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            g.DrawString(text, font, ink, disc, sf);
    }
}
