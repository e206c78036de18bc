/*
 * Draws a floating resize card into an off-screen bitmap and presents it in a per-pixel-alpha
 * window. The whole picture is redrawn whenever the position, the percentages, the hover state or
 * the fade level changes. Place, SetValues, FadeIn, the fade timer and the mouse handlers all lead
 * to Render, which rebuilds the bitmap through Picture and Meter. The buttons are only pixels, so
 * the mouse handlers hit-test the same rectangles used for drawing and raise ResetClicked or
 * DoneClicked.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class ResizeNote : FloatForm {
    public const int Pad = 18;            // breathing room around the card
    public const int CardW = 540;         // the card itself: width & height
    public const int CardH = 84;
    public Bitmap Cat;                    // the cat avatar drawn on the card

    private int hover;                    // 0 none, 1 reset, 2 done
    /// <summary>
    /// PW and PH are the width and height percentages shown on the meters; they start at 100, and
    /// SetValues redraws only when one of them changes.
    /// </summary>
    public int PW = 100, PH = 100;
    /// <summary>
    /// Window top-left, already moved out by Pad from the card's top-left.
    /// </summary>
    private Point at;
    /// <summary>
    /// Current fade level; Render also uses it to drive the upward slide.
    /// </summary>
    private byte alpha;
    private bool fadingIn = true;
    private Timer fade;
    /// <summary>
    /// Last presented bitmap, owned here and disposed when Render replaces it; null until the first
    /// render.
    /// </summary>
    private Bitmap shown;

    /// <summary>
    /// Both rectangles are in bitmap pixels, Pad margin included: reset spans x 372–450 and done
    /// 458–540, inside the card's 18–558, with an 8-pixel gap. Picture draws them and ButtonAt
    /// tests them, so moving one moves both.
    /// </summary>
    private Rectangle resetBtn = new Rectangle(372, 40, 78, 40);
    private Rectangle doneBtn = new Rectangle(458, 40, 82, 40);

    public event EventHandler ResetClicked;
    public event EventHandler DoneClicked;

    public ResizeNote() {
        PerPixelAlpha = true;
        Draggable = false;
        fade = new Timer { Interval = 15 };
        fade.Tick += (s, e) => {
            // Computed as int and clamped before the byte cast: fading in from 0, the eleventh
            // tick gives 264, which is held at 255 instead of wrapping to 8. At 15 ms a tick, the
            // fade-in lasts about 165 ms.
            int v = alpha + (fadingIn ? 24 : -40);
            if (v >= 255) { v = 255; fade.Stop(); }
            // Fading out steps by 40 and hides the window once the level reaches 0.
            if (v <= 0) { v = 0; fade.Stop(); Hide(); }
            alpha = (byte)v;
            Render();
        };
    }

    public void Place(Point cardTopLeft) {
        // Card at (100, 50) puts the window at (82, 32). It redraws only on a real move or when
        // nothing has been drawn yet.
        Point p = new Point(cardTopLeft.X - Pad, cardTopLeft.Y - Pad);
        if (p != at || shown == null) { at = p; Render(); }
    }

    public void SetValues(int w, int h) {
        if (w != PW || h != PH) { PW = w; PH = h; Render(); }
    }

    /// <summary>
    /// Continues from the current alpha, so calling it mid-fade does not restart from zero.
    /// </summary>
    public void FadeIn() { fadingIn = true; fade.Start(); }

    /// <summary>
    /// Fades the card out from the current alpha; the fade timer hides it at 0.
    /// </summary>
    public void FadeOut() { fadingIn = false; fade.Start(); }

    // The card itself: soft shadow, pill, cat avatar, the words, the two
    // meters and the two buttons, all drawn anti-aliased into one bitmap.
    public Bitmap Picture() {
        // 576 by 120 pixels: the 540 by 84 card plus 18 on each side for the shadow.
        int W = CardW + 2 * Pad, H = CardH + 2 * Pad;
        Bitmap bmp = PanelPill.Make(W, H);
        using (Graphics g = Graphics.FromImage(bmp)) {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            g.Clear(Color.Transparent);
            Color orange = Color.FromArgb(255, 242, 138, 22);
            RectangleF card = new RectangleF(Pad, Pad, CardW, CardH);
            // Twelve faint rounded shapes, largest first, each shifted 4 pixels down. The alpha
            // builds up where they overlap, so the shadow darkens toward the card and sits below
            // it.
            for (int i = 12; i >= 1; i--) {
                using (GraphicsPath sp = PanelPill.Round(
                    new RectangleF(card.X - i, card.Y - i + 4, card.Width + 2 * i, card.Height + 2 * i), 28 + i))
                using (SolidBrush b = new SolidBrush(Color.FromArgb(7, 0, 0, 0)))
                    g.FillPath(b, sp);
            }
            using (GraphicsPath pp = PanelPill.Round(card, 28)) {
                using (SolidBrush b = new SolidBrush(Color.FromArgb(250, 16, 16, 18)))
                    g.FillPath(b, pp);
                using (Pen pen = new Pen(Color.FromArgb(70, 255, 255, 255), 1))
                    g.DrawPath(pen, pp);
            }
            // The avatar is clipped to a circle, and Save/Restore undo the clip and interpolation
            // mode so later drawing is not confined to it. The orange ring is drawn even without a
            // Cat.
            RectangleF av = new RectangleF(card.X + 16, card.Y + 14, 56, 56);
            if (Cat != null) {
                using (GraphicsPath ap = new GraphicsPath()) {
                    ap.AddEllipse(av);
                    GraphicsState st = g.Save();
                    g.SetClip(ap);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(Cat, av);
                    g.Restore(st);
                }
            }
            using (Pen pen = new Pen(orange, 2.2f)) g.DrawEllipse(pen, av);
            using (Font bold = new Font("Leelawadee UI", 12.5f, FontStyle.Bold))
            using (Font small = new Font("Leelawadee UI", 9.5f, FontStyle.Regular))
            using (StringFormat sf = new StringFormat {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
            using (StringFormat sc = new StringFormat {
                Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center,
                FormatFlags = StringFormatFlags.NoWrap }) {
                using (SolidBrush muted = new SolidBrush(Color.FromArgb(255, 160, 164, 176))) {
                    g.DrawString("ลากย่อ/ขยายโปรแกรมได้เลยนะ", bold, Brushes.White,
                        new RectangleF(card.X + 84, card.Y + 12, 250, 30), sf);
                    // After the 36-pixel label and 38-pixel percentage columns, the width track is
                    // 58 pixels and the height track 48.
                    Meter(g, "กว้าง", PW, new RectangleF(card.X + 84, card.Y + 46, 132, 20), small, orange);
                    Meter(g, "สูง", PH, new RectangleF(card.X + 224, card.Y + 46, 122, 20), small, orange);
                    RectangleF rb = new RectangleF(resetBtn.X, resetBtn.Y, resetBtn.Width, resetBtn.Height);
                    RectangleF db = new RectangleF(doneBtn.X, doneBtn.Y, doneBtn.Width, doneBtn.Height);
                    using (GraphicsPath p = PanelPill.Round(rb, 20)) {
                        // Hovering raises the reset fill alpha from 30 to 60 and the border from
                        // 100 to 170.
                        using (SolidBrush b = new SolidBrush(Color.FromArgb(hover == 1 ? 60 : 30, 255, 255, 255)))
                            g.FillPath(b, p);
                        using (Pen pen = new Pen(Color.FromArgb(hover == 1 ? 170 : 100, 255, 255, 255), 1.2f))
                            g.DrawPath(pen, p);
                    }
                    g.DrawString("รีเซ็ต", bold, Brushes.White, rb, sc);
                    // The done button uses a top-to-bottom gradient that turns lighter when
                    // hovered.
                    using (GraphicsPath p = PanelPill.Round(db, 20))
                    using (LinearGradientBrush b = new LinearGradientBrush(db,
                        hover == 2 ? Color.FromArgb(255, 255, 176, 70) : Color.FromArgb(255, 255, 160, 50),
                        hover == 2 ? Color.FromArgb(255, 245, 130, 20) : Color.FromArgb(255, 235, 120, 16), 90f))
                        g.FillPath(b, p);
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(255, 34, 22, 8)))
                        g.DrawString("เสร็จ", bold, b, db, sc);
                }
            }
        }
        return bmp;
    }

    // Redraws the picture and presents it, sliding up into place as it fades in.
    private void Render() {
        Bitmap p = Picture();
        // The new picture is built before the old one is disposed, so shown never points at a
        // disposed bitmap.
        if (shown != null) shown.Dispose();
        shown = p;
        // A card fading out, or faded out, stays hidden until FadeIn.
        if (!Visible && fadingIn) Show();
        double lin = alpha / 255.0;
        // At alpha 0 the card sits 12 pixels low, at 128 about 6, and at 255 exactly in place.
        double v = lin * lin * (3 - 2 * lin);           // smoothstep
        Present(shown, at.X, at.Y + (int)Math.Round((1 - v) * 12), alpha);
    }

    // One labelled meter: track, filled part, the recommended mark, the knob
    // and the percentage.
    private static void Meter(Graphics g, string label, int val, RectangleF r, Font font, Color orange) {
        using (StringFormat sc = new StringFormat {
            Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (StringFormat sf = new StringFormat {
            Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (SolidBrush muted = new SolidBrush(Color.FromArgb(255, 160, 164, 176)))
        using (SolidBrush valueBrush = new SolidBrush(val == 100 ? Color.FromArgb(255, 200, 204, 214) : orange)) {
            g.DrawString(label, font, muted, new RectangleF(r.X, r.Y, 34, r.Height), sf);
            float tx = r.X + 36, tw = r.Width - 36 - 38, cy = r.Y + r.Height / 2f;
            // A 100-point span starting at 60: 60 or less is empty, 100 lands at 0.4 on the
            // recommended mark, and 160 or more is full.
            double v = Math.Max(0, Math.Min(1, (val - 60) / 100.0));
            using (GraphicsPath tp = PanelPill.Round(new RectangleF(tx, cy - 2.5f, tw, 5), 2.5f))
            using (SolidBrush b = new SolidBrush(Color.FromArgb(60, 255, 255, 255)))
                g.FillPath(b, tp);
            // A sliver is not drawn; since (val - 60) / 100 must exceed 0.01, the fill appears
            // only from 62 upward.
            if (v > 0.01)
                using (GraphicsPath tp = PanelPill.Round(new RectangleF(tx, cy - 2.5f, (float)(tw * v), 5), 2.5f))
                using (SolidBrush b = new SolidBrush(orange))
                    g.FillPath(b, tp);
            using (Pen pen = new Pen(Color.FromArgb(200, 255, 255, 255), 1.2f))
                g.DrawLine(pen, tx + tw * 0.4f, cy - 6, tx + tw * 0.4f, cy + 6);     // recommended 40%
            // The 11-pixel knob is centred on the end of the fill, or at the track start when v is
            // 0.
            float hx = tx + (float)(tw * v);
            g.FillEllipse(Brushes.White, hx - 5.5f, cy - 5.5f, 11, 11);
            using (Pen pen = new Pen(orange, 1.8f)) g.DrawEllipse(pen, hx - 5.5f, cy - 5.5f, 11, 11);
            g.DrawString(val + "%", font, valueBrush,
                new RectangleF(r.Right - 38, r.Y, 38, r.Height), sc);
        }
    }

    // เสร็จ and รีเซ็ต are part of the picture, so clicks are routed by hand.
    private int ButtonAt(Point p) {
        // The rectangles do not overlap, so the check order does not matter, and the gap between
        // them returns 0.
        if (resetBtn.Contains(p)) return 1;
        if (doneBtn.Contains(p)) return 2;
        return 0;
    }

    protected override void OnMouseMove(MouseEventArgs e) {
        base.OnMouseMove(e);
        int h = ButtonAt(e.Location);
        Cursor = h > 0 ? Cursors.Hand : Cursors.Default;
        // Re-renders only on a change, because each render rebuilds and presents the full bitmap.
        if (h != hover) { hover = h; Render(); }
    }
    protected override void OnMouseLeave(EventArgs e) {
        base.OnMouseLeave(e);
        // Clears the highlight when the pointer leaves the window, so no button stays lit.
        if (hover != 0) { hover = 0; Render(); }
    }
    protected override void OnMouseDown(MouseEventArgs e) {
        // Only left presses act; each event is raised only when a handler is attached.
        if (e.Button != MouseButtons.Left) return;
        int h = ButtonAt(e.Location);
        if (h == 1 && ResetClicked != null) ResetClicked(this, EventArgs.Empty);
        else if (h == 2 && DoneClicked != null) DoneClicked(this, EventArgs.Empty);
    }
}
