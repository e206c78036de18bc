/*
 * Draws a Windows Forms button entirely by hand: a rounded face, a hover tint that fades in, a
 * press that shrinks the face on a damped spring, an optional breathing green glow, a status dot,
 * and a row holding a 16-unit vector icon, the label, a hotkey hint and a clickable badge pill.
 * Two timers drive the motion. The spring timer runs only while the press scale or hover level is
 * moving, and the pulse timer runs only while Pulse is on. Both just update fields and invalidate,
 * and OnPaint reads those fields to draw. All pixel sizes go through the static UiScale, so
 * SetScale should be called before buttons are laid out.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

// Rounded button: rounded corners, hover tint, corner badge.
public class RoundButton : Button {
    /// <summary>
    /// Shared by every RoundButton. S, GetPreferredSize, the glyph transform and the status dot all
    /// read it at the time they run.
    /// </summary>
    public static float UiScale = 1f;                      // applied by SetScale()
    /// <summary>
    /// Replaces the two shared fonts, so hint and badge widths measured after this call use the new
    /// size. The replaced fonts are disposed.
    /// </summary>
    public static void SetScale(float scale) {
        UiScale = scale;
        Font oldKey = KeyFont, oldBadge = BadgeFont;
        KeyFont = new Font("Segoe UI", 6.5f * scale, FontStyle.Bold);
        BadgeFont = new Font("Leelawadee UI", 7f * scale, FontStyle.Bold);
        oldKey.Dispose(); oldBadge.Dispose();
    }
    /// <summary>
    /// Scales a design-pixel value to the current UI scale and rounds it. At UiScale 1.25, S(16) is
    /// 20 and S(5) = 6.25 rounds to 6.
    /// </summary>
    static int S(int v) { return (int)Math.Round((double)(v * UiScale)); }
    public int Radius { get; set; }
    public bool Hoverable { get; set; }
    public bool StrongHover { get; set; }                 // white fill with dark ink while hovered
    public Color BorderColor { get; set; }
    /// <summary>
    /// Static, so one tint is shared by all buttons. The face moves at most 12 % of the way toward
    /// it.
    /// </summary>
    public static Color  HoverTint = Color.FromArgb(20, 24, 33);
    /// <summary>
    /// True while the pointer is inside the control. It sets the hover target and switches
    /// StrongHover on and off at once, without fading.
    /// </summary>
    private bool over;
    /// <summary>
    /// Hover level from 0 to 1. SpringStep moves it toward 0 or 1 by at most 0.10 per physics step,
    /// so a full fade takes ten steps, about 0.15 s.
    /// </summary>
    private double hov;

    // Gentle pressed-in spring: eases to 93 % on click and bounces back
    // under-damped (slight overshoot), so pressing feels springy.
    private double press = 1d;
    /// <summary>
    /// Velocity of press, in scale units per second, integrated by SpringStep.
    /// </summary>
    private double pressSpeed;
    /// <summary>
    /// Set by a left-button press while enabled. Cleared on mouse up or leave, and it decides
    /// whether the spring aims at 0.93 or 1.0.
    /// </summary>
    private bool pressed;
    /// <summary>
    /// Created on first use by Spring. It stops itself once press and hov have settled.
    /// </summary>
    private Timer spring;
    /// <summary>
    /// Null means the next tick is the first since the timer was started, so that tick integrates
    /// one fixed step instead of a stale elapsed time.
    /// </summary>
    private Stopwatch springClock;

    /// <summary>
    /// Initial fonts at scale 1. SetScale replaces them for all instances.
    /// </summary>
    private static Font KeyFont = new Font("Segoe UI", 6.5f, FontStyle.Bold);
    private static Font BadgeFont = new Font("Leelawadee UI", 7f, FontStyle.Bold);
    /// <summary>
    /// Backing flag for Pulse. PaintPulse draws nothing unless it is set.
    /// </summary>
    private bool pulseOn;
    /// <summary>
    /// Current glow strength from 0 to 1, written by PulseStep and reset to 0 when the pulse is
    /// turned off.
    /// </summary>
    private double pulseLevel;
    private Timer pulseTimer;
    private Stopwatch pulseClock;

    public bool Pulse {
        get { return pulseOn; }
        // The timer is created once and reused. Each time the pulse is switched on, the clock
        // restarts, so the breath always begins at zero glow.
        set {
            if (pulseOn == value) return;
            pulseOn = value;
            if (value) {
                if (pulseTimer == null) {
                    pulseTimer = new Timer { Interval = 33 };
                    pulseTimer.Tick += delegate { PulseStep(); };
                }
                pulseClock = Stopwatch.StartNew();
                pulseTimer.Start();
            } else {
                // Stopping leaves the timer allocated for a later restart. Zeroing the level and
                // invalidating removes the glow on the next paint.
                if (pulseTimer != null) pulseTimer.Stop();
                pulseLevel = 0;
                Invalidate();
            }
        }
    }

    /// <summary>
    /// About 30 ticks per second (33 ms interval).
    /// </summary>
    private void PulseStep() {
        // The elapsed time is wrapped into one 2.6 s period. For example, 3.9 s becomes 1.3 s, the
        // peak of the cosine curve, where s = (1 − cos π)/2 = 1.
        double t = (pulseClock.Elapsed.TotalSeconds % 2.6);
        // 0..1..0 once per 2.6 s, eased: a slow confident breathe.
        double s = (1 - Math.Cos(2 * Math.PI * t / 2.6)) / 2;
        pulseLevel = s;
        // Skips repaint requests while there is no window handle or the button is hidden. The
        // level still advances so the phase stays continuous.
        if (IsHandleCreated && Visible) Invalidate();
    }

    /// <summary>
    /// Draws nothing while disabled or at the near-zero bottom of the breath.
    /// </summary>
    private void PaintPulse(Graphics g) {
        if (!pulseOn || pulseLevel <= 0.001 || !Enabled) return;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        Color glow = Color.FromArgb(70, 214, 120);
        // Half-pixel inset so the antialiased strokes land inside the client area.
        RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
        // The corner radius is clamped so the arcs fit. For a 100×30 button with Radius 10:
        // r.Height is 28.5, half of it minus 1 is 13.25, so rad stays 10. For an 8-pixel-high
        // button rad falls to 2.
        float rad = Math.Max(2f, Math.Min(Radius, Math.Min(r.Height, r.Width) / 2 - 1));
        using (GraphicsPath path = new GraphicsPath()) {
            // The four quarter arcs run clockwise from the top-left, and CloseFigure joins them
            // into one rounded rectangle.
            path.AddArc(r.Left, r.Top, rad * 2, rad * 2, 180, 90);
            path.AddArc(r.Right - rad * 2, r.Top, rad * 2, rad * 2, 270, 90);
            path.AddArc(r.Right - rad * 2, r.Bottom - rad * 2, rad * 2, rad * 2, 0, 90);
            path.AddArc(r.Left, r.Bottom - rad * 2, rad * 2, rad * 2, 90, 90);
            path.CloseFigure();
            // Soft fill glow that grows with the pulse.
            using (SolidBrush soft = new SolidBrush(Color.FromArgb((int)(70 * pulseLevel), glow)))
                g.FillPath(soft, path);
            // Three concentric rings that swell with the pulse.
            for (int i = 3; i >= 1; i--) {
                // The widest ring (i = 3, 4.8 px) is drawn first and is faintest (alpha 120 ×
                // level). Narrower rings on top grow brighter: 180 at 3.2 px and 240 at 1.6 px. At
                // full pulse the rim shades from a soft edge to a bright core line.
                int a = (int)((60 + 60 * (4 - i)) * pulseLevel);
                using (Pen ring = new Pen(Color.FromArgb(a, glow), i * 1.6F))
                    g.DrawPath(ring, path);
            }
        }
    }

    /// <summary>
    /// Stops both timers before disposing them so no Tick runs against a disposed control.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) {
            if (spring != null) { spring.Stop(); spring.Dispose(); spring = null; }
            if (pulseTimer != null) { pulseTimer.Stop(); pulseTimer.Dispose(); pulseTimer = null; }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Defaults: radius 10 and hover effects on. The flat style with zero border keeps the stock
    /// button frame from showing behind the custom face.
    /// </summary>
    public RoundButton() {
        Radius = 10; Hoverable = true;
        FlatStyle = FlatStyle.Flat; FlatAppearance.BorderSize = 0;
        // Repaints the whole face on resize, since the rounded outline and centered layout depend
        // on the full size.
        ResizeRedraw = true;
        // Don't let the buttons grab keyboard focus on click, so Windows never
        // paints its dotted focus rectangle over the rounded corners.
        SetStyle(ControlStyles.Selectable, false);
    }

    /// <summary>
    /// Restarting the spring lets the hover fade run even when no press is in progress.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e) { over = true; Spring(); base.OnMouseEnter(e); }
    /// <summary>
    /// Clears pressed so dragging out of the button while held lets the face spring back to full
    /// size.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e) { over = false; pressed = false; Spring(); base.OnMouseLeave(e); }

    /// <summary>
    /// Starts the spring timer if it is idle. A tick already running keeps its clock, so repeated
    /// calls don't reset the integration.
    /// </summary>
    private void Spring() {
        if (spring == null) {
            spring = new Timer { Interval = 15 };
            spring.Tick += delegate { SpringStep(); };
        }
        // Clearing the clock makes the first tick after a start take exactly one physics step.
        if (!spring.Enabled) { springClock = null; spring.Start(); }
    }

    // Physically integrates the spring with semi-implicit Euler at a fixed
    // physics rate, so the feel (depth and overshoot) is identical at any
    // display refresh rate; the timer interval only changes how often we
    // draw. Time accumulates, so real elapsed time is what gets integrated.
    private const double PhysicsDt = 0.015;

    /// <summary>
    /// The spring pulls press toward its target with stiffness 220 and damping 18 per second. The
    /// damping ratio is 18 / (2·√220) ≈ 0.61, which is why the release overshoots slightly before
    /// settling.
    /// </summary>
    private void SpringStep() {
        double dt = 0.015;
        // Elapsed time is capped at 0.5 s, so a stalled UI thread costs at most 33 catch-up steps.
        if (springClock != null) dt = Math.Min(0.5, springClock.Elapsed.TotalSeconds);
        else                     springClock = new Stopwatch();
        springClock.Restart();
        // Converts real time into whole fixed steps. A tick arriving after 31 ms gives 31/15 ≈
        // 2.07, which rounds to 2 steps, and any dt gets at least one step.
        int steps = Math.Max(1, (int)Math.Round(dt / PhysicsDt));
        double target = pressed ? 0.93 : 1.0, th = over ? 1.0 : 0.0;
        for (int i = 0; i < steps; i++) {
            // Velocity is updated before position (semi-implicit Euler). This keeps the
            // oscillation from gaining energy at this step size.
            pressSpeed += ((target - press) * 220.0 - pressSpeed * 18.0) * PhysicsDt;
            press += pressSpeed * PhysicsDt;
            // Moves hov toward th by at most 0.10. The Min makes the final step land exactly on
            // th, which the stop test below needs.
            hov += Math.Sign(th - hov) * Math.Min(Math.Abs(th - hov), 0.10);
        }
        // The timer stops only when the press is near its target, nearly still, and the hover fade
        // is finished. Snapping to the target removes any tiny leftover offset.
        if (Math.Abs(target - press) < 0.0008 && Math.Abs(pressSpeed) < 0.02 && hov == th) {
            press = target; pressSpeed = 0; spring.Stop();
        }
        Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e) {
        // Hit-tests against the pill zone recorded by the last paint, for any mouse button. The
        // result is kept in ClickOnBadge for the Click handler to read.
        ClickOnBadge = !badgeZone.IsEmpty && badgeZone.Contains(e.Location);
        if (e.Button == MouseButtons.Left && Enabled) { pressed = true; Spring(); }
        base.OnMouseDown(e);
    }
    protected override void OnMouseUp(MouseEventArgs e) {
        // On release the face snaps straight back to full size instead of springing out. Refresh
        // paints that at once, before the base handling continues.
        if (pressed) { pressed = false; press = 1; pressSpeed = 0; Spring(); Refresh(); }
        base.OnMouseUp(e);
    }

    // True when the click landed on the badge pill rather than on the label,
    // so callers can run the badge's action instead of the button's.
    public bool ClickOnBadge;

    /// <summary>
    /// Any non-negative value other than 1 draws the red dot. A disabled button draws it gray.
    /// </summary>
    public int Light = -1;                               // -1 off, 1 existing, 0 missing -> status dot
    /// <summary>
    /// Drawn only when a Glyph is set and BadgeReserve is non-empty. Its width comes from
    /// BadgeReserve, so changing this text doesn't shift the layout.
    /// </summary>
    public string Badge = "";
    public string BadgeReserve = "";                     // sets the badge column width even when no badge is shown
    /// <summary>
    /// Measured with the shared KeyFont. An empty value takes no width.
    /// </summary>
    public string KeyHint;                                 // hotkey hint at the right edge (e.g. "Ctrl+B")
    /// <summary>
    /// Set during a glyph paint to the clickable band around the pill. It is empty when no badge is
    /// drawn or the button is disabled.
    /// </summary>
    private Rectangle badgeZone = Rectangle.Empty;
    /// <summary>
    /// Lower bound applied last in GetPreferredSize, after any height shrinking.
    /// </summary>
    public int MinHeight;

    /// <summary>
    /// Measured width plus 4 px of spacing.
    /// </summary>
    private int KeyWidth() {
        return string.IsNullOrEmpty(KeyHint) ? 0
            : TextRenderer.MeasureText(KeyHint, KeyFont,
                Size.Empty, TextFormatFlags.NoPadding).Width + 4;
    }

    /// <summary>
    /// Measures BadgeReserve rather than Badge and adds 12 px for the pill's rounded ends and
    /// padding.
    /// </summary>
    private int BadgeWidth() {
        return string.IsNullOrEmpty(BadgeReserve) ? 0
            : TextRenderer.MeasureText(BadgeReserve, BadgeFont,
                Size.Empty, TextFormatFlags.NoPadding).Width + 12;
    }

    /// <summary>
    /// Starts from the stock button size and adds every extra column the paint code lays out: the
    /// icon and its gap, the hint, the badge reserve and the dot zone.
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize) {
        Size s = base.GetPreferredSize(proposedSize);
        if (!string.IsNullOrEmpty(Glyph))
            s.Width += S(16) + (string.IsNullOrEmpty(Text) ? 0 : S(5));
        s.Width += KeyWidth() + BadgeWidth();
        if (Light >= 0) s.Width += S(16);
        // Below scale 1, the height is allowed to shrink to text height plus padding plus S(11).
        // At 0.8 with a 15 px "Ag" and no padding, that gives 15 + 9 = 24, and it is used only if
        // it is smaller than the base height.
        if (UiScale < 0.99f) {
            int shrunk = TextRenderer.MeasureText("Ag", Font, Size.Empty,
                TextFormatFlags.NoPadding).Height + Padding.Vertical + S(11);
            if (shrunk < s.Height) s.Height = shrunk;
        }
        s.Height = Math.Max(s.Height, MinHeight);
        return s;
    }

    protected override void OnPaint(PaintEventArgs e) {
        // Values above 1 come from spring overshoot. They are clamped so the face never draws
        // larger than the control.
        double pr = Math.Min(press, 1.0);        // overshoot is visual only
        // At rest, or when the control is too small to scale, the face is painted straight onto
        // the control without a bitmap.
        if (pr > 0.9995 || Width < 4 || Height < 4) { PaintFace(e); PaintPulse(e.Graphics); return; }

        // While pressed, face and glow are rendered full-size into an offscreen bitmap and then
        // drawn shrunk and centered.
        using (Bitmap face = new Bitmap(Width, Height)) {
            using (Graphics g2 = Graphics.FromImage(face)) {
                PaintFace(new PaintEventArgs(g2, ClientRectangle));
                PaintPulse(g2);
            }

            Graphics g = e.Graphics;
            // Fills the ring that the shrunk face leaves uncovered, using the parent's background
            // when there is a parent.
            g.Clear(Parent != null ? Parent.BackColor : BackColor);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            // Centers the scaled image. A 100-px-wide button at pr 0.93 draws 93 px wide, offset
            // 3.5 px from each side.
            float w = (float)(Width * pr), h = (float)(Height * pr);
            g.DrawImage(face, (Width - w) / 2, (Height - h) / 2, w, h);
        }
    }

    /// <summary>
    /// Paints the face fill, the status dot, and either the icon row (icon, label, hint, badge) or
    /// a centered label when there is no Glyph.
    /// </summary>
    private void PaintFace(PaintEventArgs e) {
        Color fill = BackColor;
        // Blends each channel up to 12 % toward HoverTint as hov rises. At full hover, a
        // (60,60,60) face with the default tint becomes (55,55,56). The result is always opaque.
        if (hov > 0.0 && Hoverable)
            fill = Color.FromArgb(
                (int)(fill.R + (HoverTint.R - fill.R) * 0.12 * hov),
                (int)(fill.G + (HoverTint.G - fill.G) * 0.12 * hov),
                (int)(fill.B + (HoverTint.B - fill.B) * 0.12 * hov));
        if (over && Hoverable && StrongHover) fill = Color.White;
        // Dark ink keeps the label readable on the white StrongHover fill.
        Color ink = over && Hoverable && StrongHover ? Color.FromArgb(20, 24, 33) : ForeColor;
        // Hands the chosen fill, BorderColor and Radius to RoundPaint.Fill for the face
        // background.
        RoundPaint.Fill(e.Graphics, this, fill, BorderColor, Radius);

        // Width kept free at the right edge for the dot, excluded from the centering below.
        int dotZone = Light >= 0 ? S(16) : 0;
        if (Light >= 0) {
            // Status dot: soft halo plus a small core, vertically centered.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Offsets from the right edge. At scale 1 the 12-px halo spans Width−18 to Width−6 and
            // the 6-px core spans Width−15 to Width−9, so both are centered on Width−12.
            int hr = S(18);
            int cr = S(15);
            Color c = !Enabled ? Color.FromArgb(150, 150, 150)
                : Light == 1 ? Color.FromArgb(70, 200, 120) : Color.FromArgb(235, 72, 72);
            using (SolidBrush halo = new SolidBrush(Color.FromArgb(60, c)))
                e.Graphics.FillEllipse(halo, Width - hr, (Height - S(12)) / 2, S(12), S(12));
            using (SolidBrush dot = new SolidBrush(c))
                e.Graphics.FillEllipse(dot, Width - cr, (Height - S(6)) / 2, S(6), S(6));
        }

        // Without a glyph, the label is centered over this area, which leaves out the dot zone.
        Rectangle area = new Rectangle(0, 0, Width - dotZone, Height);
        if (!string.IsNullOrEmpty(Glyph)) {
            // Icon width and gap use the same scaled sizes as GetPreferredSize, so the row fits
            // the preferred width.
            int iw = S(16), gap = string.IsNullOrEmpty(Text) ? 0 : S(5);
            int tw = TextRenderer.MeasureText(e.Graphics, Text, Font, Size,
                TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
            int kw = KeyWidth();
            int bw = BadgeWidth();
            // Centers the whole row. For Width 200, no dot, icon 16, gap 5 and a 60-px label with
            // no hint or badge, the row is 81 wide and starts at x = 59.
            int x = (Width - dotZone - (iw + gap + tw + kw + bw)) / 2, y = (Height - iw) / 2;
            // The translate and scale map the glyph's 16-unit design box to this spot at the UI
            // scale. Save/Restore keeps those transforms from affecting the label.
            GraphicsState st = e.Graphics.Save();
            e.Graphics.TranslateTransform(x, y);
            e.Graphics.ScaleTransform(UiScale, UiScale);
            DrawGlyph(e.Graphics, 0, 0);
            e.Graphics.Restore(st);
            // Label area directly after the icon, with 8 px of slack so GDI+ text isn't clipped by
            // the GDI-based measurement.
            area = new Rectangle(x + iw + gap, 0, tw + 8, Height);
            DrawLabel(e.Graphics, area, ink, false);
            // The hint is drawn in the label's ink at alpha 150, starting 4 px after the label.
            if (kw > 0) {     // hotkey hint (e.g. "Ctrl+B") at the right edge
                TextRenderingHint trk = e.Graphics.TextRenderingHint;
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (StringFormat sfk = new StringFormat(StringFormat.GenericTypographic)
                    { LineAlignment = StringAlignment.Center })
                using (SolidBrush kb = new SolidBrush(Color.FromArgb(150, ink)))
                    e.Graphics.DrawString(KeyHint, KeyFont, kb,
                        new RectangleF(x + iw + gap + tw + 4, 1, kw + 10, Height), sfk);
                e.Graphics.TextRenderingHint = trk;
            }
            // Reset every glyph paint, so a removed badge or a disabled button stops catching
            // clicks.
            badgeZone = Rectangle.Empty;
            if (bw > 0 && !string.IsNullOrEmpty(Badge)) {
                // The pill sits 2 px past the hint and is 4 px narrower than the reserved width,
                // S(15) tall and vertically centered.
                RectangleF pill = new RectangleF(x + iw + gap + tw + kw + 2, (Height - S(15)) / 2f,
                    bw - 4, S(15));
                // Clickable zone: the pill plus a little padding around it, full height.
                badgeZone = Enabled
                    ? new Rectangle((int)pill.X - 2, 0, (int)pill.Width + 6, Height)
                    : Rectangle.Empty;
                // Green when enabled, gray when disabled. It is used at alpha 46 for the fill, 140
                // for the border and opaque for the text.
                Color add = Enabled ? Color.FromArgb(70, 214, 120) : Color.FromArgb(150, 150, 150);
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath pillPath = new GraphicsPath()) {
                    // Two 180° arcs with radius half the pill height form fully round ends.
                    // CloseFigure adds the straight top and bottom edges.
                    float rw = pill.Height / 2f;
                    pillPath.AddArc(pill.X, pill.Y, rw * 2, rw * 2, 90, 180);
                    pillPath.AddArc(pill.Right - rw * 2, pill.Y, rw * 2, rw * 2, 270, 180);
                    pillPath.CloseFigure();
                    using (SolidBrush fillB = new SolidBrush(Color.FromArgb(46, add)))
                        e.Graphics.FillPath(fillB, pillPath);
                    using (Pen borderPen = new Pen(Color.FromArgb(140, add), 1f))
                        e.Graphics.DrawPath(borderPen, pillPath);
                }
                TextRenderingHint trb = e.Graphics.TextRenderingHint;
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (StringFormat sfb = new StringFormat(StringFormat.GenericTypographic)
                    { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (SolidBrush ab = new SolidBrush(add))
                    e.Graphics.DrawString(Badge, BadgeFont, ab,
                        new RectangleF(pill.X, pill.Y + 0.5f, pill.Width, pill.Height),
                        sfb);
                e.Graphics.TextRenderingHint = trb;
            }
            // The icon branch has drawn its own label, so the centered fallback below is skipped.
            return;
        }
        DrawLabel(e.Graphics, area, ink, true);
    }

    // Non-wrapping GDI+ label, left-aligned next to a glyph or centered.
    private void DrawLabel(Graphics g, Rectangle area, Color ink, bool center) {
        // The caller's text rendering hint is saved and restored, so the antialias switch affects
        // only this text.
        TextRenderingHint tr = g.TextRenderingHint;
        g.TextRenderingHint = TextRenderingHint.AntiAlias;
        using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic)) {
            using (SolidBrush ib = new SolidBrush(ink)) {
                sf.FormatFlags |= StringFormatFlags.NoWrap;
                sf.Trimming = StringTrimming.None;
                sf.LineAlignment = StringAlignment.Center;
                sf.Alignment = center ? StringAlignment.Center : StringAlignment.Near;
                g.DrawString(Text, Font, ib, area, sf);
            }
        }
        g.TextRenderingHint = tr;
    }

    // Name of the vector icon drawn beside the label.
    public string Glyph { get; set; }

    /// <summary>
    /// Flags are 16×11 inside the 16-unit glyph box, starting 2.5 units down so they are vertically
    /// centered. cy is the box's middle line.
    /// </summary>
    private void DrawFlag(Graphics g, float x, float y) {
        float w = 16f, h = 11f;
        RectangleF f = new RectangleF(x, y + 2.5f, w, h);
        float cx = x + w / 2f, cy = y + 8f;
        // The globe returns early, so it gets neither the clip nor the gray border.
        if (Glyph == "FlagAuto") {                                      // Auto subtitles: a globe
            using (Pen teal = new Pen(ForeColor, 1.3f)) {
                g.DrawEllipse(teal, x + 1.5f, y + 1.5f, 13f, 13f);
                g.DrawEllipse(teal, x + 5f, y + 1.5f, 6f, 13f);
                g.DrawLine(teal, x + 1.5f, cy, x + 14.5f, cy);
            }
            return;
        }
        Region prev = g.Clip;
        // Clipping to the flag keeps the thick cross strokes and diagonals from spilling past its
        // edges.
        g.SetClip(f);
        if (Glyph == "FlagJA") {
            g.FillRectangle(Brushes.White, f);
            using (SolidBrush red = new SolidBrush(Color.FromArgb(188, 0, 45)))
                g.FillEllipse(red, cx - 3.3f, cy - 3.3f, 6.6f, 6.6f);
        } else if (Glyph == "FlagZH") {
            using (SolidBrush red = new SolidBrush(Color.FromArgb(222, 41, 16)))
                g.FillRectangle(red, f);
            // One large star with its four small satellites, in gold.
            using (SolidBrush gold = new SolidBrush(Color.FromArgb(255, 222, 0))) {
                PointF[] star = new PointF[10];
                for (int i = 0; i < 10; i++) {
                    // Ten points starting straight up and stepping 36°, alternating the outer and
                    // inner radius to make a five-pointed star centered at (x+4, y+6.3).
                    double rad = -Math.PI / 2 + i * Math.PI / 5;
                    double rr = (i % 2 == 0) ? 2.8 : 1.15;        // outer / inner radius
                    star[i] = new PointF(x + 4f + (float)(rr * Math.Cos(rad)),
                                         y + 6.3f + (float)(rr * Math.Sin(rad)));
                }
                g.FillPolygon(gold, star);
                g.FillEllipse(gold, x + 7.6f, y + 3.4f, 1.3f, 1.3f);     // the arc of four satellites
                g.FillEllipse(gold, x + 9f, y + 5f, 1.3f, 1.3f);
                g.FillEllipse(gold, x + 9f, y + 7.2f, 1.3f, 1.3f);
                g.FillEllipse(gold, x + 7.6f, y + 8.8f, 1.3f, 1.3f);
            }
        } else if (Glyph == "FlagKO") {                          // Korean row: the Taegeuk flag
            g.FillRectangle(Brushes.White, f);                                                // white field
            using (SolidBrush red = new SolidBrush(Color.FromArgb(205, 46, 58)))
                g.FillPie(red, cx - 3.2f, cy - 3.2f, 6.4f, 6.4f, 180, 180);                  // red above (양)
            using (SolidBrush blue = new SolidBrush(Color.FromArgb(0, 71, 160)))
                g.FillPie(blue, cx - 3.2f, cy - 3.2f, 6.4f, 6.4f, 0, 180);                   // blue below (음)
            using (Pen k = new Pen(Color.FromArgb(30, 30, 30), 1.2f)) {                       // the four trigrams (건곤감리)
                g.DrawLine(k, x + 1.5f, y + 5.5f, x + 3.5f, y + 3.5f);
                g.DrawLine(k, x + 12.5f, y + 3.5f, x + 14.5f, y + 5.5f);
                g.DrawLine(k, x + 1.5f, y + 10.5f, x + 3.5f, y + 12.5f);
                g.DrawLine(k, x + 12.5f, y + 12.5f, x + 14.5f, y + 10.5f);
            }
        } else {                                            // English row: Union Jack
            using (SolidBrush navy = new SolidBrush(Color.FromArgb(1, 33, 105)))
                g.FillRectangle(navy, f);
            using (Pen white = new Pen(Color.White, 2.6f)) {
                using (Pen red = new Pen(Color.FromArgb(200, 16, 46), 1.0f)) {
                    // St Andrew X (white) over St Patrick X (red)
                    g.DrawLine(white, f.Left, f.Top, f.Right, f.Bottom);
                    g.DrawLine(white, f.Left, f.Bottom, f.Right, f.Top);
                    g.DrawLine(red, f.Left, f.Top, f.Right, f.Bottom);
                    g.DrawLine(red, f.Left, f.Bottom, f.Right, f.Top);
                    // St George cross (white then red) over the middle
                    white.Width = 4.2f; red.Width = 2.2f;
                    g.DrawLine(white, cx, f.Top, cx, f.Bottom);
                    g.DrawLine(white, f.Left, cy, f.Right, cy);
                    g.DrawLine(red, cx, f.Top, cx, f.Bottom);
                    g.DrawLine(red, f.Left, cy, f.Right, cy);
                }
            }
        }
        // The clip is restored before the border so the full outline is drawn.
        g.Clip = prev;
        prev.Dispose();
        // thin border so white stripes and the charcoal page stay distinct
        using (Pen edge = new Pen(Color.FromArgb(120, 128, 128, 128), 1f))
            g.DrawRectangle(edge, f.X, f.Y, f.Width, f.Height);
    }

    // The glyph as a standalone 16 px bitmap, for reuse as a form's taskbar /
    // Alt+Tab icon so the app's custom icons look identical everywhere.
    public Bitmap GlyphImage() {
        // Drawn at scale 1 in the glyph's 16-unit space using ForeColor. The caller owns the
        // returned bitmap and must dispose it.
        Bitmap bmp = new Bitmap(16, 16);
        using (Graphics g = Graphics.FromImage(bmp))
            DrawGlyph(g, 0, 0);
        return bmp;
    }

    /// <summary>
    /// Every icon is drawn in a 16×16 design box at (x, y). OnPaint scales that box by UiScale
    /// through the graphics transform.
    /// </summary>
    private void DrawGlyph(Graphics g, int x, int y) {
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // Any name with the Flag prefix goes to DrawFlag.
        if (Glyph.StartsWith("Flag")) { DrawFlag(g, x, y); return; }
        // Branches below change the width, caps and joins of this one shared pen. An unmatched
        // name falls through to the Display monitor icon.
        using (Pen p = new Pen(ForeColor, 1.6f)) {
            if (Glyph == "Megaphone") {
                p.LineJoin = LineJoin.Round;
                p.StartCap = p.EndCap = LineCap.Round;
                using (Brush b = new SolidBrush(ForeColor)) {
                    g.FillPolygon(b, new [] {
                        new PointF(x + 1, y + 5), new PointF(x + 5, y + 5),
                        new PointF(x + 11, y + 1.5f), new PointF(x + 11, y + 11.5f),
                        new PointF(x + 5, y + 8), new PointF(x + 1, y + 8) });
                    g.FillPolygon(b, new [] {
                        new PointF(x + 3, y + 8), new PointF(x + 5.5f, y + 8),
                        new PointF(x + 7, y + 14), new PointF(x + 4.5f, y + 14) });
                }
                // Two arcs opening to the right suggest sound from the megaphone mouth.
                g.DrawArc(p, x + 9, y + 4, 5, 5, -55, 110);
                g.DrawArc(p, x + 8, y + 1.5f, 9, 10, -50, 100);
            } else if (Glyph == "Report") {
                p.Width = 1.5f; p.LineJoin = LineJoin.Round;
                p.StartCap = p.EndCap = LineCap.Round;
                g.DrawPolygon(p, new[] { new PointF(x + 8, y + 1.8f),
                    new PointF(x + 15, y + 14), new PointF(x + 1, y + 14) });     // triangle
                g.DrawLine(p, x + 8, y + 6.2f, x + 8, y + 10);                    // stroke
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillEllipse(b, x + 7.1f, y + 11.2f, 1.8f, 1.8f);            // dot
            } else if (Glyph == "Fold") {                   // arrow toward a left edge
                p.Width = 1.5f; p.LineJoin = LineJoin.Round;
                p.StartCap = p.EndCap = LineCap.Round;
                g.DrawLine(p, x + 2.2f, y + 3, x + 2.2f, y + 13);                 // the left edge
                g.DrawLine(p, x + 14, y + 8, x + 5.5f, y + 8);                   // the arrow's shaft
                g.DrawLines(p, new[] { new PointF(x + 8.8f, y + 4.6f),           // the arrow head
                    new PointF(x + 5.4f, y + 8),
                    new PointF(x + 8.8f, y + 11.4f) });
            } else if (Glyph == "Caption") {                // a framed screen with a caption bar
                p.Width = 1.5f; p.LineJoin = LineJoin.Round;
                p.StartCap = p.EndCap = LineCap.Round;
                g.DrawRectangle(p, x + 1.5f, y + 2, 13, 8.5f);                   // video frame
                g.DrawLine(p, x + 4, y + 13.6f, x + 12, y + 13.6f);              // screen
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillRectangle(b, x + 4, y + 5.2f, 8, 1.5f);                       // caption bar inside the frame
            } else if (Glyph == "Theme") {
                g.DrawEllipse(p, x + 1.5f, y + 1.5f, 13, 13);
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillPie(b, x + 1.5f, y + 1.5f, 13, 13, -90, 180);
            } else if (Glyph == "Update") {                  // download: arrow into an inbox tray
                p.StartCap = p.EndCap = LineCap.Round;
                p.LineJoin = LineJoin.Round;
                p.Width = 1.9f;
                g.DrawLine(p, x + 8, y + 1.8f, x + 8, y + 10);                       // shaft
                g.DrawLines(p, new[] { new PointF(x + 4.2f, y + 6.4f),
                    new PointF(x + 8, y + 10.2f), new PointF(x + 11.8f, y + 6.4f) }); // head
                g.DrawLines(p, new[] { new PointF(x + 2.6f, y + 11.4f),
                    new PointF(x + 2.6f, y + 14),
                    new PointF(x + 13.4f, y + 14), new PointF(x + 13.4f, y + 11.4f) }); // inbox tray
            } else if (Glyph == "Contact") {
                using (SolidBrush b = new SolidBrush(Color.FromArgb(130, ForeColor)))
                using (SolidBrush f = new SolidBrush(ForeColor)) {
                    g.FillEllipse(b, x + 9.2f, y + 1.6f, 5.2f, 5.2f);             // back head
                    g.FillPie(b, x + 8.2f, y + 8, 7.6f, 9, 180, 180);             // back shoulders
                    g.FillEllipse(f, x + 3.4f, y + 2.6f, 5.8f, 5.8f);             // front head
                    g.FillPie(f, x + 0.6f, y + 9.4f, 11.4f, 10, 180, 180);        // front shoulders
                }
            } else if (Glyph == "Lens") {
                p.Width = 1.6f; p.LineJoin = LineJoin.Round;
                g.DrawEllipse(p, x + 1.2f, y + 1.8f, 13.6f, 9.4f);
                g.DrawLines(p, new[] { new PointF(x + 4.2f, y + 10.3f),
                    new PointF(x + 3.2f, y + 14.4f), new PointF(x + 7.6f, y + 11.2f) });
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    g.FillRectangle(b, x + 4.2f, y + 4.6f, 7.6f, 1.5f);           // the two text lines
                    g.FillRectangle(b, x + 5.6f, y + 7.2f, 4.8f, 1.5f);
                }
            } else if (Glyph == "Star") {
                PointF[] pts = new PointF[10];
                for (int i = 0; i < 10; i++) {
                    double a = -Math.PI / 2 + i * Math.PI / 5;
                    // Outer radius 7.7 and inner 3.2 around (8, 8.4). The center sits slightly low
                    // so the star's top point and its lower points look balanced in the box.
                    double r = (i % 2 == 0) ? 7.7 : 3.2;
                    pts[i] = new PointF(x + 8 + (float)(r * Math.Cos(a)),
                                        y + 8.4f + (float)(r * Math.Sin(a)));
                }
                using (SolidBrush b = new SolidBrush(ForeColor)) g.FillPolygon(b, pts);
                p.Width = 0.9f; p.LineJoin = LineJoin.Round;        // outline separates adjacent points at small sizes
                g.DrawPolygon(p, pts);
            } else if (Glyph == "Cola") {                   // a soda cup with a straw
                p.StartCap = p.EndCap = LineCap.Round;
                p.Width = 1.9f;
                g.DrawLine(p, x + 9.5f, y + 3.6f, x + 11, y + 0.9f);             // straw
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    g.FillRectangle(b, x + 2, y + 3.6f, 12, 2);                  // lid
                    g.FillPolygon(b, new PointF[] {                              // cup (tapered)
                        new PointF(x + 3.2f, y + 6.6f), new PointF(x + 12.8f, y + 6.6f),
                        new PointF(x + 11.6f, y + 15.2f), new PointF(x + 4.4f, y + 15.2f)
                    });
                }
            } else if (Glyph == "Mouse") {                   // mouse outline with a wheel
                using (GraphicsPath mouse = new GraphicsPath()) {
                    // Two 9-wide half-circles 5.4 units apart joined into one closed capsule
                    // spanning y 0.8 to 15.2.
                    mouse.AddArc(x + 3.5f, y + 0.8f, 9, 9, 180, 180);            // top half
                    mouse.AddArc(x + 3.5f,  y + 6.2f, 9, 9, 0,   180);           // bottom half
                    mouse.CloseFigure();
                    g.DrawPath(p, mouse);                                        // one path keeps every edge rounded
                }
                g.DrawLine(p, x + 8, y + 3.2f, x + 8, y + 5.8f);                // wheel
            } else if (Glyph == "Frame") {
                // Dashed outline distinguishes this from the solid frames of other icons.
                p.DashPattern = new float[] { 2.2f, 1.6f };
                g.DrawRectangle(p, x + 1.5f, y + 1.5f, 13, 13);
            } else if (Glyph == "Home") {
                p.LineJoin = LineJoin.Round;                // joints/corners stay crisper at small sizes
                g.DrawLines(p, new[] { new PointF(x + 0.5f, y + 8),
                    new PointF(x + 8, y + 1), new PointF(x + 15.5f, y + 8) });
                g.DrawLines(p, new[] { new PointF(x + 3f, y + 6.5f),
                    new PointF(x + 3, y + 14.5f),
                    new PointF(x + 13, y + 14.5f), new PointF(x + 13, y + 6.5f) });
            } else if (Glyph == "Play") {
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    g.FillPolygon(b, new[] { new PointF(x + 4, y + 2),
                        new PointF(x + 13.5f, y + 8), new PointF(x + 4, y + 14) });
                }
            } else if (Glyph == "Stop") {
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    g.FillRectangle(b, x + 3.5f, y + 3.5f, 9, 9);
                }
            } else if (Glyph == "Spot") {
                p.Width = 1.8f;
                p.LineJoin = LineJoin.Miter;
                p.StartCap = p.EndCap = LineCap.Flat;
                g.DrawLines(p, new[] { new PointF(x + 0.9f, y + 5),          // top-left corner
                    new PointF(x + 0.9f, y + 0.9f), new PointF(x + 5, y + 0.9f) });
                g.DrawLines(p, new[] { new PointF(x + 11, y + 0.9f),         // top-right corner
                    new PointF(x + 15.1f, y + 0.9f), new PointF(x + 15.1f, y + 5) });
                g.DrawLines(p, new[] { new PointF(x + 0.9f, y + 11),         // bottom-left corner
                    new PointF(x + 0.9f, y + 15.1f), new PointF(x + 5, y + 15.1f) });
                g.DrawLines(p, new[] { new PointF(x + 11, y + 15.1f),        // bottom-right corner
                    new PointF(x + 15.1f, y + 15.1f), new PointF(x + 15.1f, y + 11) });
                using (SolidBrush b = new SolidBrush(ForeColor))             // filled square matches Stop
                    g.FillRectangle(b, x + 4.4f, y + 4.9f, 7.2f, 6.2f);
            } else if (Glyph == "Subtitle") {
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    // The filled block has two rectangles cut out, so the button face shows
                    // through as caption lines.
                    using (Region rgn = new Region(
                        new RectangleF(x + 0.5f, y + 2, 15, 12))) {
                        rgn.Exclude(new RectangleF(x + 3.5f, y + 6.6f, 9, 1.9f));     // upper line cutout
                        rgn.Exclude(new RectangleF(x + 3.5f, y + 9.8f, 5.5f, 1.9f));  // lower line cutout
                        g.FillRegion(b, rgn);
                    }
                }
            } else if (Glyph == "TextSize") {
                p.Width = 2.3f;
                p.LineJoin = LineJoin.Round;
                p.StartCap = p.EndCap = LineCap.Round;
                g.DrawLines(p, new[] { new PointF(x + 1.2f, y + 14),         // A
                    new PointF(x + 5, y + 2.8f), new PointF(x + 8.8f, y + 14) });
                g.DrawLine(p, x + 2.6f, y + 10.4f, x + 7.4f, y + 10.4f);
                g.DrawLines(p, new[] { new PointF(x + 10, y + 14),           // a
                    new PointF(x + 12.5f, y + 8), new PointF(x + 15, y + 14) });
                g.DrawLine(p, x + 11, y + 12.2f, x + 14, y + 12.2f);
            } else if (Glyph == "AutoFrame") {
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    // Filled square with the spark shape removed, so the spark appears in the face
                    // color.
                    using (Region rgn = new Region(new RectangleF(x + 1, y + 1, 14, 14))) {
                        using (GraphicsPath star = new GraphicsPath()) {
                            star.AddPolygon(new[] {                                       // 4-point spark
                                new PointF(x + 8, y + 3.6f), new PointF(x + 9.3f, y + 6.7f),
                                new PointF(x + 12.4f, y + 8), new PointF(x + 9.3f, y + 9.3f),
                                new PointF(x + 8, y + 12.4f), new PointF(x + 6.7f, y + 9.3f),
                                new PointF(x + 3.6f, y + 8), new PointF(x + 6.7f, y + 6.7f) });
                            rgn.Exclude(star);
                            g.FillRegion(b, rgn);
                        }
                    }
                }
            } else if (Glyph == "Moon") {
                using (SolidBrush b = new SolidBrush(ForeColor)) {
                    // Solid crescent: a disk minus an offset circle.
                    using (GraphicsPath lens = new GraphicsPath()) {
                        using (GraphicsPath disk = new GraphicsPath()) {
                            // The cut circle sits up and to the right of the disk, leaving a
                            // crescent that opens toward the upper right.
                            lens.AddEllipse(x + 6.2f, y - 1, 11, 11);               // cut-out circle, 11 px across
                            disk.AddEllipse(x + 2f, y + 2, 12, 12);                 // disk, 12 px across
                            using (Region crescent = new Region(disk)) {
                                crescent.Exclude(lens);
                                g.FillRegion(b, crescent);
                            }
                        }
                    }
                }
            } else if (Glyph == "Sun") {
                p.StartCap = p.EndCap = LineCap.Round;
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillEllipse(b, x + 4.4f, y + 4.4f, 7.2f, 7.2f);
                // Eight rays 45° apart, each running from radius 5.6 to 7.1 around the center,
                // outside the filled disk of radius 3.6.
                for (int i = 0; i < 8; i++) {
                    double a = i * Math.PI / 4;
                    g.DrawLine(p,
                        x + 8 + (float)(5.6 * Math.Cos(a)), y + 8 + (float)(5.6 * Math.Sin(a)),
                        x + 8 + (float)(7.1 * Math.Cos(a)), y + 8 + (float)(7.1 * Math.Sin(a)));
                }
            } else {                                        // Display
                p.LineJoin = LineJoin.Round;                // joints/corners stay crisper at small sizes
                using (SolidBrush b = new SolidBrush(ForeColor))
                    g.FillRectangle(b, x + 0.5f, y + 1.5f, 15, 10);
                g.DrawLine(p, x + 8, y + 11.5f, x + 8, y + 14.5f);
                g.DrawLine(p, x + 4.5f, y + 14.5f, x + 11.5f, y + 14.5f);
            }
        }
    }
}
