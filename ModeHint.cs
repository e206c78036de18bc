/*
 * Shows a timed, screen-sized overlay that frames, numbers and sweeps light across given screen
 * areas while dimming the rest, or, for kind 3, shows a centred card with a heading, a from-to
 * pair joined by an arrow and a caption. Spawn builds the form on its own STA thread. Play moves
 * calls onto that thread, and PlayNow stores the show's inputs in fields, renders the static layer
 * once into still and starts a 15 ms timer. Each Step works out the elapsed time and the fade
 * level, then either recomposes canvas from still plus the moving light or only changes the window
 * alpha. Frame renders any moment of a show to a bitmap using the same fields.
 */
using System.Drawing; using System.Drawing.Drawing2D; using System.Drawing.Text; using System.Windows.Forms;
/// <summary>Transparent click-through overlay showing the active mode. Marked areas get colour-coded frames, a light wash and a passing sweep of light; the rest of the screen is dimmed.</summary>
public class ModeHint : FloatForm {
    /// <summary>
    /// Length of one show in milliseconds; Step hides the window once this much time has passed,
    /// and the fade-out in Fade counts back from it.
    /// </summary>
    const double Total = 3000;
    int kind;
    System.DateTime started;
    /// <summary>
    /// A Windows Forms timer raises Tick through the message loop of the thread that created it, so
    /// Step runs on the hint's own thread.
    /// </summary>
    System.Windows.Forms.Timer clock;
    Rectangle screen;
    public static ModeHint Spawn() {
        // The hint lives on its own STA thread with its own message loop.
        ModeHint form = null;
        var ready = new System.Threading.ManualResetEvent(false);
        // The form is created on the new thread so that its window, the timer and all later
        // drawing belong to that thread's message loop.
        var t = new System.Threading.Thread(() => {
            form = new ModeHint();
            // Reading Handle forces the window to be created before the caller is released, so
            // InvokeRequired and BeginInvoke in Play work from the start.
            _ = form.Handle;
            ready.Set();
            // Runs a message loop with no main form, so hiding the hint does not end the loop; the
            // thread is a background thread and does not keep the process alive.
            System.Windows.Forms.Application.Run();
        });
        t.SetApartmentState(System.Threading.ApartmentState.STA);
        t.IsBackground = true;
        t.Start();
        // Waits at most five seconds; if the thread has not signalled by then, the returned value
        // can still be null.
        ready.WaitOne(5000);
        return form;
    }
    public ModeHint() {
        PerPixelAlpha = true;
        Draggable = false;
        clock = new System.Windows.Forms.Timer { Interval = 15 };
        clock.Tick += (s, e) => Step();
    }
    protected override void OnHandleCreated(System.EventArgs e) {
        base.OnHandleCreated(e);
        // Makes the window pass mouse input through, as set up by ClickThrough; any failure there
        // is ignored and the window is still shown.
        try { ClickThrough(this.Handle, true); } catch {}
    }
    public void Away() { try { clock.Stop(); Hide(); } catch {} }
    System.Drawing.Rectangle[] areas = new System.Drawing.Rectangle[0];
    string line1 = "", line2 = "";
    // Calls from other threads are handed to the hint's own window thread.
    public void Play(System.Drawing.Rectangle screenBounds, int kindOf, System.Drawing.Rectangle[] marked, string first, string second) {
        // BeginInvoke queues the call and returns at once, so the caller never waits for
        // rendering. Before the handle exists, the call runs directly on the calling thread.
        if (this.IsHandleCreated && this.InvokeRequired) { BeginInvoke((System.Action)(() => PlayNow(screenBounds, kindOf, marked, first, second))); return; }
        PlayNow(screenBounds, kindOf, marked, first, second);
    }
    /// <summary>
    /// canvas holds the per-frame composite and is reused across shows of the same size; still
    /// holds the static layer of the current show.
    /// </summary>
    Bitmap canvas, still;
    /// <summary>
    /// True once still has been handed to Present, so later frames outside the sweep only need
    /// SetAlpha.
    /// </summary>
    bool stillShown;
    void PlayNow(System.Drawing.Rectangle screenBounds, int kindOf, System.Drawing.Rectangle[] marked, string first, string second) {
        // Reset so that the first frame of a new show always pushes a full picture, even if the
        // previous show ended on the still.
        stillShown = false;
        kind = kindOf; areas = marked ?? new System.Drawing.Rectangle[0];
        line1 = first; line2 = second; screen = screenBounds;
        started = System.DateTime.Now;
        if (canvas == null || canvas.Width != screenBounds.Width || canvas.Height != screenBounds.Height) {
            if (canvas != null) canvas.Dispose();
            // canvas is replaced only when the screen size changes; its contents are overwritten
            // on every sweep frame, so old pixels never show.
            canvas = PanelPill.Make(screenBounds.Width, screenBounds.Height);
        }
        // The still part of the picture is rendered once; an animated frame
        // copies it and draws only the moving light on top.
        if (still != null) still.Dispose();
        still = PanelPill.Make(screenBounds.Width, screenBounds.Height);
        // Part 1 draws at full colour (fade 1.0), because the fade is applied later through the
        // window alpha rather than baked into the pixels.
        using (Graphics g = Graphics.FromImage(still)) DrawHint(g, still.Width, still.Height, 0, 1);
        if (!Visible) Show();
        // Drawn once right away so the first picture appears without waiting for the first 15 ms
        // tick.
        Step();
        clock.Start();
    }
    void Step() {
        double ms = (System.DateTime.Now - started).TotalMilliseconds;
        if (ms >= Total) { clock.Stop(); Hide(); return; }
        double fade = Fade(ms);
        // Example: at ms 160 the fade is 0.5 and a is Math.Round(127.5), which gives 128. The
        // clamp keeps a within 0 to 255.
        byte a = (byte)System.Math.Max(0, System.Math.Min(255, (int)System.Math.Round(fade * 255)));
        // While the light sweeps, each frame is recomposed from the still; outside
        // that stretch the still is pushed once and then only the window alpha follows the fade.
        if (kind != 3 && ms >= 400 && ms < 2150) {
            using (Graphics g = Graphics.FromImage(canvas)) {
                // SourceCopy replaces every pixel, transparent ones included, so nothing from the
                // previous frame remains before the light is drawn over with SourceOver.
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImageUnscaled(still, 0, 0);
                g.CompositingMode = CompositingMode.SourceOver;
                DrawHint(g, canvas.Width, canvas.Height, ms, 2);
            }
            Present(canvas, screen.X, screen.Y, a);
            // Cleared so that, after the sweep, the plain still is pushed once more to remove the
            // last band of light.
            stillShown = false;
            return;
        }
        if (!stillShown) { Present(still, screen.X, screen.Y, a); stillShown = true; return; }
        SetAlpha(a);
    }
    // Renders one frame of a show to a bitmap without showing the window.
    public Bitmap Frame(System.Drawing.Rectangle screenBounds, int kindOf, System.Drawing.Rectangle[] marked, string first, string second, double ms) {
        // Sets the same fields PlayNow uses, then draws with part 0 at the given moment, so a
        // caller can get any frame, fade included, without a window; a running show's fields are
        // put back afterwards.
        int keptKind = kind; System.Drawing.Rectangle[] keptAreas = areas; string keptLine1 = line1, keptLine2 = line2; Rectangle keptScreen = screen;
        kind = kindOf; areas = marked ?? new System.Drawing.Rectangle[0];
        line1 = first; line2 = second; screen = screenBounds;
        Bitmap image = PanelPill.Make(screenBounds.Width, screenBounds.Height);
        using (Graphics g = Graphics.FromImage(image)) DrawHint(g, image.Width, image.Height, ms, 0);
        kind = keptKind; areas = keptAreas; line1 = keptLine1; line2 = keptLine2; screen = keptScreen;
        return image;
    }
    /// <summary>
    /// Scales the given alpha by fade and clamps it to 0 to 255. Example: alpha 125 at fade 0.5
    /// gives 62.5, which the int cast turns into 62.
    /// </summary>
    static Color Tint(Color c, double fade, int alpha) { return Color.FromArgb((int)System.Math.Max(0, System.Math.Min(255, alpha * fade)), c); }
    static GraphicsPath Round(Rectangle r, int radius) { return PanelPill.Round(r, radius); }
    // Fade in over 320ms, hold until 2300ms, fade out over the last 700ms.
    static double Fade(double ms) { double t; if (ms < 320) t = ms / 320; else if (ms < 2300) t = 1; else t = System.Math.Max(0, (Total - ms) / 700); return t * t * (3 - 2 * t); }
    // part: 0 = the whole picture (still-and-all frames), 1 = the still part only, 2 = the changing part only.
    void DrawHint(Graphics g, int w, int h, double ms, int part) {
        // Part 2 draws on top of the copied still and must not clear it.
        if (part != 2) g.Clear(Color.Transparent);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
        // Only part 0 bakes the fade into colours; parts 1 and 2 are faded through the window
        // alpha.
        double fade = part == 0 ? Fade(ms) : 1.0;
        // Sweep progress runs from 0 at ms 400 to 1 at ms 2100 and is clamped outside that range.
        // Example: ms 825 gives 0.25, which the cubic eases to 4·0.25³ = 0.0625.
        double t = System.Math.Max(0, System.Math.Min(1, (ms - 400) / 1700.0));
        t = t < 0.5 ? 4 * t * t * t : 1 - System.Math.Pow(-2 * t + 2, 3) / 2;   // ease-in-out cubic
        // Kind 3 draws only the card, which has no moving part, so part 2 draws nothing.
        if (kind == 3) { if (part != 2) DrawToast(g, w, h, fade); return; }
        Color accent = kind == 0 ? Color.FromArgb(255, 255, 150, 40) : kind == 1 ? Color.FromArgb(255, 80, 160, 255) : Color.FromArgb(255, 70, 215, 130);
        Rectangle[] holes = new Rectangle[areas.Length];
        // Areas come in screen coordinates; subtracting the screen origin turns them into bitmap
        // coordinates.
        for (int i = 0; i < areas.Length; i++) holes[i] = new Rectangle(areas[i].X - screen.X, areas[i].Y - screen.Y, areas[i].Width, areas[i].Height);
        // Kind 1 takes the whole screen as one area.
        if (kind == 1) holes = new Rectangle[] { new Rectangle(7, 7, w - 14, h - 14) };
        // The lighter dimming first, so the brighter frames drawn below read as brighter rather than as the same.
        if (part != 2 && kind != 1 && holes.Length > 0) {
            using (Region dim = new Region(new Rectangle(0, 0, w, h))) {
                // Excluding each area from the full rectangle leaves the marked areas undimmed;
                // with no areas the dimming is skipped altogether.
                foreach (Rectangle hole in holes) dim.Exclude(hole);
                using (SolidBrush back = new SolidBrush(Tint(Color.Black, fade, 125))) g.FillRegion(back, dim);
            }
        }
        int n = 0;
        foreach (Rectangle area in holes) {
            n++;
            if (part != 2) {
                // Three glow rings from the outside in: inflated by 6, 4 and 2 px, with corner
                // radii 10, 8 and 6 and alpha 13, 22 and 31, so the glow gets stronger toward the
                // frame.
                for (int i = 3; i >= 1; i--) { using (GraphicsPath o = Round(Rectangle.Inflate(area, i * 2, i * 2), 4 + i * 2)) using (Pen p = new Pen(Tint(accent, fade, 40 - i * 9), 2)) g.DrawPath(p, o); }
                using (GraphicsPath f = Round(area, 3)) {
                    // Kind 1 gets a wash with alpha 0, so the whole-screen area is not tinted.
                    using (SolidBrush wash = new SolidBrush(Tint(accent, fade, kind == 1 ? 0 : 14))) g.FillPath(wash, f);
                    using (Pen pen = new Pen(Tint(accent, fade, 235), 2)) g.DrawPath(pen, f);
                }
                using (Pen bracket = new Pen(Tint(Color.White, fade, 255), 3) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round }) {
                    // Corner bracket arm length is a third of the shorter side, capped at 36 px;
                    // for example a 60×90 area gives 20 px arms, set 5 px inside each corner.
                    int v = System.Math.Min(36, System.Math.Min(area.Width, area.Height) / 3), m = 5;
                    g.DrawLines(bracket, new Point[] { new Point(area.Left + m, area.Top + m + v), new Point(area.Left + m, area.Top + m), new Point(area.Left + m + v, area.Top + m) });
                    g.DrawLines(bracket, new Point[] { new Point(area.Right - m - v, area.Top + m), new Point(area.Right - m, area.Top + m), new Point(area.Right - m, area.Top + m + v) });
                    g.DrawLines(bracket, new Point[] { new Point(area.Right - m, area.Bottom - m - v), new Point(area.Right - m, area.Bottom - m), new Point(area.Right - m - v, area.Bottom - m) });
                    g.DrawLines(bracket, new Point[] { new Point(area.Left + m + v, area.Bottom - m), new Point(area.Left + m, area.Bottom - m), new Point(area.Left + m, area.Bottom - m - v) });
                }
            }
            if (part != 1) {
                // A band of light sweeps once across each area: downwards when the
                // whole screen is the area, sideways otherwise.
                GraphicsState lit = g.Save();
                // The clip keeps the band inside the area; Save and Restore bring back the earlier
                // clip for the next area.
                g.SetClip(area);
                if (kind == 1) {
                    // The band starts fully above the area at t 0 (y = Top−170) and ends just
                    // below it at t 1 (y = Bottom).
                    int reach = 170, y = (int)(area.Top - reach + (area.Height + reach) * t);
                    using (LinearGradientBrush light = new LinearGradientBrush(new Rectangle(area.Left, y, area.Width, reach), Color.Transparent, Color.Transparent, LinearGradientMode.Vertical)) {
                        ColorBlend cb = new ColorBlend(3); cb.Colors = new Color[] { Tint(accent, fade, 0), Tint(accent, fade, 120), Tint(accent, fade, 0) }; cb.Positions = new float[] { 0, 0.5f, 1 }; light.InterpolationColors = cb;
                        g.FillRectangle(light, area.Left, y, area.Width, reach);
                    }
                } else {
                    // Band width is a ninth of the area width but at least 120 px; for a 900 px
                    // area that is max(120, 100) = 120, moving from Left−120 to Right.
                    int reachX = System.Math.Max(120, area.Width / 9), x = (int)(area.Left - reachX + (area.Width + reachX) * t);
                    using (LinearGradientBrush light = new LinearGradientBrush(new Rectangle(x, area.Top, reachX, area.Height), Color.Transparent, Color.Transparent, LinearGradientMode.Horizontal)) {
                        ColorBlend cb = new ColorBlend(3); cb.Colors = new Color[] { Tint(accent, fade, 0), Tint(accent, fade, 150), Tint(accent, fade, 0) }; cb.Positions = new float[] { 0, 0.5f, 1 }; light.InterpolationColors = cb;
                        g.FillRectangle(light, x, area.Top, reachX, area.Height);
                    }
                }
                g.Restore(lit);
            }
            // Kind 2: each area wears its number in a disc.
            if (part != 2 && kind == 2) {
                // n counts from 1 in the order the areas were given, so the disc labels follow the
                // array order.
                Rectangle disc = new Rectangle(area.Left + 14, area.Top + 14, 40, 40);
                using (SolidBrush fill = new SolidBrush(Tint(accent, fade, 255))) g.FillEllipse(fill, disc);
                using (Font label = new Font("Leelawadee UI", 15, FontStyle.Bold, GraphicsUnit.Point))
                using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                using (SolidBrush ink = new SolidBrush(Tint(Color.FromArgb(255, 10, 40, 24), fade, 255))) g.DrawString(n.ToString(), label, ink, disc, center);
            }
        }
    }
    void DrawToast(Graphics g, int w, int h, double fade) {
        // A card with a heading, two rounded labels joined by an arrow and a caption;
        // line2 carries "from|to|caption|on".
        string[] parts = line2.Split('|');
        // Missing fields become empty; for example "A|B" gives from A, to B, an empty caption and
        // the grey swatch.
        string fromText = parts.Length > 0 ? parts[0] : "", toText = parts.Length > 1 ? parts[1] : "", caption = parts.Length > 2 ? parts[2] : "";
        // Only a fourth field of exactly "on" selects the green swatch.
        bool golden = parts.Length > 3 && parts[3] == "on";
        Color swatch = golden ? Color.FromArgb(255, 70, 215, 130) : Color.FromArgb(255, 150, 165, 195);
        using (Font from = new Font("Leelawadee UI", 17, FontStyle.Bold, GraphicsUnit.Point))
        using (Font to = new Font("Leelawadee UI", 16, FontStyle.Bold, GraphicsUnit.Point))
        using (Font note = new Font("Leelawadee UI", 11.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (StringFormat fmt = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap }) {
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap }) {
                // The card has a fixed size of 820×214, is centred horizontally and sits at 9 % of
                // the height; for h 1080 its top is 97.
                int cardW = 820, cardH = 214, left = w / 2 - cardW / 2, top = (int)(h * 0.09);
                Rectangle card = new Rectangle(left, top, cardW, cardH);
                using (GraphicsPath shadow = Round(Rectangle.Inflate(card, 4, 6), 30)) using (SolidBrush sh = new SolidBrush(Tint(Color.Black, fade, 70))) g.FillPath(sh, shadow);
                using (GraphicsPath shape = Round(card, 28)) {
                    using (SolidBrush fill = new SolidBrush(Tint(Color.FromArgb(255, 24, 26, 33), fade, 248))) g.FillPath(fill, shape);
                    using (Pen rim = new Pen(Tint(swatch, fade, 255), 2.5f)) g.DrawPath(rim, shape);
                }
                using (SolidBrush heading = new SolidBrush(Tint(Color.White, fade, 255))) g.DrawString(line1, from, heading, new RectangleF(card.Left + 30, card.Top + 14, cardW - 60, 40), fmt);
                int ty = card.Top + 66, th = 56;
                SizeF fw = g.MeasureString(fromText, to), tw = g.MeasureString(toText, to);
                // Each label is its text width plus 44 px of padding, with a 90 px gap. Example:
                // texts 100 and 80 px wide give 144 + 90 + 124 = 358, centred inside the card.
                int fWidth = (int)fw.Width + 44, tWidth = (int)tw.Width + 44, gap = 90, span = fWidth + gap + tWidth;
                int fx = card.Left + (cardW - span) / 2, tx = fx + fWidth + gap;
                Rectangle fr = new Rectangle(fx, ty, fWidth, th), tr = new Rectangle(tx, ty, tWidth, th);
                using (GraphicsPath path = Round(fr, 18)) using (SolidBrush fb = new SolidBrush(Tint(Color.FromArgb(255, 48, 52, 62), fade, 255))) g.FillPath(fb, path);
                using (SolidBrush ink = new SolidBrush(Tint(Color.White, fade, 255))) g.DrawString(fromText, to, ink, fr, center);
                // The arrow starts and ends 18 px clear of each label, so a 90 px gap leaves a 54
                // px line.
                using (Pen connector = new Pen(Tint(swatch, fade, 255), 4) { EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor, StartCap = LineCap.Round }) g.DrawLine(connector, fr.Right + 18, ty + th / 2, tr.Left - 18, ty + th / 2);
                using (GraphicsPath path = Round(tr, 18)) {
                    using (SolidBrush fb = new SolidBrush(Tint(Color.FromArgb(255, 255, 247, 235), fade, 255))) g.FillPath(fb, path);
                    using (Pen border = new Pen(Tint(swatch, fade, 255), 3)) g.DrawPath(border, path);
                }
                using (SolidBrush targetInk = new SolidBrush(Tint(Color.FromArgb(255, 28, 28, 34), fade, 255))) g.DrawString(toText, to, targetInk, tr, center);
                using (SolidBrush captionInk = new SolidBrush(Tint(Color.FromArgb(255, 196, 202, 216), fade, 255))) g.DrawString(caption, note, captionInk, new RectangleF(card.Left + 30, card.Top + 140, cardW - 60, 56), center);
            }
        }
    }
    void DrawCard(Graphics g, int w, int h, Rectangle target, Color accent, double fade) {
        using (Font head = new Font("Leelawadee UI", 17, FontStyle.Bold, GraphicsUnit.Point))
        using (Font body = new Font("Leelawadee UI", 11.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (StringFormat fmt = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap }) {
            SizeF fw = g.MeasureString(line1, head), sw = g.MeasureString(line2, body);
            // Card width follows the wider of the two lines plus 110 px for the icon and margins,
            // but never more than the screen width minus 40.
            int cardW = (int)System.Math.Min(w - 40, System.Math.Max(fw.Width, sw.Width) + 110), cardH = 84;
            // Centred on the target (or on the screen for kind 1), then clamped to keep a 20 px
            // margin from both screen edges.
            int left = System.Math.Max(20, System.Math.Min(w - cardW - 20, kind == 1 ? w / 2 - cardW / 2 : target.Left + target.Width / 2 - cardW / 2));
            // Placed 30 px above the target when that still leaves 16 px of screen above it;
            // otherwise 28 px below the target's top edge. Example: Top 200 gives 86; Top 100
            // gives −14, so the card goes to 128.
            int top = kind == 1 ? h / 2 - cardH / 2 : (target.Top - cardH - 30 >= 16 ? target.Top - cardH - 30 : target.Top + 28);
            Rectangle card = new Rectangle(left, top, cardW, cardH);
            // Soft shadow then a dark rounded panel with a single coloured rim.
            using (GraphicsPath shadow = Round(Rectangle.Inflate(card, 4, 6), 30)) using (SolidBrush sh = new SolidBrush(Tint(Color.Black, fade, 70))) g.FillPath(sh, shadow);
            using (GraphicsPath shape = Round(card, 28)) {
                using (SolidBrush fill = new SolidBrush(Tint(Color.FromArgb(255, 24, 26, 33), fade, 245))) g.FillPath(fill, shape);
                using (Pen rim = new Pen(Tint(accent, fade, 255), 2.5f)) g.DrawPath(rim, shape);
            }
            // Big coloured disc with a drawn icon so it reads at a glance.
            Rectangle disc = new Rectangle(card.Left + 16, card.Top + 14, 56, 56);
            using (SolidBrush fill = new SolidBrush(Tint(accent, fade, 255))) g.FillEllipse(fill, disc);
            using (Pen dark = new Pen(Tint(Color.FromArgb(255, 30, 24, 14), fade, 255), 3) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round }) {
                float cx = disc.Left + 28, cy = disc.Top + 28;
                if (kind == 0) {
                    g.DrawLines(dark, new[] { new System.Drawing.PointF(cx, cy - 9), new System.Drawing.PointF(cx - 6, cy - 11), new System.Drawing.PointF(cx - 15, cy - 9), new System.Drawing.PointF(cx - 15, cy + 9), new System.Drawing.PointF(cx - 6, cy + 11), new System.Drawing.PointF(cx, cy + 9) });
                    g.DrawLines(dark, new[] { new System.Drawing.PointF(cx, cy - 9), new System.Drawing.PointF(cx + 6, cy - 11), new System.Drawing.PointF(cx + 15, cy - 9), new System.Drawing.PointF(cx + 15, cy + 9), new System.Drawing.PointF(cx + 6, cy + 11), new System.Drawing.PointF(cx, cy + 9) });
                    g.DrawLine(dark, cx, cy - 9, cx, cy + 9);
                } else if (kind == 1) {
                    float r = 14, m = 6;
                    g.DrawLines(dark, new[] { new PointF(cx - r, cy - r + m), new PointF(cx - r, cy - r), new PointF(cx - r + m, cy - r) });
                    g.DrawLines(dark, new[] { new PointF(cx + r - m, cy - r), new PointF(cx + r, cy - r), new PointF(cx + r, cy - r + m) });
                    g.DrawLines(dark, new[] { new PointF(cx + r, cy + r - m), new PointF(cx + r, cy + r), new PointF(cx + r - m, cy + r) });
                    g.DrawLines(dark, new[] { new PointF(cx - r + m, cy + r), new PointF(cx - r, cy + r), new PointF(cx - r, cy + r - m) });
                    g.DrawLine(dark, cx - 6, cy, cx + 6, cy);
                } else {
                    // A dashed frame with a pointer over its corner.
                    using (Pen amber = new Pen(Tint(Color.FromArgb(255, 10, 40, 24), fade, 255), 3) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash }) g.DrawRectangle(amber, cx - 14, cy - 11, 28, 22);
                    g.DrawLines(dark, new[] { new PointF(cx + 4, cy + 2), new PointF(cx + 4, cy + 15), new PointF(cx + 8, cy + 11), new PointF(cx + 12, cy + 17) });
                }
            }
            using (SolidBrush ink = new SolidBrush(Tint(Color.White, fade, 255))) g.DrawString(line1, head, ink, new RectangleF(card.Left + 86, card.Top + 10, cardW - 100, 34), fmt);
            using (SolidBrush ink = new SolidBrush(Tint(Color.FromArgb(255, 196, 202, 216), fade, 255))) g.DrawString(line2, body, ink, new RectangleF(card.Left + 86, card.Top + 46, cardW - 100, 28), fmt);
            // A small pointer toward the area when the card sits above it.
            if (kind != 1 && card.Bottom <= target.Top) {
                using (SolidBrush brush = new SolidBrush(Tint(accent, fade, 255))) {
                    // The tip is kept at least 40 px in from the card's ends, so it stays under
                    // the rounded panel even for targets near the screen edge.
                    int tipX = System.Math.Max(card.Left + 40, System.Math.Min(card.Right - 40, target.Left + target.Width / 2));
                    g.FillPolygon(brush, new[] { new System.Drawing.Point(tipX - 14, card.Bottom + 3), new System.Drawing.Point(tipX + 14, card.Bottom + 3), new System.Drawing.Point(tipX, card.Bottom + 20) });
                }
            }
        }
    }
}
