/*
 * Draws a flat toolbar button entirely by hand and animates it with three WinForms timers, each
 * created on first use. The spring timer shrinks the face while the button is pressed and fades
 * the hover tint. The badge timer grows reserved width for a status badge, and the pulse timer
 * breathes a colored outline. GetPreferredSize, ResizeContentWidth and PaintFace all use the same
 * measurements (TextW, KeyWidth, BadgeWidth, and S(16) for both the glyph and the status light),
 * so the layout they reserve matches what is painted. At rest, OnPaint draws the face and pulse
 * directly; while pressed, it renders them into an offscreen bitmap and scales that about the
 * center. Icons are vector drawings in a 16-unit box chosen by the Glyph string and scaled by the
 * static UiScale, which SetScale updates for every instance together with the two small fonts.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

public class RoundButton : Button
{
    /// <summary>
    /// Shared by every instance. S and the glyph transform both multiply by it, so changing it
    /// through SetScale keeps pixel sizes, icons and fonts in step.
    /// </summary>
    public static float UiScale = 1f;
    /// <summary>
    /// Floor for the preferred height, applied after the small-scale height cap. Zero leaves the
    /// computed height unchanged.
    /// </summary>
    public int MinHeight;
    /// <summary>
    /// Scales a design pixel value and rounds to the nearest int. With UiScale 1.25, S(16) is 20
    /// and S(6) is 7.5, which rounds to 8.
    /// </summary>
    static int S(int v) { return (int)Math.Round(v * UiScale); }
    /// <summary>
    /// Replaces both static fonts at 7 points times the scale, so key hints and badges grow with
    /// everything else; a scale of 1.5 gives 10.5-point text. The replaced fonts are disposed.
    /// </summary>
    public static void SetScale(float scale)
    {
        UiScale = scale;
        Font oldKey = KeyFont, oldBadge = BadgeFont;
        KeyFont = new Font("Segoe UI", 7f * scale, FontStyle.Bold);
        BadgeFont = new Font("Leelawadee UI", 7f * scale, FontStyle.Bold);
        oldKey.Dispose(); oldBadge.Dispose();
    }
    static Font KeyFont = new Font("Segoe UI", 7f, FontStyle.Bold);
    static Font BadgeFont = new Font("Leelawadee UI", 7f, FontStyle.Bold);
    /// <summary>
    /// Short text drawn after the label in KeyFont. Null or empty reserves no width.
    /// </summary>
    public string KeyHint;
    /// <summary>
    /// One measuring surface backed by a 1x1 bitmap. It is created on first use and reused by every
    /// instance.
    /// </summary>
    static Graphics measure;
    /// <summary>
    /// Measures Text the way DrawLabel draws it (typographic format, anti-aliased), so the width
    /// reserved in layout matches the painted string. Trailing spaces count, nothing wraps within
    /// the 10000 limit, and the result is rounded up. Null or empty Text measures 0.
    /// </summary>
    int TextW()
    {
        if (String.IsNullOrEmpty(Text)) return 0;
        if (measure == null)
        {
            measure = Graphics.FromImage(new Bitmap(1, 1));
            measure.TextRenderingHint = TextRenderingHint.AntiAlias;
        }
        using (StringFormat f = new StringFormat(StringFormat.GenericTypographic))
        {
            f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return (int)Math.Ceiling(measure.MeasureString(Text, Font, 10000, f).Width);
        }
    }
    /// <summary>
    /// Width of the key hint measured with TextRenderer, plus 4 pixels of separation. Returns 0
    /// when there is no hint.
    /// </summary>
    int KeyWidth()
    {
        return String.IsNullOrEmpty(KeyHint) ? 0 :
            TextRenderer.MeasureText(KeyHint, KeyFont, Size.Empty, TextFormatFlags.NoPadding).Width + 4;
    }
    /// <summary>
    /// When true, BadgeWidth returns the full reserved width even while the badge is closed, so the
    /// button keeps one size as the badge opens and closes.
    /// </summary>
    public bool ForceReserve;
    /// <summary>
    /// Never null: the setter stores an empty string in place of null.
    /// </summary>
    private string badge = "";
    public string Badge
    {
        get { return badge; }
        // An equal value returns before anything happens. Otherwise the badge animation target is
        // recomputed and the button repaints.
        set { if (badge == value) return; badge = value ?? ""; SyncBadge(); Invalidate(); }
    }
    /// <summary>
    /// Animation progress from 0 (closed) to 1 (open). It scales the badge's reserved width, and
    /// only at 1 is the pill actually drawn.
    /// </summary>
    double badgeOpen;
    Timer badgeTimer;
    /// <summary>
    /// Set on every mouse-down to whether the pointer was inside the badge's hit area. It is set
    /// before base MouseDown runs, so MouseDown and Click handlers can read it.
    /// </summary>
    public bool ClickOnBadge;
    /// <summary>
    /// Hit area of the last painted badge, spanning the full button height. It is empty when no
    /// badge is drawn or the button is disabled.
    /// </summary>
    Rectangle badgeZone = Rectangle.Empty;
    /// <summary>
    /// The badge opens only when the button is enabled and both Badge and BadgeReserve are
    /// non-empty; otherwise it closes. Before the window handle exists, the new state is applied at
    /// once with no animation. Afterwards the timer carries the target in its Tag and BadgeStep
    /// walks toward it, so a second call mid-animation just retargets the running timer, and one
    /// that finds the badge already in the new state stops it.
    /// </summary>
    public void SyncBadge()
    {
        double target = (Enabled && !String.IsNullOrEmpty(badge) && !String.IsNullOrEmpty(BadgeReserve)) ? 1 : 0;
        if (Math.Abs(target - badgeOpen) < 0.001) { if (badgeTimer != null) badgeTimer.Stop(); return; }
        if (!IsHandleCreated) { badgeOpen = target; return; }
        if (badgeTimer == null)
        {
            badgeTimer = new Timer();
            badgeTimer.Interval = 16;
            badgeTimer.Tick += delegate { BadgeStep(); };
        }
        badgeTimer.Tag = target;
        badgeTimer.Start();
    }
    /// <summary>
    /// Moves badgeOpen 0.14 toward the target per tick and clamps. Opening from 0 therefore takes
    /// eight ticks: seven reach 0.98 and the eighth clamps to 1. Because the width depends on
    /// badgeOpen, the button and its parent lay out again each tick so neighbors slide along. The
    /// timer stops once the target is reached.
    /// </summary>
    private void BadgeStep()
    {
        // Tag is an object; a missing or non-double Tag falls back to closing.
        double target = badgeTimer.Tag is double ? (double)badgeTimer.Tag : 0;
        double step = 0.14;
        badgeOpen = badgeOpen < target ? Math.Min(target, badgeOpen + step) : Math.Max(target, badgeOpen - step);
        if (Math.Abs(badgeOpen - target) < 0.001)
        {
            badgeOpen = target;
            badgeTimer.Stop();
        }
        PerformLayout();
        if (Parent != null) Parent.PerformLayout();
        Invalidate();
    }
    /// <summary>
    /// Enabled is part of the badge condition, so disabling the button closes the badge and
    /// enabling it reopens it.
    /// </summary>
    protected override void OnEnabledChanged(EventArgs e)
    {
        base.OnEnabledChanged(e);
        SyncBadge();
    }
    /// <summary>
    /// The reserved width comes from BadgeReserve, not Badge, so the slot stays one size while the
    /// badge text changes; the extra 12 pixels pad the pill. With 30-pixel reserve text and
    /// badgeOpen 0.5, it returns round(42 * 0.5) = 21.
    /// </summary>
    int BadgeWidth()
    {
        if (String.IsNullOrEmpty(BadgeReserve)) return 0;
        int full = TextRenderer.MeasureText(BadgeReserve, BadgeFont, Size.Empty, TextFormatFlags.NoPadding).Width + 12;
        return ForceReserve ? full : (int)Math.Round(full * badgeOpen);
    }
    /// <summary>
    /// Content width without padding, built from the same parts as GetPreferredSize: glyph, gap and
    /// text, key hint, badge, and S(16) for the status light.
    /// </summary>
    public int ResizeContentWidth()
    {
        if (!String.IsNullOrEmpty(Glyph))
            return S(16) + (String.IsNullOrEmpty(Text) ? 0 : S(6) + TextW()) + KeyWidth() + BadgeWidth() + (Light >= 0 ? S(16) : 0);
        // Without a glyph, the base button's preferred width stands in for the label, with its
        // padding taken back out.
        return base.GetPreferredSize(Size.Empty).Width - Padding.Horizontal + KeyWidth() + BadgeWidth() + (Light >= 0 ? S(16) : 0);
    }
    /// <summary>
    /// Starts from the base button size, then rebuilds or extends the width from the same parts
    /// PaintFace lays out. Example at scale 1 with a glyph, 40-pixel text, no key or badge, the
    /// light on and 12 pixels of horizontal padding: 12 + 16 + 6 + 40 + 16 = 90.
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize)
    {
        Size size = base.GetPreferredSize(proposedSize);
        if (!String.IsNullOrEmpty(Glyph))
        {
            Padding p = Padding;
            size.Width = p.Horizontal + S(16) + (String.IsNullOrEmpty(Text) ? 0 : S(6) + TextW())
                + KeyWidth() + BadgeWidth()
                + (Light >= 0 ? S(16) : 0);
        }
        else
        {
            size.Width += KeyWidth() + BadgeWidth();
            if (Light >= 0) size.Width += S(16);
        }
        // Below full scale, the height is capped at one text line plus vertical padding plus
        // S(11). The cap only lowers the height, never raises it.
        if (UiScale < 0.99f)
        {
            int fit = TextRenderer.MeasureText("Ag", Font, Size.Empty, TextFormatFlags.NoPadding).Height + Padding.Vertical + S(11);
            if (fit < size.Height) size.Height = fit;
        }
        // MinHeight is applied after the cap, so it wins over it.
        if (size.Height < MinHeight) size.Height = MinHeight;
        // An icon-only button is widened to at least its height, so it is square or wider.
        if (!String.IsNullOrEmpty(Glyph) && String.IsNullOrEmpty(Text) && size.Width < size.Height) size.Width = size.Height;
        return size;
    }
    /// <summary>
    /// Passed to RoundPaint.Fill together with the face color and Radius.
    /// </summary>
    public Color BorderColor { get; set; }
    /// <summary>
    /// Corner radius of the face. The thin pulse style also uses it, clamped there to fit the
    /// button.
    /// </summary>
    public int Radius { get; set; }
    /// <summary>
    /// When false, turns off both the hover tint and the StrongHover white face.
    /// </summary>
    public bool Hoverable { get; set; }
    /// <summary>
    /// While the pointer is over the button, paints a white face with dark text instead of the
    /// gradual tint.
    /// </summary>
    public bool StrongHover { get; set; }
    /// <summary>
    /// Status light: -1 hides it and reserves no width, 1 shows the first color, and any other
    /// non-negative value shows the second. A disabled button shows gray.
    /// </summary>
    public int Light = -1;
    /// <summary>
    /// Sample text whose measured width sets the badge slot. When empty, no badge can open.
    /// </summary>
    public string BadgeReserve = "";

    /// <summary>
    /// Flat style with no border leaves the whole look to OnPaint, and ResizeRedraw repaints on
    /// every size change. Turning off the Selectable style keeps the button from being a focus
    /// target.
    /// </summary>
    public RoundButton()
    {
        Radius = 10;
        Hoverable = true;
        FlatStyle = FlatStyle.Flat;
        FlatAppearance.BorderSize = 0;
        ResizeRedraw = true;
        SetStyle(ControlStyles.Selectable, false);
    }

    /// <summary>
    /// over tracks the pointer. pressed is true between a left-button down and the matching release
    /// or leave.
    /// </summary>
    bool over, pressed;
    /// <summary>
    /// hov runs from 0 to 1 for the hover tint. press is the face scale: 1 at rest, sinking toward
    /// 0.93 while held. pressSpeed is its velocity for the spring.
    /// </summary>
    double hov, press = 1, pressSpeed;
    Timer spring;
    /// <summary>
    /// Measures real time between spring ticks; null marks the first tick of a run.
    /// </summary>
    Stopwatch springClock;

    protected override void OnMouseEnter(EventArgs e) { over = true; Spring(); base.OnMouseEnter(e); }
    /// <summary>
    /// Leaving also drops the press, so dragging off a held button lets it spring back.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e) { over = false; pressed = false; Spring(); base.OnMouseLeave(e); }

    /// <summary>
    /// Starts the spring timer if it is idle. Clearing springClock makes the first tick use the
    /// nominal 15 ms instead of the time since the previous run.
    /// </summary>
    void Spring()
    {
        if (spring == null)
        {
            spring = new Timer();
            spring.Interval = 15;
            spring.Tick += delegate { SpringStep(); };
        }
        if (!spring.Enabled) { springClock = null; spring.Start(); }
    }

    /// <summary>
    /// Integrates the press spring and the hover fade in fixed 15 ms substeps, running as many
    /// substeps as real time has passed. A 45 ms gap gives 3 substeps, and the 0.5 s cap limits a
    /// stall to 33. Each substep pulls press toward its target with stiffness 220 and damping 18,
    /// and moves hov by at most 0.1, so a full hover fade takes 10 substeps. The timer stops once
    /// press is within 0.0008 of its target, speed is under 0.02, and hov has arrived.
    /// </summary>
    void SpringStep()
    {
        double dt = 15.0 / 1000.0;
        if (springClock != null) dt = Math.Min(0.5, springClock.Elapsed.TotalSeconds);
        else springClock = new Stopwatch();
        springClock.Restart();
        int n = Math.Max(1, (int)Math.Round(dt / (15.0 / 1000.0)));
        double target = pressed ? 0.93 : 1.0;
        double hoverTarget = over ? 1.0 : 0.0;
        for (int i = 0; i < n; i++)
        {
            pressSpeed += ((target - press) * 220.0 - pressSpeed * 18.0) * (15.0 / 1000.0);
            press += pressSpeed * (15.0 / 1000.0);
            // The sign times the clamped gap lands exactly on the target on the last step, so the
            // equality test below can succeed.
            hov += Math.Sign(hoverTarget - hov) * Math.Min(Math.Abs(hoverTarget - hov), 0.1);
        }
        if (Math.Abs(target - press) < 0.0008 && Math.Abs(pressSpeed) < 0.02 && hov == hoverTarget)
        {
            // Snapping removes the residual wobble before the timer stops.
            press = target; pressSpeed = 0; spring.Stop();
        }
        Invalidate();
    }

    /// <summary>
    /// Only an enabled left button starts the press animation, but the badge hit test runs for
    /// every mouse button.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left && Enabled) { pressed = true; Spring(); }
        ClickOnBadge = !badgeZone.IsEmpty && badgeZone.Contains(e.Location);
        base.OnMouseDown(e);
    }
    /// <summary>
    /// Release snaps the face straight back to full size instead of springing. The timer keeps
    /// running for any remaining hover fade, and Refresh paints at once so the restored face shows
    /// immediately.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (pressed) { pressed = false; press = 1; pressSpeed = 0; Spring(); Refresh(); }
        base.OnMouseUp(e);
    }

    /// <summary>
    /// Turning the pulse on restarts its phase from zero with a fresh stopwatch and a 33 ms timer.
    /// Turning it off stops the timer, zeros the level and repaints to clear the outline.
    /// </summary>
    public bool Pulse
    {
        get { return pulseOn; }
        set
        {
            if (pulseOn == value) return;
            pulseOn = value;
            if (value)
            {
                if (pulseTimer == null)
                {
                    pulseTimer = new Timer();
                    pulseTimer.Interval = 33;
                    pulseTimer.Tick += delegate { PulseStep(); };
                }
                pulseClock = Stopwatch.StartNew();
                pulseTimer.Start();
            }
            else
            {
                if (pulseTimer != null) pulseTimer.Stop();
                pulseLevel = 0;
                Invalidate();
            }
        }
    }
    bool pulseOn;
    double pulseLevel;
    /// <summary>
    /// Outline color of the pulse.
    /// </summary>
    public Color PulseColor = Color.FromArgb(70, 214, 120);
    /// <summary>
    /// Above 1.2, selects the inset two-stroke pill style; otherwise the filled glow style is used.
    /// </summary>
    public double PulseStrength = 1.0;
    /// <summary>
    /// Seconds per full pulse cycle. The level formula divides by it and takes a remainder with it,
    /// so it must be positive.
    /// </summary>
    public double PulsePeriod = 2.6;
    Timer pulseTimer;
    Stopwatch pulseClock;

    /// <summary>
    /// The level follows (1 - cos(2πt/P)) / 2: 0 at the start of each cycle, 1 at mid-cycle, then
    /// back to 0. With the default 2.6 s period, the peak comes at 1.3 s. Repaints are skipped
    /// while hidden or without a handle, but the level keeps updating.
    /// </summary>
    private void PulseStep()
    {
        double local = pulseClock.Elapsed.TotalSeconds % PulsePeriod;
        pulseLevel = (1.0 - Math.Cos(2.0 * Math.PI * local / PulsePeriod)) / 2.0;
        if (IsHandleCreated && Visible) Invalidate();
    }

    private void PaintPulse(Graphics g)
    {
        // Draws nothing when pulsing is off, the level is negligible, or the button is disabled.
        if (!pulseOn || pulseLevel <= 0.001 || !Enabled) return;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        Color c = PulseColor;
        // Strong style uses a 3-pixel inset and a radius of half the shorter side, giving a pill.
        // Thin style uses a 0.5 inset and Radius clamped between 2 and one less than half the
        // shorter side, so the corner arcs never overlap.
        float inset = PulseStrength > 1.2 ? 3f : 0.5f;
        RectangleF r = new RectangleF(inset, inset, Width - 2 * inset - 0.5f, Height - 2 * inset - 0.5f);
        float rr = PulseStrength > 1.2 ? Math.Min(r.Height, r.Width) / 2f
            : Math.Max(2f, Math.Min(Radius, Math.Min(r.Height, r.Width) / 2f - 1));
        using (GraphicsPath path = new GraphicsPath())
        {
            // Four quarter arcs run clockwise from the top-left corner; CloseFigure joins them
            // with the straight edges.
            path.AddArc(r.Left, r.Top, rr * 2, rr * 2, 180, 90);
            path.AddArc(r.Right - rr * 2, r.Top, rr * 2, rr * 2, 270, 90);
            path.AddArc(r.Right - rr * 2, r.Bottom - rr * 2, rr * 2, rr * 2, 0, 90);
            path.AddArc(r.Left, r.Bottom - rr * 2, rr * 2, rr * 2, 90, 90);
            path.CloseFigure();
            // A faint 4.2-pixel band (alpha up to 70) lies under a 1.8-pixel line whose alpha runs
            // from 120 to 255 with the level.
            if (PulseStrength > 1.2)
            {
                using (Pen wide = new Pen(Color.FromArgb((int)(70 * pulseLevel), c), 4.2f))
                    g.DrawPath(wide, path);
                using (Pen thin = new Pen(Color.FromArgb((int)(120 + 135 * pulseLevel), c), 1.8f))
                    g.DrawPath(thin, path);
            }
            else
            {
                // Glow style: a translucent fill, then three strokes from widest to narrowest
                // (4.8, 3.2, 1.6 pixels) with alphas of 120, 180 and 240 times the level, so the
                // narrowest line is the most opaque.
                using (SolidBrush sh = new SolidBrush(Color.FromArgb((int)(70 * pulseLevel), c)))
                    g.FillPath(sh, path);
                for (int k = 3; k >= 1; k--)
                    using (Pen p = new Pen(Color.FromArgb((int)((60 + 60 * (4 - k)) * pulseLevel), c), k * 1.6f))
                        g.DrawPath(p, path);
            }
        }
    }

    /// <summary>
    /// Each timer exists only if it was ever started, so each is stopped and released only when
    /// present.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && spring != null)
        {
            spring.Stop();
            spring.Dispose();
            spring = null;
        }
        if (disposing && pulseTimer != null)
        {
            pulseTimer.Stop();
            pulseTimer.Dispose();
            pulseTimer = null;
        }
        if (disposing && badgeTimer != null)
        {
            badgeTimer.Stop();
            badgeTimer.Dispose();
            badgeTimer = null;
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// At rest (scale above 0.9995) or at a tiny size, the face is painted directly. While pressed,
    /// the face and pulse are drawn into a bitmap, and the background is cleared to the parent's
    /// color so the margin around the shrunk image blends in. The bitmap is then drawn scaled about
    /// the center: at press 0.93, a 100x30 button draws a 93x27.9 image offset by 3.5 and 1.05
    /// pixels.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        // The spring can overshoot above 1 while settling; clamping keeps the face from growing
        // past its bounds.
        double s = Math.Min(press, 1.0);
        if (s > 0.9995 || Width < 4 || Height < 4) { PaintFace(e); PaintPulse(e.Graphics); return; }
        using (Bitmap face = new Bitmap(Width, Height))
        {
            using (Graphics fg = Graphics.FromImage(face))
            {
                PaintFace(new PaintEventArgs(fg, ClientRectangle));
                PaintPulse(fg);
            }
            Graphics g = e.Graphics;
            g.Clear(Parent != null ? Parent.BackColor : BackColor);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            float w = (float)(Width * s), h = (float)(Height * s);
            g.DrawImage(face, (Width - w) / 2f, (Height - h) / 2f, w, h);
        }
    }

    /// <summary>
    /// Fills the rounded face, then lays out glyph, label, key hint and badge as one group centered
    /// in the space left of the status light. It uses the same widths GetPreferredSize reserved.
    /// </summary>
    void PaintFace(PaintEventArgs e)
    {
        Color face = BackColor;
        // At full hov, the face blends 12% toward HoverTint. A red channel of 40 moving toward 20
        // becomes 40 - 20 * 0.12 = 37.6, which truncates to 37.
        if (hov > 0 && Hoverable)
            face = Color.FromArgb(
                (int)(face.R + (HoverTint.R - face.R) * 0.12 * hov),
                (int)(face.G + (HoverTint.G - face.G) * 0.12 * hov),
                (int)(face.B + (HoverTint.B - face.B) * 0.12 * hov));
        // StrongHover ignores hov and switches the moment the pointer is over the button.
        if (over && Hoverable && StrongHover) face = Color.White;
        Color fg = over && Hoverable && StrongHover ? Color.FromArgb(20, 24, 33) : ForeColor;
        RoundPaint.Fill(e.Graphics, this, face, BorderColor, Radius);

        // The light takes the rightmost S(16) pixels: a translucent 12-pixel halo under a 6-pixel
        // dot, both vertically centered.
        int wdot = Light >= 0 ? S(16) : 0;
        if (Light >= 0)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (SolidBrush halo = new SolidBrush(Color.FromArgb(60, !Enabled ? Color.FromArgb(150, 150, 150) : Light == 1 ? Color.FromArgb(70, 200, 120) : Color.FromArgb(235, 72, 72))))
                e.Graphics.FillEllipse(halo, Width - S(18), (Height - S(12)) / 2, S(12), S(12));
            using (SolidBrush dot = new SolidBrush(!Enabled ? Color.FromArgb(150, 150, 150) : Light == 1 ? Color.FromArgb(70, 200, 120) : Color.FromArgb(235, 72, 72)))
                e.Graphics.FillEllipse(dot, Width - S(15), (Height - S(6)) / 2, S(6), S(6));
        }

        Rectangle content = new Rectangle(0, 0, Width - wdot, Height);
        if (!String.IsNullOrEmpty(Glyph))
        {
            int text = TextW();
            int gap = String.IsNullOrEmpty(Text) ? 0 : S(6);
            int key = KeyWidth();
            int badgeW = BadgeWidth();
            int gs = S(16);
            // Centers the whole group. A 120-pixel button with the light on, a 16-pixel glyph, a
            // 6-pixel gap and 40-pixel text gives gx = (104 - 62) / 2 = 21.
            int gx = (Width - wdot - (gs + gap + text + key + badgeW)) / 2, gy = (Height - gs) / 2;
            // The glyph is drawn in its 16-unit design box, so the transform moves it into place
            // and scales it. Saving and restoring the state keeps that transform off the text that
            // follows.
            GraphicsState state = e.Graphics.Save();
            e.Graphics.TranslateTransform(gx, gy);
            e.Graphics.ScaleTransform(UiScale, UiScale);
            DrawGlyph(e.Graphics, 0, 0);
            e.Graphics.Restore(state);
            // The label box starts just after the gap and is left-aligned, with 8 pixels of slack
            // beyond the measured width.
            content = new Rectangle(gx + gs + gap, 0, text + 8, Height);
            DrawLabel(e.Graphics, content, fg, false);
            // The key hint starts 4 pixels after the text, in ink with alpha 205, and its box is
            // shifted down one pixel.
            if (key > 0)
            {
                TextRenderingHint old = e.Graphics.TextRenderingHint;
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (StringFormat kf = new StringFormat(StringFormat.GenericTypographic) { LineAlignment = StringAlignment.Center })
                using (SolidBrush kb = new SolidBrush(Color.FromArgb(205, fg)))
                    e.Graphics.DrawString(KeyHint, KeyFont, kb, new RectangleF(gx + gs + gap + text + 4, 1, key + 10, Height), kf);
                e.Graphics.TextRenderingHint = old;
            }
            // Cleared on every paint, so a badge that closes, or a button that becomes disabled,
            // stops catching clicks.
            badgeZone = Rectangle.Empty;
            // The pill is drawn only once fully open; during the animation only its reserved space
            // grows.
            if (badgeOpen >= 0.999 && badgeW > 0 && !String.IsNullOrEmpty(Badge))
            {
                RectangleF bz = new RectangleF(gx + gs + gap + text + key + 2, (Height - S(15)) / 2f, badgeW - 4, S(15));
                // The hit area is wider than the pill, reaching 2 pixels before it and 4 after,
                // over the full button height.
                badgeZone = Enabled ? new Rectangle((int)bz.X - 2, 0, (int)bz.Width + 6, Height) : Rectangle.Empty;
                Color bc = Enabled ? Color.FromArgb(70, 214, 120) : Color.FromArgb(150, 150, 150);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath bp = new GraphicsPath())
                {
                    // Two half circles with a radius of half the pill height, joined by
                    // CloseFigure, form a capsule.
                    float rr = bz.Height / 2f;
                    bp.AddArc(bz.X, bz.Y, rr * 2, rr * 2, 90, 180);
                    bp.AddArc(bz.Right - rr * 2, bz.Y, rr * 2, rr * 2, 270, 180);
                    bp.CloseFigure();
                    using (SolidBrush bb = new SolidBrush(Color.FromArgb(46, bc)))
                        e.Graphics.FillPath(bb, bp);
                    using (Pen bo = new Pen(Color.FromArgb(140, bc), 1f))
                        e.Graphics.DrawPath(bo, bp);
                }
                TextRenderingHint old = e.Graphics.TextRenderingHint;
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (StringFormat bf = new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (SolidBrush bb = new SolidBrush(bc))
                    e.Graphics.DrawString(Badge, BadgeFont, bb, new RectangleF(bz.X, bz.Y + 0.5f, bz.Width, bz.Height), bf);
                e.Graphics.TextRenderingHint = old;
            }
        }
        else
        {
            // With no glyph, the label is centered in the area left of the light; the key hint and
            // badge are not drawn on this path.
            DrawLabel(e.Graphics, content, fg, true);
        }
    }

    /// <summary>
    /// Draws Text with the same typographic format TextW measures with, so the reserved width fits.
    /// Wrapping and trimming are off, the text is vertically centered, and the caller's
    /// TextRenderingHint is restored afterwards.
    /// </summary>
    private void DrawLabel(Graphics g, Rectangle area, Color ink, bool center)
    {
        TextRenderingHint old = g.TextRenderingHint;
        g.TextRenderingHint = TextRenderingHint.AntiAlias;
        using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic))
        using (SolidBrush b = new SolidBrush(ink))
        {
            sf.FormatFlags |= StringFormatFlags.NoWrap;
            sf.Trimming = StringTrimming.None;
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = center ? StringAlignment.Center : StringAlignment.Near;
            g.DrawString(Text, Font, b, area, sf);
        }
        g.TextRenderingHint = old;
    }

    /// <summary>
    /// Selects the icon DrawGlyph draws: names starting with "Flag" go to DrawFlag, and unknown
    /// names fall through to a default shape. Null or empty shows no icon and lays out as a plain
    /// button.
    /// </summary>
    public string Glyph { get; set; }

    /// <summary>
    /// Flags sit in a 16x11 box centered vertically in the 16-unit square, with cx, cy at its
    /// center (8, 8). Drawing is clipped to that box so wide strokes stop at its edge. The previous
    /// clip is then restored and a translucent gray frame is drawn around the box.
    /// </summary>
    void DrawFlag(Graphics g, float x, float y)
    {
        RectangleF f = new RectangleF(x, y + 2.5f, 16, 11);
        float cx = x + 8, cy = y + 8;
        // "FlagAuto" is an outlined circle in ForeColor, drawn without the clip or the frame.
        if (Glyph == "FlagAuto")
        {
            using (Pen p = new Pen(ForeColor, 1.3f))
            {
                g.DrawEllipse(p, x + 1.5f, y + 1.5f, 13, 13);
                g.DrawEllipse(p, x + 5, y + 1.5f, 6, 13);
                g.DrawLine(p, x + 1.5f, cy, x + 14.5f, cy);
            }
            return;
        }
        Region old = g.Clip;
        g.SetClip(f);
        if (Glyph == "FlagJA")
        {
            g.FillRectangle(Brushes.White, f);
            using (SolidBrush disc = new SolidBrush(Color.FromArgb(188, 0, 45)))
                g.FillEllipse(disc, cx - 3.3f, cy - 3.3f, 6.6f, 6.6f);
        }
        else if (Glyph == "FlagTH")
        {
            using (SolidBrush dark = new SolidBrush(Color.FromArgb(165, 25, 49)))
                g.FillRectangle(dark, f);
            g.FillRectangle(Brushes.White, f.X, f.Y + f.Height / 6, f.Width, f.Height * 4 / 6);
            using (SolidBrush blue = new SolidBrush(Color.FromArgb(45, 42, 74)))
                g.FillRectangle(blue, f.X, f.Y + f.Height / 3, f.Width, f.Height / 3);
        }
        else if (Glyph == "FlagZH")
        {
            using (SolidBrush red = new SolidBrush(Color.FromArgb(222, 41, 16)))
                g.FillRectangle(red, f);
            using (SolidBrush yellow = new SolidBrush(Color.FromArgb(255, 222, 0)))
            {
                // Ten points 36 degrees apart, starting straight up and alternating between radius
                // 2.8 and 1.15, make a five-pointed star centered at (4, 6.3).
                PointF[] star = new PointF[10];
                for (int i = 0; i < 10; i++)
                {
                    double angle = -Math.PI / 2 + i * Math.PI / 5;
                    double radius = i % 2 == 0 ? 2.8 : 1.15;
                    star[i] = new PointF(x + 4 + (float)(radius * Math.Cos(angle)), y + 6.3f + (float)(radius * Math.Sin(angle)));
                }
                g.FillPolygon(yellow, star);
                g.FillEllipse(yellow, x + 7.6f, y + 3.4f, 1.3f, 1.3f);
                g.FillEllipse(yellow, x + 9, y + 5, 1.3f, 1.3f);
                g.FillEllipse(yellow, x + 9, y + 7.2f, 1.3f, 1.3f);
                g.FillEllipse(yellow, x + 7.6f, y + 8.8f, 1.3f, 1.3f);
            }
        }
        else if (Glyph == "FlagKO")
        {
            g.FillRectangle(Brushes.White, f);
            using (SolidBrush red = new SolidBrush(Color.FromArgb(205, 46, 58)))
                g.FillPie(red, cx - 3.2f, cy - 3.2f, 6.4f, 6.4f, 180, 180);
            using (SolidBrush blue = new SolidBrush(Color.FromArgb(0, 71, 160)))
                g.FillPie(blue, cx - 3.2f, cy - 3.2f, 6.4f, 6.4f, 0, 180);
            using (Pen line = new Pen(Color.FromArgb(30, 30, 30), 1.2f))
            {
                g.DrawLine(line, x + 1.5f, y + 5.5f, x + 3.5f, y + 3.5f);
                g.DrawLine(line, x + 12.5f, y + 3.5f, x + 14.5f, y + 5.5f);
                g.DrawLine(line, x + 1.5f, y + 10.5f, x + 3.5f, y + 12.5f);
                g.DrawLine(line, x + 12.5f, y + 12.5f, x + 14.5f, y + 10.5f);
            }
        }
        else
        {
            // Any other Flag name draws this design. Each red line is drawn over a wider white
            // one, diagonals first; the pens are then widened for the central cross, which is
            // drawn on top.
            using (SolidBrush navy = new SolidBrush(Color.FromArgb(1, 33, 105)))
                g.FillRectangle(navy, f);
            using (Pen white = new Pen(Color.White, 2.6f))
            using (Pen red = new Pen(Color.FromArgb(200, 16, 46), 1f))
            {
                g.DrawLine(white, f.Left, f.Top, f.Right, f.Bottom);
                g.DrawLine(white, f.Left, f.Bottom, f.Right, f.Top);
                g.DrawLine(red, f.Left, f.Top, f.Right, f.Bottom);
                g.DrawLine(red, f.Left, f.Bottom, f.Right, f.Top);
                white.Width = 4.2f; red.Width = 2.2f;
                g.DrawLine(white, cx, f.Top, cx, f.Bottom);
                g.DrawLine(white, f.Left, cy, f.Right, cy);
                g.DrawLine(red, cx, f.Top, cx, f.Bottom);
                g.DrawLine(red, f.Left, cy, f.Right, cy);
            }
        }
        g.Clip = old;
        old.Dispose();
        using (Pen edge = new Pen(Color.FromArgb(120, 128, 128, 128)))
            g.DrawRectangle(edge, f.X, f.Y, f.Width, f.Height);
    }

    /// <summary>
    /// Renders the glyph at its 16x16 design size. The caller owns the returned bitmap.
    /// </summary>
    public Bitmap GlyphImage() { Bitmap bmp = new Bitmap(16, 16); using (Graphics g = Graphics.FromImage(bmp)) DrawGlyph(g, 0, 0); return bmp; }
    /// <summary>
    /// Scales the 16-unit drawing to fill size pixels; size 32 doubles every coordinate and pen
    /// width.
    /// </summary>
    public Bitmap GlyphImage(int size)
    {
        Bitmap bmp = new Bitmap(size, size);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.ScaleTransform(size / 16f, size / 16f);
            DrawGlyph(g, 0, 0);
        }
        return bmp;
    }
    /// <summary>
    /// Shapes are drawn in a 16x16 unit box offset by x, y, in ForeColor unless a glyph uses fixed
    /// colors. The pen is created per call, so each branch can freely change its width, caps, color
    /// or dashes. Glyph must be non-null here; PaintFace calls this only when it is non-empty.
    /// </summary>
    private void DrawGlyph(Graphics g, int x, int y)
    {
        g.SmoothingMode = SmoothingMode.AntiAlias;
        if (Glyph.StartsWith("Flag")) { DrawFlag(g, x, y); return; }
        using (Pen p = new Pen(ForeColor, 1.6f))
        {
            if (Glyph == "Megaphone")
            {
                p.LineJoin = LineJoin.Round;
                p.StartCap = p.EndCap = LineCap.Round;
                using (Brush hb = new SolidBrush(ForeColor))
                {
                    // The horn body and a handle below it are filled; two arcs to the right form
                    // the waves.
                    g.FillPolygon(hb, new[] {
                        new PointF(x+1, y+5), new PointF(x+5, y+5),
                        new PointF(x+11, y+1.5f), new PointF(x+11, y+11.5f),
                        new PointF(x+5, y+8), new PointF(x+1, y+8) });
                    g.FillPolygon(hb, new[] {
                        new PointF(x+3, y+8), new PointF(x+5.5f, y+8),
                        new PointF(x+7, y+14), new PointF(x+4.5f, y+14) });
                }
                g.DrawArc(p, x + 9, y + 4, 5, 5, -55, 110);
                g.DrawArc(p, x + 8, y + 1.5f, 9, 10, -50, 100);
            }
            else if (Glyph == "Gift")
            {
                // Fixed colors, independent of ForeColor: a box, a lid overlapping its top, a
                // vertical ribbon, and two bow loops drawn with the recolored pen.
                using (SolidBrush bx = new SolidBrush(Color.FromArgb(255, 105, 140)))
                using (SolidBrush lid = new SolidBrush(Color.FromArgb(255, 143, 168)))
                using (SolidBrush rib = new SolidBrush(Color.FromArgb(255, 220, 90)))
                {
                    g.FillRectangle(bx, x + 2.2f, y + 8f, 11.6f, 7f);
                    g.FillRectangle(lid, x + 1f, y + 5.2f, 14f, 3.4f);
                    g.FillRectangle(rib, x + 7f, y + 5.2f, 2f, 9.8f);
                    p.Width = 1.4f; p.Color = Color.FromArgb(255, 220, 90);
                    p.StartCap = p.EndCap = LineCap.Round;
                    g.DrawArc(p, x + 3.6f, y + 0.9f, 4.6f, 4.6f, 20, 250);
                    g.DrawArc(p, x + 7.8f, y + 0.9f, 4.6f, 4.6f, 270, 250);
                }
            }
            else if (Glyph == "Report")
            {
                p.Width = 1.5f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                g.DrawPolygon(p, new[] { new PointF(x + 8, y + 1.8f), new PointF(x + 15, y + 14), new PointF(x + 1, y + 14) });
                g.DrawLine(p, x + 8, y + 6.2f, x + 8, y + 10);
                using (SolidBrush d = new SolidBrush(ForeColor)) g.FillEllipse(d, x + 7.1f, y + 11.2f, 1.8f, 1.8f);
            }
            else if (Glyph == "Fold")
            {
                p.Width = 1.5f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                g.DrawLine(p, x + 2.2f, y + 3, x + 2.2f, y + 13);
                g.DrawLine(p, x + 14, y + 8, x + 5.5f, y + 8);
                g.DrawLines(p, new[] { new PointF(x + 8.8f, y + 4.6f), new PointF(x + 5.4f, y + 8), new PointF(x + 8.8f, y + 11.4f) });
            }
            else if (Glyph == "Caption")
            {
                p.Width = 1.5f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                g.DrawRectangle(p, x + 1.5f, y + 2, 13, 8.5f);
                g.DrawLine(p, x + 4, y + 13.6f, x + 12, y + 13.6f);
                using (SolidBrush d = new SolidBrush(ForeColor)) g.FillRectangle(d, x + 4, y + 5.2f, 8, 1.5f);
            }
            else if (Glyph == "Theme")
            {
                g.DrawEllipse(p, x + 1.5f, y + 1.5f, 13, 13);
                // A pie starting at -90 and sweeping 180 degrees fills the right half of the
                // circle.
                using (SolidBrush sh = new SolidBrush(ForeColor)) g.FillPie(sh, x + 1.5f, y + 1.5f, 13, 13, -90, 180);
            }
            else if (Glyph == "Update")
            {
                p.StartCap = p.EndCap = LineCap.Round; p.LineJoin = LineJoin.Round; p.Width = 1.9f;
                g.DrawLine(p, x + 8, y + 1.8f, x + 8, y + 10);
                g.DrawLines(p, new[] { new PointF(x + 4.2f, y + 6.4f), new PointF(x + 8, y + 10.2f), new PointF(x + 11.8f, y + 6.4f) });
                g.DrawLines(p, new[] { new PointF(x + 2.6f, y + 11.4f), new PointF(x + 2.6f, y + 14), new PointF(x + 13.4f, y + 14), new PointF(x + 13.4f, y + 11.4f) });
            }
            else if (Glyph == "Contact")
            {
                using (SolidBrush half = new SolidBrush(Color.FromArgb(130, ForeColor)))
                using (SolidBrush whole = new SolidBrush(ForeColor))
                {
                    g.FillEllipse(half, x + 9.2f, y + 1.6f, 5.2f, 5.2f);
                    g.FillPie(half, x + 8.2f, y + 8, 7.6f, 9, 180, 180);
                    g.FillEllipse(whole, x + 3.4f, y + 2.6f, 5.8f, 5.8f);
                    g.FillPie(whole, x + 0.6f, y + 9.4f, 11.4f, 10, 180, 180);
                }
            }
            else if (Glyph == "Lens")
            {
                p.Width = 1.5f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                // The two halves are separate open paths, so each outline ends at the spine
                // instead of closing across it.
                using (GraphicsPath path = new GraphicsPath())
                using (GraphicsPath left = new GraphicsPath())
                {
                    left.AddLines(new[] { new PointF(x + 8, y + 3.4f), new PointF(x + 5.2f, y + 2.4f), new PointF(x + 1.4f, y + 2.8f), new PointF(x + 1.4f, y + 12.6f), new PointF(x + 5.2f, y + 12.2f), new PointF(x + 8, y + 13.4f) });
                    path.AddLines(new[] { new PointF(x + 8, y + 3.4f), new PointF(x + 10.8f, y + 2.4f), new PointF(x + 14.6f, y + 2.8f), new PointF(x + 14.6f, y + 12.6f), new PointF(x + 10.8f, y + 12.2f), new PointF(x + 8, y + 13.4f) });
                    g.DrawPath(p, left);
                    g.DrawPath(p, path);
                }
                g.DrawLine(p, x + 8, y + 3.4f, x + 8, y + 13.4f);
                p.Width = 1.1f;
                g.DrawLine(p, x + 3.2f, y + 5.4f, x + 6, y + 5.8f);
                g.DrawLine(p, x + 3.2f, y + 8, x + 6, y + 8.4f);
                g.DrawLine(p, x + 10, y + 5.8f, x + 12.8f, y + 5.4f);
                g.DrawLine(p, x + 10, y + 8.4f, x + 12.8f, y + 8);
            }
            else if (Glyph == "More")
            {
                p.Width = 1.8f; p.StartCap = p.EndCap = LineCap.Round;
                g.DrawLine(p, x + 2, y + 3.6f, x + 14, y + 3.6f);
                g.DrawLine(p, x + 2, y + 8, x + 14, y + 8);
                g.DrawLine(p, x + 2, y + 12.4f, x + 14, y + 12.4f);
            }
            else if (Glyph == "Rocket")
            {
                p.Width = 1.4f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                using (GraphicsPath b = new GraphicsPath())
                {
                    // Two Bézier curves meet at the upper-right tip, and CloseFigure joins their
                    // ends to complete the body.
                    b.AddBezier(x + 5.2f, y + 9.6f, x + 5.2f, y + 6.2f, x + 8.4f, y + 2.4f, x + 14, y + 1.8f);
                    b.AddBezier(x + 14, y + 1.8f, x + 14.2f, y + 5.6f, x + 11, y + 9.4f, x + 8.4f, y + 10.8f);
                    b.CloseFigure();
                    g.DrawPath(p, b);
                }
                g.DrawEllipse(p, x + 9.2f, y + 4.4f, 2.2f, 2.2f);
                g.DrawLines(p, new[] { new PointF(x + 5.8f, y + 6.6f), new PointF(x + 2.8f, y + 6.6f), new PointF(x + 4.4f, y + 4.6f) });
                g.DrawLines(p, new[] { new PointF(x + 9.4f, y + 10.2f), new PointF(x + 9.4f, y + 13.4f), new PointF(x + 11.4f, y + 11.6f) });
                g.DrawLine(p, x + 2.6f, y + 13.8f, x + 4.4f, y + 12);
            }
            else if (Glyph == "Heart")
            {
                using (GraphicsPath heart = new GraphicsPath())
                {
                    // Two Bézier curves run from the bottom point up to the center dip and back;
                    // control points outside the 16-unit box round the lobes.
                    heart.AddBezier(x + 8, y + 14.6f, x - 2.8f, y + 7.6f, x + 2.4f, y - 1.6f, x + 8, y + 4.2f);
                    heart.AddBezier(x + 8, y + 4.2f, x + 13.6f, y - 1.6f, x + 18.8f, y + 7.6f, x + 8, y + 14.6f);
                    using (SolidBrush fh = new SolidBrush(Color.FromArgb(255, 110, 150)))
                        g.FillPath(fh, heart);
                }
            }
            else if (Glyph == "Star")
            {
                // Same ten-point construction as the flag star, at radii 7.7 and 3.2 around (8,
                // 8.4). It is filled, then outlined in a lighter tone.
                PointF[] star = new PointF[10];
                for (int i = 0; i < 10; i++)
                {
                    double angle = -Math.PI / 2 + i * Math.PI / 5;
                    double r = i % 2 == 0 ? 7.7 : 3.2;
                    star[i] = new PointF(x + 8 + (float)(r * Math.Cos(angle)), y + 8.4f + (float)(r * Math.Sin(angle)));
                }
                using (SolidBrush fy = new SolidBrush(Color.FromArgb(255, 205, 40)))
                    g.FillPolygon(fy, star);
                using (Pen pen = new Pen(Color.FromArgb(255, 222, 90), 0.9f) { LineJoin = LineJoin.Round })
                    g.DrawPolygon(pen, star);
            }
            else if (Glyph == "Cola")
            {
                p.StartCap = p.EndCap = LineCap.Round; p.Width = 1.9f;
                g.DrawLine(p, x + 9.5f, y + 3.6f, x + 11, y + 0.9f);
                using (SolidBrush b = new SolidBrush(ForeColor))
                {
                    g.FillRectangle(b, x + 2, y + 3.6f, 12, 2);
                    g.FillPolygon(b, new[] { new PointF(x + 3.2f, y + 6.6f), new PointF(x + 12.8f, y + 6.6f), new PointF(x + 11.6f, y + 15.2f), new PointF(x + 4.4f, y + 15.2f) });
                }
            }
            else if (Glyph == "Mouse")
            {
                using (GraphicsPath bowl = new GraphicsPath())
                {
                    bowl.AddArc(x + 3.5f, y + 0.8f, 9, 9, 180, 180);
                    bowl.AddArc(x + 3.5f, y + 6.2f, 9, 9, 0, 180);
                    bowl.CloseFigure();
                    g.DrawPath(p, bowl);
                }
                g.DrawLine(p, x + 8, y + 3.2f, x + 8, y + 5.8f);
            }
            else if (Glyph == "Frame")
            {
                // GDI+ multiplies dash lengths by the pen width, so at 1.6 this gives dashes of
                // about 3.5 and gaps of about 2.6.
                p.DashPattern = new float[] { 2.2f, 1.6f };
                g.DrawRectangle(p, x + 1.5f, y + 1.5f, 13, 13);
            }
            else if (Glyph == "Home")
            {
                p.LineJoin = LineJoin.Round;
                g.DrawLines(p, new[] { new PointF(x + 0.5f, y + 8), new PointF(x + 8, y + 1), new PointF(x + 15.5f, y + 8) });
                g.DrawLines(p, new[] { new PointF(x + 3, y + 6.5f), new PointF(x + 3, y + 14.5f), new PointF(x + 13, y + 14.5f), new PointF(x + 13, y + 6.5f) });
            }
            else if (Glyph == "Play")
            {
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillPolygon(b, new[] { new PointF(x + 4, y + 2), new PointF(x + 13.5f, y + 8), new PointF(x + 4, y + 14) });
            }
            else if (Glyph == "Stop")
            {
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillRectangle(b, x + 3.5f, y + 3.5f, 9, 9);
            }
            else if (Glyph == "Spot")
            {
                // Four corner brackets with square ends and a filled block in the middle.
                p.Width = 1.8f; p.LineJoin = LineJoin.Miter; p.StartCap = p.EndCap = LineCap.Flat;
                g.DrawLines(p, new[] { new PointF(x + 0.9f, y + 5), new PointF(x + 0.9f, y + 0.9f), new PointF(x + 5, y + 0.9f) });
                g.DrawLines(p, new[] { new PointF(x + 11, y + 0.9f), new PointF(x + 15.1f, y + 0.9f), new PointF(x + 15.1f, y + 5) });
                g.DrawLines(p, new[] { new PointF(x + 0.9f, y + 11), new PointF(x + 0.9f, y + 15.1f), new PointF(x + 5, y + 15.1f) });
                g.DrawLines(p, new[] { new PointF(x + 11, y + 15.1f), new PointF(x + 15.1f, y + 15.1f), new PointF(x + 15.1f, y + 11) });
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillRectangle(b, x + 4.4f, y + 4.9f, 7.2f, 6.2f);
            }
            else if (Glyph == "Subtitle")
            {
                // The two bars are cut out of the filled block with Region.Exclude, leaving
                // transparent holes.
                using (SolidBrush b = new SolidBrush(ForeColor))
                using (Region cut = new Region(new RectangleF(x + 0.5f, y + 2, 15, 12)))
                {
                    cut.Exclude(new RectangleF(x + 3.5f, y + 6.6f, 9, 1.9f));
                    cut.Exclude(new RectangleF(x + 3.5f, y + 9.8f, 5.5f, 1.9f));
                    g.FillRegion(b, cut);
                }
            }
            else if (Glyph == "SubScreen")
            {
                p.Width = 1.6f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                g.DrawRectangle(p, x + 1.0f, y + 1.5f, 14, 9.5f);
                g.DrawLine(p, x + 8, y + 11.0f, x + 8, y + 13.5f);
                g.DrawLine(p, x + 4.5f, y + 14.0f, x + 11.5f, y + 14.0f);
                using (SolidBrush b = new SolidBrush(ForeColor))
                {
                    g.FillRectangle(b, x + 3.5f, y + 4.3f, 9, 1.5f);
                    g.FillRectangle(b, x + 3.5f, y + 7.2f, 6, 1.5f);
                }
            }
            else if (Glyph == "TextSize")
            {
                p.Width = 2.3f; p.LineJoin = LineJoin.Round; p.StartCap = p.EndCap = LineCap.Round;
                g.DrawLines(p, new[] { new PointF(x + 1.2f, y + 14), new PointF(x + 5, y + 2.8f), new PointF(x + 8.8f, y + 14) });
                g.DrawLine(p, x + 2.6f, y + 10.4f, x + 7.4f, y + 10.4f);
                g.DrawLines(p, new[] { new PointF(x + 10, y + 14), new PointF(x + 12.5f, y + 8), new PointF(x + 15, y + 14) });
                g.DrawLine(p, x + 11, y + 12.2f, x + 14, y + 12.2f);
            }
            else if (Glyph == "Font")
            {
                using (SolidBrush b = new SolidBrush(ForeColor))
                using (GraphicsPath gp = new GraphicsPath())
                using (FontFamily ff = new FontFamily("Segoe UI"))
                {
                    // Style 1 is bold. The 17-unit em size and the upward offset place the
                    // letter's visible strokes inside the box.
                    gp.AddString("F", ff, 1, 17f, new PointF(x + 1.5f, y - 3f), StringFormat.GenericDefault);
                    g.FillPath(b, gp);
                }
            }
            else if (Glyph == "AutoFrame")
            {
                using (SolidBrush b = new SolidBrush(ForeColor))
                using (Region ring = new Region(new RectangleF(x + 1, y + 1, 14, 14)))
                using (GraphicsPath slit = new GraphicsPath())
                {
                    // An eight-point star is removed from a filled square, leaving a star-shaped
                    // hole.
                    slit.AddPolygon(new[] { new PointF(x + 8, y + 3.6f), new PointF(x + 9.3f, y + 6.7f), new PointF(x + 12.4f, y + 8), new PointF(x + 9.3f, y + 9.3f), new PointF(x + 8, y + 12.4f), new PointF(x + 6.7f, y + 9.3f), new PointF(x + 3.6f, y + 8), new PointF(x + 6.7f, y + 6.7f) });
                    ring.Exclude(slit);
                    g.FillRegion(b, ring);
                }
            }
            else if (Glyph == "Moon")
            {
                using (SolidBrush b = new SolidBrush(ForeColor))
                using (GraphicsPath full = new GraphicsPath())
                using (GraphicsPath bite = new GraphicsPath())
                {
                    // A 12-unit disc with an 11-unit disc cut from its upper right leaves a
                    // crescent.
                    full.AddEllipse(x + 2f, y + 2f, 12, 12);
                    bite.AddEllipse(x + 6.2f, y - 1f, 11, 11);
                    using (Region crescent = new Region(full))
                    {
                        crescent.Exclude(bite);
                        g.FillRegion(b, crescent);
                    }
                }
            }
            else if (Glyph == "Sun")
            {
                p.StartCap = p.EndCap = LineCap.Round;
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillEllipse(b, x + 4.4f, y + 4.4f, 7.2f, 7.2f);
                // Eight rays 45 degrees apart, each running from radius 5.6 to 7.1 around the
                // center.
                for (int i = 0; i < 8; i++)
                {
                    double a = i * Math.PI / 4;
                    g.DrawLine(p, x + 8 + (float)(5.6 * Math.Cos(a)), y + 8 + (float)(5.6 * Math.Sin(a)),
                        x + 8 + (float)(7.1 * Math.Cos(a)), y + 8 + (float)(7.1 * Math.Sin(a)));
                }
            }
            else
            {
                // Unknown glyph names draw this default: a filled rectangle with a short stem and
                // a base line beneath it.
                p.LineJoin = LineJoin.Round;
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillRectangle(b, x + 0.5f, y + 1.5f, 15, 10);
                g.DrawLine(p, x + 8, y + 11.5f, x + 8, y + 14.5f);
                g.DrawLine(p, x + 4.5f, y + 14.5f, x + 11.5f, y + 14.5f);
            }
        }
    }

    /// <summary>
    /// Shared by all buttons; PaintFace blends the face toward this color as hov rises.
    /// </summary>
    public static Color HoverTint = Color.FromArgb(20, 24, 33);
}
