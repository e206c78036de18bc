/*
 * Builds a borderless, per-pixel-alpha settings panel that picks where subtitles are read and
 * which helpers run, drawn entirely by hand onto a bitmap. Every state change ends in Render,
 * which sizes a bitmap for the current surface (panel alone, or panel plus a hover card), calls
 * Draw and hands the result to Present. Layout is derived from a few helper methods (TilesTop,
 * SubStart, SubRows, HelpTop, AiTop), so RowRect, Hit and Draw all agree on where each row sits.
 * Mouse handlers turn a hit row, sub row and cross flag into field changes plus events for the
 * parent. Three WinForms timers drive the tutorial animation, the press ripple and the sliding
 * focus bar, and each stops itself once it has nothing left to animate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// Mode picker styled like the floating translation bubble (dark capsule, orange accents).
/// Hovering a row shows an animated explanation card beside the panel.
/// </summary>
public class TogglePill : FloatForm
{
    /// <summary>
    /// Panel width in unscaled pixels; every coordinate here is in this unscaled space, and
    /// PanelScale is applied only in Render and when mouse input is read.
    /// </summary>
    public const int W = 440;
    /// <summary>
    /// On is the state of row 3, the name toggle; WaitOn is row 4. OnMouseDown flips them and then
    /// raises Changed or WaitChanged.
    /// </summary>
    public bool On, WaitOn;
    /// <summary>
    /// AiOn is the AI switch state. AiHasKey lets the switch turn AI on, and the switch can always
    /// turn an active AI off even when AiHasKey is false.
    /// </summary>
    public bool AiOn, AiHasKey;
    public event EventHandler LensToggled;
    public bool LensOn;
    /// <summary>
    /// Number of Lens spots actually drawn and hit-tested, capped at MaxFrames. With 15 labels only
    /// 12 rows appear and no add row is offered.
    /// </summary>
    private int LensListed() { return Math.Min(MaxFrames, LensLabels.Length); }
    /// <summary>
    /// Redraws only when the value changes and the window is showing. This lets the parent sync
    /// state without flicker or repainting a hidden form.
    /// </summary>
    public void SetLens(bool v) { if (LensOn != v) { LensOn = v; if (Visible) Render(); } }
    public event EventHandler AiToggled, AiSettingsRequested;
    public int Mode;                 // 0 bottom strip, 1 whole screen, 2 custom frames
    /// <summary>
    /// Kept equal to CustomLabels.Length whenever a custom frame is removed through the X, so the
    /// parent can read the new count.
    /// </summary>
    public int CustomCount;
    public const int Arrow = 10;     // triangle notch height above the top (bubble style)
    public int WholeStyle;           // 0 = one subtitle bar at the bottom, 1 = each text translated in place
    public event EventHandler WholeStyleChanged;
    public bool StoryOpen;
    public event EventHandler StoryHeightChanged;
    /// <summary>
    /// Height value shown for the bottom-strip story setting. Clicks step it by 5 and clamp it to
    /// 15..60 in OnMouseDown.
    /// </summary>
    public int StoryHeight = 35;
    // Echo-the-last-lines option. No-downside, so no caution note (unlike wait).
    public int HistoryCount;
    /// <summary>
    /// Raised after a history chip changes HistoryCount. Clicking the chip that is already selected
    /// raises nothing.
    /// </summary>
    public event EventHandler HistoryChanged;
    /// <summary>
    /// Layout constants in unscaled pixels. CardH is the fallback card height that CardHeightOf
    /// returns for row -1.
    /// </summary>
    public const int HeadH = 50, RowH = 48, SubH = 34, CardH = 120;
    public const int CardW = 372, MaxFrames = 12;
    /// <summary>
    /// HelpH + RowGap = 48 equals RowH, so the three helper rows fill exactly RowH * 3 in the
    /// AiLabTop calculation.
    /// </summary>
    const int LabH = 26, TileH = 94, TileW = 96, HelpH = 42, AiH = 58, RowGap = 6;
    // Helper rows stack in one column under their label; the AI row sits below them under its own label.
    int TilesTop() { return Arrow + HeadH + LabH; }
    /// <summary>
    /// The helper label sits below whatever sub rows are open. With Mode 0 and no Lens there are no
    /// sub rows, so this is 186 + 6 = 192. In Mode 2 with two frames there are three sub rows, and
    /// it moves down 102 px to 294.
    /// </summary>
    int HelpLabTop() { return SubStart() + SubRows() * SubH + 6; }
    int HelpTop() { return HelpLabTop() + LabH; }
    int AiLabTop() { return HelpTop() + RowH * 3 + 2; }
    int AiTop() { return AiLabTop() + LabH; }
    /// <summary>
    /// Bottom of the panel body: AI row top plus its height plus a 14 px margin. In Mode 0, AiTop
    /// is 390, so PanelHeight is 462.
    /// </summary>
    public int PanelHeight { get { return AiTop() + AiH + 14; } }
    public int FullWidth { get { return W + 2 + CardW; } }
    /// <summary>
    /// Largest surface any side card can need, so the host can reserve room for every hover card
    /// before it appears.
    /// </summary>
    public int FullHeight
    {
        get
        {
            int h = PanelHeight;
            // Walks all eight rows. Rows whose card would fall below the panel are not counted,
            // because they do not widen the side area.
            for (int row = 0; row < 8; row++)
                if (SideCard(row)) h = Math.Max(h, SurfaceOf(row).Height);
            return h;
        }
    }
    public event EventHandler LensAddRequested, LensRemoveRequested, LensEditRequested;
    /// <summary>
    /// Closes the story panel without raising an event. It is meant for the parent to call, and it
    /// redraws only when the form is visible.
    /// </summary>
    public void CloseStory() { if (StoryOpen) { StoryOpen = false; if (Visible) Render(); } }
    /// <summary>
    /// Takes the parent's value as is. The 15..60 clamp is applied only on the click path in
    /// OnMouseDown.
    /// </summary>
    public void SetStoryHeight(int v) { if (v != StoryHeight) { StoryHeight = v; if (Visible) Render(); } }
    /// <summary>
    /// Maps a row index to its on or off look. Rows 0 to 2 are exclusive through Mode. Row 5 counts
    /// as on only when AiOn is set and no AiBlock notice is active. Every other index falls through
    /// to LensOn.
    /// </summary>
    private bool StateOf(int row)
    {
        if (row < 3) return Mode == row;
        if (row == 7) return HistoryCount > 0;
        if (row == 4) return WaitOn;
        if (row == 3) return On;
        if (row == 5) return AiOn && string.IsNullOrEmpty(AiBlock);
        return LensOn;
    }
    public string[] CustomLabels = new string[0];
    /// <summary>
    /// Labels for Lens spots, drawn one per sub row while LensOn is set. They are replaced by
    /// SetLensLabels and shortened in place when a spot's X is clicked.
    /// </summary>
    public string[] LensLabels = new string[0];
    /// <summary>
    /// Replaces the labels only when the content differs element by element, so the parent can push
    /// the same list repeatedly without causing a redraw. A null input becomes an empty array.
    /// </summary>
    public void SetLensLabels(string[] l)
    {
        bool same = l != null && l.Length == LensLabels.Length;
        if (same) for (int i = 0; i < l.Length; i++) if (l[i] != LensLabels[i]) { same = false; break; }
        if (!same) { LensLabels = l ?? new string[0]; if (Visible) Render(); }
    }
    public int RemoveIndex = -1;     // custom frame removed from the list, read by the parent
    /// <summary>
    /// Index of the Lens spot just removed, set just before LensRemoveRequested fires so handlers
    /// can read it.
    /// </summary>
    public int LensRemoveIndex = -1;
    /// <summary>
    /// Shared by custom frame and Lens spot edits. EditRequested or LensEditRequested tells the
    /// parent which list the index refers to.
    /// </summary>
    public int EditIndex = -1;
    /// <summary>
    /// Subtitle line under the AI row's title. When it is empty, Notes[5] is shown instead.
    /// </summary>
    public string AiNote = "";
    /// <summary>
    /// Render publishes which listed spot the mouse is over: kind 2 for a custom frame, kind 6 for
    /// a Lens spot, -1 for none. The pair is volatile, so every read sees the latest write.
    /// </summary>
    public volatile int HoverSpotKind = -1;
    public volatile int HoverSpotIndex = -1;
    int hoverRow = -1;
    int hoverSub = -1;               // sub row under the hovered tile
    /// <summary>
    /// True when the hovered sub row is under its remove X. Hit sets it for x &gt;= 384 on listed
    /// rows.
    /// </summary>
    bool hoverCross;
    /// <summary>
    /// Screen point given to Open and reused on every Render, so redraws never move the window.
    /// </summary>
    private Point finalAt;
    public float PanelScale = 1f;    // drawing scale of the whole panel
    public event EventHandler Changed, WaitChanged, ModeChanged, PickRequested, ClearRequested, RemoveRequested, EditRequested;

    /// <summary>
    /// The first line before '\n' is drawn bold by DrawAiBlock. While this is non-empty, the AI row
    /// shows as off and its switch ignores clicks.
    /// </summary>
    public string AiBlock = "";      // a notice shown on the AI card instead of its demo (first line bold)
    /// <summary>
    /// Static, so it affects every instance. When set, SideCard returns false for all rows except
    /// row 5 with a notice, so most tutorial cards stop appearing.
    /// </summary>
    public static volatile bool CardsOff;

    /// <summary>
    /// Per-pixel alpha lets the rounded panel and its notch blend with the desktop. Dragging is off
    /// because clicks select rows.
    /// </summary>
    public TogglePill()
    {
        PerPixelAlpha = true;
        Draggable = false;
        Cursor = Cursors.Hand;
    }

    /// <summary>
    /// Fixed card height per row, sized to the demo each row draws. Row 5 uses 412 for the full
    /// style demo but only 136 when it shows the short AiBlock notice.
    /// </summary>
    private int CardHeightOf(int row)
    {
        if (row == 7) return 176;
        if (row < 0) return CardH;
        if (row == 6) return 214;
        if (row == 5) return string.IsNullOrEmpty(AiBlock) ? 412 : 136;
        if (row > 2) return row == 4 ? 178 : 118;
        return 156;
    }
    /// <summary>
    /// Rows 0 to 7 get a side card unless CardsOff is set. Row 5 with a notice gets one even when
    /// CardsOff is set. Negative rows never do.
    /// </summary>
    private bool SideCard(int row)
    {
        return !CardsOff && row >= 0 && (row <= 4 || row == 6 || row == 5 || row == 7) || row == 5 && !string.IsNullOrEmpty(AiBlock);
    }
    /// <summary>
    /// Side cards start 2 px right of the panel; any other card is left-aligned under it.
    /// </summary>
    private int CardLeftOf(int row) { return SideCard(row) ? W + 2 : 0; }
    /// <summary>
    /// Centres the card on its row, but never above the notch line. For example, row 0 in Mode 0
    /// has its centre at 86 + 47 = 133, and a 156 px card gives 133 - 78 = 55.
    /// </summary>
    private int CardTopOf(int row)
    {
        if (!SideCard(row)) return PanelHeight + 4;
        return Math.Max(Arrow, RowRect(row).Top + RowRect(row).Height / 2 - CardHeightOf(row) / 2);
    }
    /// <summary>
    /// Size of the bitmap Render needs. For row 5 with the demo in Mode 0, the height is max(462,
    /// 213 + 412) = 625 and the width is 440 + 2 + 372 = 814.
    /// </summary>
    public Size SurfaceOf(int row)
    {
        if (row < 0) return new Size(W, PanelHeight);
        if (SideCard(row)) return new Size(W + 2 + CardW, Math.Max(PanelHeight, CardTopOf(row) + CardHeightOf(row)));
        return new Size(CardW, PanelHeight + 4 + CardHeightOf(row));
    }

    /// <summary>
    /// The card shows only while the hovered row has a side card, the tutorial has not been muted
    /// by opening settings, and the parent has not marked the AI card as open.
    /// </summary>
    private bool TutorialVisible { get { return !cardMute && !aiCardOpen && SideCard(hoverRow); } }
    /// <summary>
    /// Set by the parent while its own AI card is up. Clearing it rebuilds hover from the real
    /// cursor position, so the tutorial returns under the mouse without needing a mouse move.
    /// </summary>
    public bool AiCardOpen
    {
        get { return aiCardOpen; }
        set
        {
            if (aiCardOpen == value) return;
            aiCardOpen = value;
            if (!value) RestoreTutorialHover(PointToClient(Control.MousePosition));
            if (Visible) Render();
            DemoClock();
        }
    }
    /// <summary>
    /// Re-runs the hit test on a client point converted back to unscaled units. Points outside the
    /// panel body give no hovered row. It also restarts the demo clock so the card animates from
    /// the start.
    /// </summary>
    private void RestoreTutorialHover(Point clientMouse)
    {
        cardMute = false;
        int mx = (int)(clientMouse.X / PanelScale), my = (int)(clientMouse.Y / PanelScale);
        int sub = -1; bool cross = false;
        hoverRow = mx >= 0 && mx < W && my >= 0 && my < PanelHeight ? Hit(mx, my, out sub, out cross) : -1;
        hoverSub = sub; hoverCross = cross;
        demoT0 = Environment.TickCount;
    }
    // Tutorial animations run on a clock restarted whenever the hovered row changes.
    int demoT0;
    /// <summary>
    /// Masking with 0x7fffffff keeps the elapsed time non-negative when TickCount wraps. The modulo
    /// then loops it, so Clock(3600) returns 0.0 up to just under 3.6 seconds.
    /// </summary>
    private double Clock(int ms) { return ((Environment.TickCount - demoT0) & 0x7fffffff) % ms / 1000.0; }
    Timer demo;
    /// <summary>
    /// Creates the 33 ms animation timer on first need and starts or stops it to match whether a
    /// tutorial card is visible. The Tick handler checks the same condition and stops itself, so a
    /// card that disappears without a DemoClock call still halts the timer.
    /// </summary>
    private void DemoClock()
    {
        bool live = Visible && TutorialVisible;
        if (live && demo == null)
        {
            demo = new Timer { Interval = 33 };
            demo.Tick += delegate { if (!Visible || !TutorialVisible) { demo.Stop(); return; } Render(); };
        }
        if (live) demo.Start();
        else if (demo != null) demo.Stop();
    }
    Timer indTimer;
    float indX = -1, indTarget = -1; // the focus marker glides to where you hover
    bool cardMute;                 // stop the tutorial once a row's setting is opened
    bool aiCardOpen;
    int pressRow = -1, pressT0;    // the surface a tap has just depressed
    Timer pressTimer;
    /// <summary>
    /// Pays each surface's first-draw cost up front: one throwaway bitmap per hover state from -1
    /// to 7, drawn exactly as Render would. hoverRow is borrowed during the loop and reset to -1
    /// afterwards.
    /// </summary>
    public void Warm()
    {
        // Reading Handle forces the native window to be created now rather than on first show.
        IntPtr force = Handle; GC.KeepAlive(force);
        // Draw every surface once up front so the first hover does not stall
        for (int row = -1; row < 8; row++)
        {
            hoverRow = row;
            Size size = SurfaceOf(SideCard(row) ? row : -1);
            using (Bitmap b = PanelPill.Make(size.Width, size.Height))
            using (Graphics g = Graphics.FromImage(b))
            { g.SmoothingMode = SmoothingMode.AntiAlias; Draw(g, size.Width, size.Height, SideCard(row)); }
        }
        hoverRow = -1;
    }
    /// <summary>
    /// Starts the tile tap ripple. The 16 ms timer keeps redrawing until 520 ms have passed,
    /// slightly longer than the 480 ms animation in Draw, then clears pressRow so the last frame is
    /// erased.
    /// </summary>
    void StartPress(int row)
    {
        pressRow = row; pressT0 = Environment.TickCount;
        if (pressTimer == null)
        {
            pressTimer = new Timer { Interval = 16 };
            pressTimer.Tick += delegate
            {
                if (!Visible || ((Environment.TickCount - pressT0) & 0x7fffffff) > 520)
                { pressTimer.Stop(); pressRow = -1; if (Visible) Render(); return; }
                Render();
            };
        }
        pressTimer.Start();
        Render();
    }

    /// <summary>
    /// Lazily creates the focus bar's glide timer and starts it only if it is not already running.
    /// Draw calls this every frame while the bar is off target, so without the Enabled check the
    /// timer would restart repeatedly.
    /// </summary>
    void EnsureInd()
    {
        if (indTimer == null)
        {
            indTimer = new Timer { Interval = 16 };
            indTimer.Tick += delegate
            {
                if (!Visible) { indTimer.Stop(); return; }
                // Moves 28% of the remaining gap each tick. Going from tile 0 (centre 62) to tile
                // 1 (centre 166), the first step covers about 29 px, and the bar snaps once it is
                // within 0.6 px.
                indX += (indTarget - indX) * 0.28f;
                if (Math.Abs(indX - indTarget) < 0.6f) { indX = indTarget; indTimer.Stop(); }
                Render();
            };
        }
        if (!indTimer.Enabled) indTimer.Start();
    }

    // Mode tiles and Lens sit in one row; helper rows and the AI row run full width below.
    Rectangle RowRect(int i)
    {
        // The three mode tiles and Lens share one row of 96 px tiles spaced 104 px apart, at x =
        // 14, 118, 222 and 326. Lens takes slot 3 even though its row index is 6.
        if (i < 3 || i == 6) return new Rectangle(14 + (i == 6 ? 3 : i) * (TileW + 8), TilesTop(), TileW, TileH);
        if (i == 5) return new Rectangle(14, AiTop(), W - 28, AiH);
        // Rows 3, 4 and 7 stack in that order, 48 px apart, below the helper label.
        return new Rectangle(14, HelpTop() + (i == 4 ? 1 : i == 7 ? 2 : 0) * (HelpH + RowGap), W - 28, HelpH);   // name toggle, wait, then history
    }
    int RowTop(int i) { return RowRect(i).Top; }
    /// <summary>
    /// Number of sub rows below the tiles. Lens takes precedence over Mode. For a list, one extra
    /// dashed add row appears until MaxFrames is reached, so 3 custom frames give 4 rows and 12
    /// give 12. Mode 1 always has its 2 style choices, and Mode 0 has none.
    /// </summary>
    int SubRows() { return LensOn ? (LensListed() + (LensListed() < MaxFrames ? 1 : 0)) : Mode == 1 ? 2 : Mode != 2 ? 0 : Listed() + (Listed() < MaxFrames ? 1 : 0); }
    int SubStart() { return TilesTop() + TileH + 6; }
    int Listed() { return Mode == 2 ? Math.Min(MaxFrames, CustomLabels.Length) : 0; }
    /// <summary>
    /// Returns the speed label for a row, its colour and a level from 4 (fastest) down to 0. Row 3
    /// and out-of-range rows return null, so no label is drawn for them.
    /// </summary>
    string Speed(int row, out Color tone, out int level)
    {
        Color fast = Color.FromArgb(255, 60, 220, 135), medium = Color.FromArgb(255, 150, 225, 90), slow = Color.FromArgb(255, 255, 196, 60), verySlow = Color.FromArgb(255, 255, 120, 80);
        level = 0;
        if (row == 0) { tone = fast; level = 4; return "เร็วมาก"; }
        if (row == 1) { tone = slow; level = 2; return "ปานกลาง"; }
        // Custom mode rates itself by frame count: 0 or 1 frames give level 4, 2 frames give level
        // 3, and 3 or more give level 2.
        if (row == 2) { int n = Listed(); if (n <= 1) { tone = fast; level = 4; return "เร็วมาก"; } if (n == 2) { tone = medium; level = 3; return "เร็ว"; } tone = slow; level = 2; return "ปานกลาง"; }
        if (row == 4) { tone = verySlow; level = 1; return "ช้า"; }
        if (row == 5) { tone = verySlow; level = 1; return "ช้า"; }     // the AI tile is slow too
        if (row == 6) { tone = Color.FromArgb(255, 255, 107, 107); level = 0; return "ช้ามาก"; }      // Lens sends the picture away for translation
        tone = Color.Gray; return null;
    }
    /// <summary>
    /// Records the position and clears hover, then renders before Show so the first frame shown
    /// already has content.
    /// </summary>
    public void Open(Point at) { finalAt = at; hoverRow = hoverSub = -1; Render(); if (!Visible) Show(); }
    /// <summary>
    /// Hides the panel, stops the tutorial timer and clears the hover spot so the parent stops
    /// highlighting a frame.
    /// </summary>
    public void Dismiss() { if (Visible) Hide(); if (demo != null) demo.Stop(); HoverSpotKind = -1; HoverSpotIndex = -1; }

    #region Pill drawing (styled like the floating bubble)
    /// <summary>
    /// Draws a row's line icon around (cx, cy) at 78% scale. The scale is applied about the centre
    /// through a translate, scale, translate sequence, and the graphics state is saved so the
    /// caller's transform is restored afterwards.
    /// </summary>
    static void PanelIcon(Graphics g, int kind, float cx, float cy, Color ink)
    {
        GraphicsState st = g.Save();
        g.TranslateTransform(cx, cy); g.ScaleTransform(0.78f, 0.78f); g.TranslateTransform(-cx, -cy);
        using (Pen pen = new Pen(ink, 2.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round, LineJoin = LineJoin.Round })
        {
            // Kind 7 returns early, so it must restore the saved state itself; otherwise the 0.78
            // scale would leak into the rest of the draw.
            if (kind == 7)
            {
                for (int i = 0; i < 3; i++)
                {
                    using (Pen stack = new Pen(Color.FromArgb(255 - i * 70, ink), 2.4f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                        g.DrawLine(stack, cx - (11 - i * 2), cy + 8 - i * 8, cx + (11 - i * 2), cy + 8 - i * 8);
                }
                g.Restore(st); return;
            }
            if (kind == 0)
            {
                g.DrawRectangle(pen, cx - 14, cy - 12, 28, 21);
                using (SolidBrush sb = new SolidBrush(ink)) g.FillRectangle(sb, cx - 10, cy + 2, 20, 4.5f);
                g.DrawLine(pen, cx - 6, cy + 13, cx + 6, cy + 13);
            }
            else if (kind == 1)
            {
                float s = 13, a = 6;
                g.DrawLines(pen, new PointF[] { new PointF(cx - s, cy - s + a), new PointF(cx - s, cy - s), new PointF(cx - s + a, cy - s) });
                g.DrawLines(pen, new PointF[] { new PointF(cx + s - a, cy - s), new PointF(cx + s, cy - s), new PointF(cx + s, cy - s + a) });
                g.DrawLines(pen, new PointF[] { new PointF(cx + s, cy + s - a), new PointF(cx + s, cy + s), new PointF(cx + s - a, cy + s) });
                g.DrawLines(pen, new PointF[] { new PointF(cx - s + a, cy + s), new PointF(cx - s, cy + s), new PointF(cx - s, cy + s - a) });
                g.DrawLine(pen, cx - 6, cy, cx + 6, cy);
            }
            else if (kind == 2)
            {
                using (Pen d = new Pen(ink, 2.2f) { DashStyle = DashStyle.Dash }) g.DrawRectangle(d, cx - 13, cy - 10, 26, 20);
                g.DrawLines(pen, new PointF[] { new PointF(cx + 4, cy + 2), new PointF(cx + 4, cy + 14), new PointF(cx + 8, cy + 10), new PointF(cx + 12, cy + 16) });
            }
            else if (kind == 3)
            {
                g.DrawEllipse(pen, cx - 6, cy - 14, 12, 12);
                g.DrawArc(pen, cx - 13, cy, 26, 22, 200, 140);
                g.DrawLine(pen, cx - 12, cy + 9, cx + 12, cy + 9);
            }
            else if (kind == 6)
            {
                // a picture: frame, skyline and a base line
                g.DrawRectangle(pen, cx - 13, cy - 11, 26, 22);
                g.DrawLines(pen, new PointF[] { new PointF(cx - 13, cy + 2), new PointF(cx - 6, cy - 5), new PointF(cx, cy + 1), new PointF(cx + 5, cy - 3), new PointF(cx + 13, cy + 3) });
                g.DrawLine(pen, cx - 8, cy + 7, cx + 8, cy + 7);
            }
            else if (kind == 5)
            {
                g.DrawRectangle(pen, cx - 9, cy - 9, 18, 18);
                float[] pins = { -5f, 0f, 5f };
                foreach (float p in pins)
                {
                    float o = p;
                    g.DrawLine(pen, cx + o, cy - 13, cx + o, cy - 9);
                    g.DrawLine(pen, cx + o, cy + 9, cx + o, cy + 13);
                    g.DrawLine(pen, cx - 13, cy + o, cx - 9, cy + o);
                    g.DrawLine(pen, cx + 9, cy + o, cx + 13, cy + o);
                }
                g.DrawLines(pen, new PointF[] { new PointF(cx, cy - 5), new PointF(cx + 1.4f, cy - 1.4f), new PointF(cx + 5, cy), new PointF(cx + 1.4f, cy + 1.4f), new PointF(cx, cy + 5), new PointF(cx - 1.4f, cy + 1.4f), new PointF(cx - 5, cy), new PointF(cx - 1.4f, cy - 1.4f), new PointF(cx, cy - 5) });
            }
            else
            {
                g.DrawEllipse(pen, cx - 13, cy - 13, 26, 26);
                g.DrawLines(pen, new PointF[] { new PointF(cx, cy - 7), new PointF(cx, cy), new PointF(cx + 6, cy + 4) });
            }
        }
        g.Restore(st);
    }


    /// <summary>
    /// Eight teeth, one every 45 degrees, are drawn as thick radial strokes from 0.7r to r. A
    /// filled ring of radius 0.78r goes over their inner ends, and a hole in the panel colour is
    /// punched at 0.34r. The caller's smoothing mode is restored at the end.
    /// </summary>
    static void Gear(Graphics g, float cx, float cy, float r, Color ink)
    {
        SmoothingMode keep = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        using (SolidBrush ring = new SolidBrush(ink))
        using (SolidBrush hole = new SolidBrush(Color.FromArgb(255, 16, 16, 18)))
        using (Pen tooth = new Pen(ink, r * 0.42f) { StartCap = LineCap.Flat, EndCap = LineCap.Flat })
        {
            for (int i = 0; i < 8; i++)
            {
                double a = i * Math.PI / 4.0;
                g.DrawLine(tooth, cx + (float)Math.Cos(a) * r * 0.7f, cy + (float)Math.Sin(a) * r * 0.7f,
                                 cx + (float)Math.Cos(a) * r, cy + (float)Math.Sin(a) * r);
            }
            g.FillEllipse(ring, cx - r * 0.78f, cy - r * 0.78f, r * 1.56f, r * 1.56f);
            g.FillEllipse(hole, cx - r * 0.34f, cy - r * 0.34f, r * 0.68f, r * 0.68f);
        }
        g.SmoothingMode = keep;
    }
    /// <summary>
    /// A 40 x 22 track with an 18 px knob. The knob sits at x + 2 when off and x + 20 when on,
    /// leaving 2 px of margin on either side.
    /// </summary>
    internal static void Switch(Graphics g, float x, float y, bool on)
    {
        RectangleF r = new RectangleF(x, y, 40, 22);
        using (GraphicsPath p = PanelPill.Round(r, 11))
        using (SolidBrush track = new SolidBrush(on ? Color.FromArgb(255, 242, 138, 22) : Color.FromArgb(255, 112, 116, 128)))
            g.FillPath(track, p);
        float kx = on ? x + 40 - 20 : x + 2;
        g.FillEllipse(Brushes.White, kx, y + 2, 18, 18);
    }

    /// <summary>
    /// Paints the whole surface in unscaled units: panel body and notch, headings, all eight rows,
    /// the focus bar, whichever sub-row list applies, and finally the hover card. The card is drawn
    /// last so it sits on top, and only when card is true.
    /// </summary>
    private void Draw(Graphics g, int width, int height, bool card)
    {
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
        // The bitmap is reused across frames in Warm and fresh in Render; clearing to transparent
        // keeps everything outside the rounded shapes see-through for per-pixel alpha.
        g.Clear(Color.Transparent);
        int H = PanelHeight;
        Rectangle panel = new Rectangle(0, Arrow, W, H - Arrow);
        using (GraphicsPath p = PanelPill.Round(panel, 22))
        {
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 16, 16, 18)))
                g.FillPath(fill, p);
            using (Pen edge = new Pen(Color.FromArgb(255, 70, 72, 80), 1))
                g.DrawPath(edge, p);
        }
        // The notch triangle has its apex at (52, 1) and its base one pixel into the panel body,
        // so no seam shows between the two fills.
        using (SolidBrush tri = new SolidBrush(Color.FromArgb(255, 16, 16, 18)))
            g.FillPolygon(tri, new Point[] { new Point(40, Arrow + 1), new Point(52, 1), new Point(64, Arrow + 1) });

        Color orange = Color.FromArgb(255, 242, 138, 22);
        using (Font title = new Font("Leelawadee UI", 12.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (Font sub = new Font("Leelawadee UI", 9f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font rowFont = new Font("Leelawadee UI", 10f, FontStyle.Bold, GraphicsUnit.Point))
        using (Font rowSub = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font pill = new Font("Leelawadee UI", 9f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat sfL = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (StringFormat sfC = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (SolidBrush grey = new SolidBrush(Color.FromArgb(255, 150, 154, 166)))
        {
            g.DrawString("โหมดการแปล", title, Brushes.White, new RectangleF(20, Arrow + 6, W - 40, 24), sfL);
            g.DrawString("ชี้เมาส์ที่แถวเพื่อดูวิธีใช้", sub, grey, new RectangleF(20, Arrow + 28, W - 40, 18), sfL);
            // Small grey section labels above each group of rows.
            using (Font lab = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
            using (SolidBrush labC = new SolidBrush(Color.FromArgb(255, 122, 126, 138)))
            { g.DrawString("วิธีอ่านซับ", lab, labC, new RectangleF(20, TilesTop() - LabH + 3, W - 40, 20), sfL); g.DrawString("ตัวช่วย", lab, labC, new RectangleF(20, HelpLabTop() + 3, W - 40, 20), sfL); g.DrawString("ตัวแปล", lab, labC, new RectangleF(20, AiLabTop() + 3, W - 40, 20), sfL); }

            // Labels in row-index order 0 to 7, matching StateOf, Speed and RowRect. Changing the
            // order here means changing every one of those.
            string[] labels = { "ซับล่างจอ", "ทั้งจอ", "กำหนดเอง", "ไม่แสดงชื่อตัวละคร", "รอซับขึ้นครบ", "แปลด้วย AI (API)", "Lens", "ประวัติคำแปล" };
            for (int i = 0; i < 8; i++)
            {
                Rectangle r = RowRect(i);
                bool on = StateOf(i);
                // While Lens is on, the mode tiles show as off.
                if (LensOn && i < 3) on = false;
                // A row counts as hovered only when the cursor is on the row itself, not on one of
                // its sub rows.
                bool hovered = hoverRow == i && hoverSub < 0;
                Color tone; int level;
                string sp = Speed(i, out tone, out level);

                if (i < 3 || i == 6)           // the overlay modes + Lens, all one size
                {
                    using (GraphicsPath p = PanelPill.Round(r, 14))
                    {
                        using (SolidBrush fill = new SolidBrush(on ? Color.FromArgb(255, 33, 24, 15) : hovered ? Color.FromArgb(255, 36, 36, 40) : Color.FromArgb(255, 26, 26, 29)))
                            g.FillPath(fill, p);
                        using (Pen rim = new Pen(on ? orange : Color.FromArgb(255, 56, 58, 66), on ? 1.6f : 1))
                            g.DrawPath(rim, p);
                    }
                    if (i == pressRow)
                    {   // a tap flashes the tile and sends a ring outward
                        // pt runs from 0 to 1 over 480 ms. grow = 1 - (1 - pt)^3 eases out, so at
                        // pt = 0.5 the ring has grown 0.875 * 9 ≈ 7.9 px while its alpha has
                        // halved to 110.
                        double pt = Math.Min(1.0, ((Environment.TickCount - pressT0) & 0x7fffffff) / 480.0);
                        double grow = 1 - Math.Pow(1 - pt, 3);
                        using (GraphicsPath p = PanelPill.Round(r, 14))
                        using (SolidBrush flash = new SolidBrush(Color.FromArgb((int)(80 * (1 - pt)), orange)))
                            g.FillPath(flash, p);
                        using (GraphicsPath p = PanelPill.Round(RectangleF.Inflate(r, (float)(9 * grow), (float)(9 * grow)), 14 + (float)(9 * grow)))
                        using (Pen ring = new Pen(Color.FromArgb((int)(220 * (1 - pt)), orange), (float)(3 - 1.5 * pt)))
                            g.DrawPath(ring, p);
                    }
                    PanelIcon(g, i, r.Left + r.Width / 2f, r.Top + 27, on ? orange : Color.FromArgb(255, 205, 208, 218));
                    g.DrawString(labels[i], rowFont, Brushes.White, new RectangleF(r.Left, r.Top + 46, r.Width, 20), sfC);
                    if (i == 0)
                        Gear(g, r.Right - 15, r.Top + 15, 7, StoryOpen ? orange : Color.FromArgb(255, 170, 174, 186));
                    if (sp != null)
                        using (Font f = new Font("Leelawadee UI", 7.5f, FontStyle.Bold, GraphicsUnit.Point))
                        using (SolidBrush tb = new SolidBrush(tone))
                            g.DrawString(sp, f, tb, new RectangleF(r.Left, r.Top + 66, r.Width, 18), sfC);
                }
                else          // wider list rows: icon + label + speed + switch (or chips)
                {
                    bool aiRow = i == 5;
                    using (GraphicsPath p = PanelPill.Round(r, 14))
                    {
                        using (SolidBrush fill = new SolidBrush(aiRow ? Color.FromArgb(255, hovered ? 20 : 16, hovered ? 34 : 28, hovered ? 48 : 38) : hovered ? Color.FromArgb(255, 36, 36, 40) : Color.FromArgb(255, 26, 26, 29)))
                            g.FillPath(fill, p);
                        using (Pen rim = new Pen(aiRow ? Color.FromArgb(255, 31, 58, 82) : Color.FromArgb(255, 44, 44, 50), 1))
                            g.DrawPath(rim, p);
                    }
                    float ly = r.Top + r.Height / 2f;
                    PanelIcon(g, i, r.Left + 24, ly, aiRow ? Color.FromArgb(255, 84, 170, 255) : on ? Color.White : Color.FromArgb(255, 205, 208, 218));
                    if (aiRow)
                    {
                        // The AI row adds a note line under its title.
                        using (SolidBrush aiHead = new SolidBrush(Color.FromArgb(255, 84, 170, 255)))
                            g.DrawString(labels[i], rowFont, aiHead, new RectangleF(r.Left + 50, r.Top + 8, r.Width - 50 - 140, 22), sfL);
                        // An explicit AiNote takes priority over the default note.
                        g.DrawString(string.IsNullOrEmpty(AiNote) ? Notes[5] : AiNote, rowSub, grey, new RectangleF(r.Left + 50, r.Top + 30, r.Width - 50 - 130, 18), sfL);
                    }
                    else
                        g.DrawString(labels[i], rowFont, Brushes.White, new RectangleF(r.Left + 50, r.Top, r.Width - 50 - 120, r.Height), sfL);
                    if (sp != null)
                        using (Font f = new Font("Leelawadee UI", 7.5f, FontStyle.Bold, GraphicsUnit.Point))
                        using (StringFormat pf = new StringFormat(StringFormat.GenericTypographic))
                        using (SolidBrush tb = new SolidBrush(tone))
                        {
                            float tw = g.MeasureString(sp, f, 300, pf).Width;
                            // Right-aligns the speed label 12 px left of the switch, which starts
                            // at r.Right - 52.
                            // On the AI row the label moves a further 28 px left to clear the cog.
                            float x = r.Right - 12 - 40 - 12 - tw - (aiRow ? 28 : 0);
                            g.DrawString(sp, f, tb, new RectangleF(x, ly - 10, tw + 8, 20), sfL);
                        }
                    if (i == 7)
                        DrawHistChips(g, r, ly, pill, sfC);
                    else
                        Switch(g, r.Right - 12 - 40, ly - 11, on);
                    // the AI row also gets a cog beside its switch
                    if (aiRow) Gear(g, r.Right - 12 - 40 - 22, ly, 9, hoverRow == 5 ? Color.White : Color.FromArgb(255, 170, 174, 186));
                }
            }

            // The orange focus bar under the focused tile (the active mode, or Lens) slides to match.
            Rectangle activeR = RowRect(LensOn ? 6 : Mode);
            // The bar targets the Lens tile while Lens is on, otherwise the current mode's tile.
            indTarget = activeR.Left + activeR.Width / 2f;
            // On the first draw indX is -1, so the bar jumps straight to the target instead of
            // gliding in from the left edge.
            if (indX < 0) indX = indTarget;
            using (GraphicsPath mark = PanelPill.Round(new RectangleF(indX - 22, activeR.Bottom - 8, 44, 4), 2))
            using (SolidBrush mb = new SolidBrush(orange))
                g.FillPath(mb, mark);
            // The timer is started only while there is still a gap to close, so once the bar has
            // settled, redraws do not keep it ticking.
            if (Math.Abs(indX - indTarget) > 0.6f) EnsureInd();

            if (LensOn)
            {
                // Up to MaxFrames spots to read + the add row
                int spotRows = LensListed() + (LensListed() < MaxFrames ? 1 : 0);
                // Each spot row is 30 px tall on a 34 px pitch from SubStart. It spans x = 26 to
                // 414, which puts its remove X at 386 to 406; Hit's x >= 384 test is built around
                // that position.
                for (int j = 0; j < spotRows; j++)
                {
                    int ty = SubStart() + j * SubH;
                    Rectangle tr = new Rectangle(26, ty + 2, W - 52, 30);
                    bool added = j < LensListed();
                    bool sHover = hoverRow == 6 && hoverSub == j;
                    using (GraphicsPath tp = PanelPill.Round(tr, 14))
                    {
                        using (SolidBrush fill = new SolidBrush(Color.FromArgb(sHover ? 34 : 18, 255, 255, 255)))
                            g.FillPath(fill, tp);
                        using (Pen rim = new Pen(added ? Color.FromArgb(120, 70, 215, 130) : Color.FromArgb(150, orange), 1.2f) { DashStyle = added ? DashStyle.Solid : DashStyle.Dash })
                            g.DrawPath(rim, tp);
                    }
                    if (added)
                    {
                        // A readable spot: numbered, tinted green, re-pickable, and removable
                        using (SolidBrush num = new SolidBrush(Color.FromArgb(255, 70, 215, 130)))
                            g.FillEllipse(num, tr.Left + 8, tr.Top + 5, 20, 20);
                        using (SolidBrush nt = new SolidBrush(Color.FromArgb(255, 10, 40, 24)))
                            g.DrawString((j + 1).ToString(), pill, nt, new RectangleF(tr.Left + 8, tr.Top + 5, 20, 20), sfC);
                        g.DrawString(LensLabels[j], rowSub, Brushes.White, new RectangleF(tr.Left + 34, tr.Top, tr.Width - 34 - 36, tr.Height), sfL);
                        Rectangle rm = new Rectangle(tr.Right - 28, tr.Top + 5, 20, 20);
                        bool rmHover = sHover && hoverCross;
                        using (SolidBrush rmFill = new SolidBrush(rmHover ? Color.FromArgb(255, 235, 80, 80) : Color.FromArgb(70, 255, 255, 255)))
                            g.FillEllipse(rmFill, rm);
                        using (Pen rmPen = new Pen(Color.White, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                        {
                            g.DrawLine(rmPen, rm.Left + 6, rm.Top + 6, rm.Right - 6, rm.Bottom - 6);
                            g.DrawLine(rmPen, rm.Right - 6, rm.Top + 6, rm.Left + 6, rm.Bottom - 6);
                        }
                    }
                    else
                    {
                        using (SolidBrush b = new SolidBrush(orange)) g.FillEllipse(b, tr.Left + 8, tr.Top + 5, 20, 20);
                        using (Pen x = new Pen(Color.FromArgb(255, 30, 24, 14), 2.4f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                        {
                            g.DrawLine(x, tr.Left + 18, tr.Top + 10, tr.Left + 18, tr.Top + 20);
                            g.DrawLine(x, tr.Left + 13, tr.Top + 15, tr.Left + 23, tr.Top + 15);
                        }
                        using (SolidBrush lb = new SolidBrush(orange))
                            g.DrawString("＋ เพิ่มจุดที่ " + (j + 1), pill, lb, new RectangleF(tr.Left + 34, tr.Top, tr.Width - 34, tr.Height), sfL);
                    }
                }
            }
            else if (Mode == 1)
            {
                // How whole-screen text is shown
                string[] styles = { "แปลซับด้านล่าง เฉพาะอันหลัก", "แปลทับข้อความบนจอ" };
                for (int i = 0; i < 2; i++)
                {
                    int ty = SubStart() + i * SubH;
                    Rectangle tr = new Rectangle(26, ty + 2, W - 52, 30);
                    bool pickStyle = WholeStyle == i;
                    bool sHover = hoverRow == 1 && hoverSub == i;
                    using (GraphicsPath tp = PanelPill.Round(tr, 14))
                    {
                        using (SolidBrush fill = new SolidBrush(Color.FromArgb(sHover ? 34 : 18, 255, 255, 255)))
                            g.FillPath(fill, tp);
                        using (Pen rim = new Pen(pickStyle ? orange : Color.FromArgb(90, 255, 255, 255), pickStyle ? 1.6f : 1f))
                            g.DrawPath(rim, tp);
                    }
                    Rectangle circ = new Rectangle(tr.Left + 10, tr.Top + 6, 18, 18);
                    using (Pen ring = new Pen(pickStyle ? orange : Color.FromArgb(255, 150, 154, 166), 2f)) g.DrawEllipse(ring, circ);
                    if (pickStyle)
                        using (SolidBrush dot = new SolidBrush(orange)) g.FillEllipse(dot, circ.Left + 4, circ.Top + 4, 10, 10);
                    g.DrawString(styles[i], rowSub, Brushes.White, new RectangleF(tr.Left + 38, tr.Top, tr.Width - 44, tr.Height), sfL);
                }
            }

            // The custom-frame list is drawn only in Mode 2. With Mode 0, SubRows is already 0.
            // Mode 1 and Lens draw their own lists above. When the story panel is open, nothing is
            // drawn here even though SubRows still reserves space for the list.
            int show = Mode == 1 || LensOn || StoryOpen ? 0 : SubRows();
            for (int si = 0; si < show; si++)
            {
                int ty = SubStart() + si * SubH;
                Rectangle tr = new Rectangle(26, ty + 2, W - 52, 30);
                bool added = si < Listed();
                bool sHover = hoverRow == 2 && hoverSub == si;
                using (GraphicsPath tp = PanelPill.Round(tr, 14))
                {
                    using (SolidBrush fill = new SolidBrush(Color.FromArgb(sHover ? 34 : 18, 255, 255, 255)))
                        g.FillPath(fill, tp);
                    using (Pen rim = new Pen(added ? Color.FromArgb(120, 70, 215, 130) : Color.FromArgb(150, orange), 1.2f) { DashStyle = added ? DashStyle.Solid : DashStyle.Dash })
                        g.DrawPath(rim, tp);
                }
                if (added)
                {
                    using (SolidBrush num = new SolidBrush(Color.FromArgb(255, 70, 215, 130)))
                        g.FillEllipse(num, tr.Left + 8, tr.Top + 5, 20, 20);
                    using (SolidBrush nt = new SolidBrush(Color.FromArgb(255, 10, 40, 24)))
                        g.DrawString((si + 1).ToString(), pill, nt, new RectangleF(tr.Left + 8, tr.Top + 5, 20, 20), sfC);
                    g.DrawString(CustomLabels[si], rowSub, Brushes.White, new RectangleF(tr.Left + 34, tr.Top, tr.Width - 34 - 36, tr.Height), sfL);
                    // Hover text offers the edit; the X retires it.
                    if (sHover && !hoverCross)
                        using (SolidBrush hb = new SolidBrush(Color.FromArgb(255, 120, 230, 160)))
                            g.DrawString("แก้ไข", pill, hb, new RectangleF(tr.Right - 84, tr.Top, 52, tr.Height), sfC);
                    Rectangle rm = new Rectangle(tr.Right - 28, tr.Top + 5, 20, 20);
                    bool rmHover = sHover && hoverCross;
                    using (SolidBrush rmFill = new SolidBrush(rmHover ? Color.FromArgb(255, 235, 80, 80) : Color.FromArgb(70, 255, 255, 255)))
                        g.FillEllipse(rmFill, rm);
                    using (Pen rmPen = new Pen(Color.White, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    {
                        g.DrawLine(rmPen, rm.Left + 6, rm.Top + 6, rm.Right - 6, rm.Bottom - 6);
                        g.DrawLine(rmPen, rm.Right - 6, rm.Top + 6, rm.Left + 6, rm.Bottom - 6);
                    }
                }
                else
                {
                    using (SolidBrush b = new SolidBrush(orange)) g.FillEllipse(b, tr.Left + 8, tr.Top + 5, 20, 20);
                    using (Pen x = new Pen(Color.FromArgb(255, 30, 24, 14), 2.4f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    {
                        g.DrawLine(x, tr.Left + 18, tr.Top + 10, tr.Left + 18, tr.Top + 20);
                        g.DrawLine(x, tr.Left + 13, tr.Top + 15, tr.Left + 23, tr.Top + 15);
                    }
                    using (SolidBrush lb = new SolidBrush(orange))
                        g.DrawString("กดเพื่อเลือกจุดที่ " + (si + 1), pill, lb, new RectangleF(tr.Left + 34, tr.Top, tr.Width - 34, tr.Height), sfL);
                }
            }
        }
        // The card is drawn in its own coordinate space, with its top-left corner moved to the
        // origin. ResetTransform then clears the translation, including the PanelScale scale that
        // Render applied; nothing further is drawn after this point.
        if (card && hoverRow >= 0)
        {
            g.TranslateTransform(CardLeftOf(hoverRow), CardTopOf(hoverRow));
            DrawCard(g, new Rectangle(0, 0, CardW, CardHeightOf(hoverRow)), hoverRow);
            g.ResetTransform();
        }
    }

    /// <summary>
    /// Draws the card frame, title and on/off chip for row i, then hands off to that row's demo.
    /// The order of the checks matters. Row 5 chooses between the style demo and the notice. Row 1
    /// shows the whole-screen style demo only in Mode 1 with a style sub row hovered. Rows 0 to 2
    /// otherwise get the monitor demo, and rows 3 and 4 fall through to DrawDemo.
    /// </summary>
    void DrawCard(Graphics g, Rectangle r, int i)
    {
        using (GraphicsPath p = PanelPill.Round(r, 18))
        {
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 14, 14, 16)))
                g.FillPath(fill, p);
            using (Pen edge = new Pen(Color.FromArgb(255, 70, 72, 80), 1))
                g.DrawPath(edge, p);
        }
        using (Font head = new Font("Leelawadee UI", 10.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (Font chip = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat sfL = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (StringFormat sfC = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            g.DrawString(Titles[i], head, Brushes.White, new RectangleF(16, 8, 262, 24), sfL);
            DrawChipLike(g, new RectangleF(294, 10, 62, 20), StateOf(i), chip, sfC);
        }
        if (i == 5)
        {
            if (string.IsNullOrEmpty(AiBlock)) DrawAiDemo(g);
            else DrawAiBlock(g);
            return;
        }
        if (i == 7) { DrawHistoryDemo(g); return; }
        if (i == 6) { DrawLensDemo(g); return; }
        if (i == 1 && Mode == 1 && hoverSub >= 0) { DrawWholeDemo(g, hoverSub); return; }
        if (i <= 2) { DrawMonitorDemo(g, i); return; }
        DrawDemo(g, i, 44);
        if (i == 4) DrawWaitNote(g);
    }

    /// <summary>
    /// Four 30 x 24 chips on a 34 px pitch. The row spans 14 to 426, so x0 = 426 - 144 = 282 and
    /// the chips cover 282–312, 316–346, 350–380 and 384–414. OnMouseDown repeats this arithmetic
    /// to hit-test them, so the two must change together.
    /// </summary>
    void DrawHistChips(Graphics g, Rectangle rc, float mid, Font font, StringFormat middle)
    {
        Color orange = Color.FromArgb(255, 242, 138, 22);
        int x0 = rc.Right - 12 - 120 - 12;   // ปิด 1 2 3, the last chip ending 12px inside the row
        string[] names = { "ปิด", "1", "2", "3" };
        for (int n = 0; n < 4; n++)
        {
            RectangleF cell = new RectangleF(x0 + n * 34, mid - 12, 30, 24);
            bool on = HistoryCount == n;
            using (GraphicsPath p = PanelPill.Round(cell, 9))
            {
                using (SolidBrush fill = new SolidBrush(on ? Color.FromArgb(255, 60, 40, 18) : Color.FromArgb(255, 38, 38, 44)))
                    g.FillPath(fill, p);
                using (Pen rim = new Pen(on ? orange : Color.FromArgb(255, 70, 72, 80), on ? 1.4f : 1f))
                    g.DrawPath(rim, p);
            }
            using (SolidBrush tx = new SolidBrush(on ? Color.White : Color.FromArgb(255, 150, 154, 166)))
                g.DrawString(names[n], font, tx, cell, middle);
        }
    }
    /// <summary>
    /// A 5.2 s loop that shows four lines in turn, advancing every 1.3 s, while earlier lines stack
    /// above the current one.
    /// </summary>
    void DrawHistoryDemo(Graphics g)
    {
        // A ticker panel: the current line at the bottom, earlier lines stacked above it in grey.
        // The row's chip setting decides how far back it reaches (2 while off).
        double t = Clock(5200);
        int n = (int)(t / 1.3); if (n > 3) n = 3;
        double q = t - n * 1.3;
        string[] lines = { "ไปกันเถอะ", "ระวังข้างหลัง!", "ฉันจะคุ้มกันเอง", "ได้เลย ลุยกัน" };
        // When history is off, the demo still shows two earlier lines so the user can see what
        // turning it on looks like.
        int back = HistoryCount > 0 ? HistoryCount : 2;
        Rectangle pn = new Rectangle(16, 40, 340, 92);
        using (GraphicsPath p = PanelPill.Round(pn, 12))
        using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 44, 52, 64)))
            g.FillPath(fill, p);
        GraphicsState outer = g.Save();
        // Clipped to 1 px inside the panel so stacked lines that reach above its top edge are cut
        // off.
        g.SetClip(Rectangle.Inflate(pn, -1, -1));
        using (Font font = new Font("Leelawadee UI", 9.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            double inT = Math.Min(1.0, q / 0.25);
            RectangleF cap = new RectangleF(pn.Left + 40, pn.Bottom - 34, pn.Width - 80, 26);
            using (GraphicsPath bp = PanelPill.Round(cap, 10))
            using (SolidBrush fill = new SolidBrush(Color.FromArgb((int)(225 * inT), 8, 8, 10)))
                g.FillPath(fill, bp);
            using (SolidBrush tx = new SolidBrush(Color.FromArgb((int)(255 * inT), Color.White)))
                g.DrawString(lines[n], font, tx, cap, sf);
            // Never shows more earlier lines than exist yet: at n = 0 nothing is stacked, whatever
            // the setting.
            int show = Math.Min(back, n);
            for (int k = 1; k <= show; k++)
            {
                RectangleF tr = new RectangleF(pn.Left + 10, cap.Top - 4 - k * 17, pn.Width - 20, 16);
                using (GraphicsPath path = new GraphicsPath())
                {
                    // Earlier lines are built as paths, so they can get a 2.2 px dark outline
                    // before the grey fill for contrast against the panel.
                    path.AddString(lines[n - k], font.FontFamily, (int)FontStyle.Regular, 11f, tr, sf);
                    using (Pen sw = new Pen(Color.FromArgb(255, 0, 0, 0), 2.2f) { LineJoin = LineJoin.Round })
                        g.DrawPath(sw, path);
                    using (SolidBrush f = new SolidBrush(Color.FromArgb(255, 165, 171, 185)))
                        g.FillPath(f, path);
                }
            }
        }
        g.Restore(outer);
        using (Font f = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font bold = new Font("Leelawadee UI", 8.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat l = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (SolidBrush ob = new SolidBrush(Color.FromArgb(255, 255, 168, 56)))
        using (SolidBrush wh = new SolidBrush(Color.FromArgb(240, 236, 240, 248)))
        {
            g.DrawString(HistoryCount > 0 ? "เปิด · เห็นบรรทัดก่อนหน้า " + HistoryCount + " บรรทัด (สีเทา) เหนือซับ" : "ปิด · นี่คือตัวอย่างถ้าเลือก 2 บรรทัด", bold, ob, new RectangleF(16, 136, 340, 17), l);
            g.DrawString("กดเลข 1 · 2 · 3 ที่แถวนี้ เพื่อเลือกจำนวนบรรทัดที่อยากทวน", f, wh, new RectangleF(16, 153, 340, 17), l);
        }
    }
    /// <summary>
    /// Three static text lines placed below the 62 px demo that DrawDemo draws at y = 44.
    /// </summary>
    void DrawWaitNote(Graphics g)
    {
        using (Font f = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font bold = new Font("Leelawadee UI", 8.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (SolidBrush wh = new SolidBrush(Color.FromArgb(240, 236, 240, 248)))
        using (SolidBrush ob = new SolidBrush(Color.FromArgb(255, 255, 168, 56)))
        using (SolidBrush rd = new SolidBrush(Color.FromArgb(255, 255, 107, 107)))
        using (StringFormat l = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            g.DrawString("★ เหมาะกับ: เกมเล่าเรื่องที่ตัวหนังสือค่อยๆ ขึ้นทีละตัว", bold, ob, new RectangleF(16, 114, 340, 17), l);
            g.DrawString("รอให้ขึ้นครบทั้งประโยคก่อน แล้วค่อยแปลทีเดียว", f, wh, new RectangleF(28, 131, 328, 17), l);
            g.DrawString("✕ ข้อเสีย: ซับแปลจะขึ้นช้าลง (ต้องรอตัวหนังสือครบ)", bold, rd, new RectangleF(16, 151, 340, 17), l);
        }
    }
    /// <summary>
    /// A small status chip, green with one label when on and grey with another when off. The fill
    /// uses alpha 46 and the rim alpha 150, both tinted with the same colour.
    /// </summary>
    internal static void DrawChipLike(Graphics g, RectangleF chip, bool on, Font font, StringFormat centre)
    {
        Color tone = on ? Color.FromArgb(255, 70, 205, 125) : Color.FromArgb(255, 150, 156, 170);
        using (GraphicsPath p = PanelPill.Round(chip, 10))
        {
            using (SolidBrush b = new SolidBrush(Color.FromArgb(46, tone))) g.FillPath(b, p);
            using (Pen rim = new Pen(Color.FromArgb(150, tone), 1)) g.DrawPath(rim, p);
        }
        using (SolidBrush t = new SolidBrush(tone))
            g.DrawString(on ? "ใช้อยู่" : "ปิดอยู่", font, t, chip, centre);
    }
    /// <summary>
    /// Draws a source card, then five styled rows in tag, line and tone order. The three arrays are
    /// matched by index, so an entry added to one must be added to all three.
    /// </summary>
    void DrawAiDemo(Graphics g)
    {
        // One English line told in five Thai styles, then a short note on what suits it.
        string[] tag = { "ปกติ", "แฟนตาซี", "ดิบเถื่อน", "อีสาน", "เหนือ" };
        string[] line = { "เร็วเข้า ประตูกำลังจะปิดแล้ว!", "จงรีบเถิด ประตูกำลังจะปิดผนึก!",
                          "ไอ้เวร รีบๆ เข้า ประตูจะปิดแล้วโว้ย!", "รีบๆ เด้อ ประตูสิปิดแล้วเด้!", "ฮีบๆ เตอะ ประตูจะปิดแล้วเน้อ!" };
        Color[] tone = { Color.FromArgb(255, 110, 170, 255), Color.FromArgb(255, 176, 138, 255),
                         Color.FromArgb(255, 255, 104, 104), Color.FromArgb(255, 255, 168, 56), Color.FromArgb(255, 94, 230, 150) };
        StringFormat sfL = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
        StringFormat sfC = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };

        // The source card: the original English line
        Rectangle card = new Rectangle(16, 42, 340, 40);
        using (GraphicsPath p = PanelPill.Round(card, 12))
        using (LinearGradientBrush fill = new LinearGradientBrush(card, Color.FromArgb(255, 38, 42, 56), Color.FromArgb(255, 26, 28, 38), 90))
            g.FillPath(fill, p);
        using (Pen edge = new Pen(Color.FromArgb(255, 62, 68, 88), 1))
        using (GraphicsPath p = PanelPill.Round(card, 12))
            g.DrawPath(edge, p);
        // a language chip
        RectangleF chip = new RectangleF(card.Left + 8, card.Top + 10, 30, 20);
        using (GraphicsPath p = PanelPill.Round(chip, 10))
        using (SolidBrush b = new SolidBrush(Color.FromArgb(255, 70, 78, 100))) g.FillPath(b, p);
        using (Font mono = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
            g.DrawString("EN", mono, Brushes.White, chip, sfC);
        using (Font body = new Font("Georgia", 12.5f, FontStyle.Italic, GraphicsUnit.Point))
            g.DrawString("Hurry, the gates are closing!", body, Brushes.White, new RectangleF(card.Left + 38, card.Top, card.Width - 46, card.Height), sfC);
        using (SolidBrush orange = new SolidBrush(Color.FromArgb(255, 255, 168, 56)))
            g.FillPolygon(orange, new PointF[] { new PointF(179, 88), new PointF(193, 88), new PointF(186, 96) });

        // One line, five ways: same meaning, a different tone of voice
        using (Font text = new Font("Leelawadee UI", 10f, FontStyle.Bold, GraphicsUnit.Point))
        using (SolidBrush white = new SolidBrush(Color.FromArgb(255, 250, 250, 252)))
        {
            // Rows are 36 px tall on a 42 px pitch from y = 102, so the fifth row ends at 102 + 4
            // * 42 + 36 = 306, just above the captions at 316.
            const int rowsTop = 102, h = 42;
            for (int i = 0; i < 5; i++)
            {
                int rowTop = rowsTop + i * h;
                Rectangle r = new Rectangle(16, rowTop, 340, 36);
                using (GraphicsPath p = PanelPill.Round(r, 12))
                {
                    using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 27, 30, 40))) g.FillPath(fill, p);
                    using (Pen rim = new Pen(Color.FromArgb(110, tone[i]), 1.2f))
                        g.DrawPath(rim, p);
                    // the style's colour bar and tint, kept inside the rounded row
                    GraphicsState clip = g.Save();
                    // Clipping to the rounded path keeps the square colour bar and tint from
                    // poking out past the row's curved corners.
                    g.SetClip(p);
                    using (SolidBrush bar = new SolidBrush(tone[i]))
                        g.FillRectangle(bar, r.Left, r.Top, 5, r.Height);
                    using (SolidBrush fill = new SolidBrush(Color.FromArgb(22, tone[i])))
                        g.FillRectangle(fill, r.Left + 5, r.Top, 84, r.Height);
                    g.Restore(clip);
                }
                using (SolidBrush tx = new SolidBrush(tone[i]))
                    g.DrawString(tag[i], text, tx, new RectangleF(r.Left + 14, r.Top, 76, r.Height), sfL);
                using (Pen seg = new Pen(Color.FromArgb(60, tone[i]), 1))
                    g.DrawLine(seg, r.Left + 92, r.Top + 8, r.Left + 92, r.Bottom - 8);
                // Each line shrinks toward 9pt until it fits its own box.
                float size = 11.5f;
                // Starts at 11.5 pt and steps down by 0.5 pt while the text is wider than 226 px
                // (340 - 92 - 22). The loop stops at 9 pt, so text still too wide at 9 pt is drawn
                // at 9 pt. Each size that is dropped is disposed before the next font is made.
                Font textFont = new Font("Leelawadee UI", size, FontStyle.Bold, GraphicsUnit.Point);
                float cap = r.Width - 92 - 22;
                while (size > 9f && g.MeasureString(line[i], textFont).Width > cap)
                { textFont.Dispose(); size -= 0.5f; textFont = new Font("Leelawadee UI", size, FontStyle.Bold, GraphicsUnit.Point); }
                g.DrawString(line[i], textFont, white, new RectangleF(r.Left + 100, r.Top, r.Width - 106, r.Height), sfL);
                textFont.Dispose();
            }
        }
        // what the feature does in short: the same sentence five ways, one per style
        using (Font muted = new Font("Leelawadee UI", 10f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font bold = new Font("Leelawadee UI", 10f, FontStyle.Bold, GraphicsUnit.Point))
        using (SolidBrush pale = new SolidBrush(Color.FromArgb(240, 236, 240, 248)))
        using (SolidBrush accent = new SolidBrush(Color.FromArgb(255, 255, 168, 56)))
        using (SolidBrush red = new SolidBrush(Color.FromArgb(255, 255, 128, 128)))
        {
            g.DrawString("ประโยคเดียวกัน เล่าได้หลายสไตล์ตามที่เลือก", muted, pale, new RectangleF(18, 316, 336, 22), sfL);
            g.DrawString("★ กดรูปเฟือง เลือกสไตล์ หรือฝึกคำของแต่ละสไตล์เอง", bold, accent, new RectangleF(18, 338, 336, 22), sfL);
            // caution note: unsuited to fast subtitles, the AI answers one sentence at a time
            Rectangle aiNote = new Rectangle(16, 368, 340, 32);
            using (GraphicsPath p = PanelPill.Round(aiNote, 16))
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 52, 26, 30))) g.FillPath(fill, p);
            using (Pen rim = new Pen(Color.FromArgb(255, 140, 58, 62), 1.2f))
            using (GraphicsPath p = PanelPill.Round(aiNote, 16))
                g.DrawPath(rim, p);
            using (Font boldBold = new Font("Leelawadee UI", 9.5f, FontStyle.Bold, GraphicsUnit.Point))
                g.DrawString("✕  ไม่เหมาะกับเกมที่ซับขึ้นไว (รอ AI ตอบทีละประโยค)", boldBold, red, aiNote, sfC);
        }
        sfL.Dispose(); sfC.Dispose();
    }
    /// <summary>
    /// A 6.5 s loop with two phases. First a scan line sweeps and dashed boxes mark the three game
    /// texts. Then style 0 fades in one combined subtitle bar, while style 1 fades each original
    /// out and puts its translation plate over it.
    /// </summary>
    void DrawWholeDemo(Graphics g, int style)
    {
        // FIND the game's texts, then WRITE the translation: style 0 gathers it into one bar at the
        // bottom, style 1 puts each translation over its own text
        double t = (Clock(6500) / 6.5);
        Func<double, double> ease = DemoArt.Ease;
        // seg maps v to 0..1 between a and b, clamped at both ends. For example, seg(0.51, 0.46,
        // 0.56) = 0.5.
        Func<double, double, double, double> seg = delegate(double v, double a, double b) { return Math.Max(0, Math.Min(1, (v - a) / (b - a))); };
        Color orange = Color.FromArgb(255, 242, 138, 22);
        Color green = Color.FromArgb(255, 125, 224, 160);
        Color blue = Color.FromArgb(255, 90, 160, 255);

        Rectangle panel = new Rectangle(16, 40, 340, 78);
        GraphicsState outer = g.Save();
        using (GraphicsPath p = PanelPill.Round(panel, 12))
        {
            using (SolidBrush wall = new SolidBrush(Color.FromArgb(255, 24, 32, 44))) g.FillPath(wall, p);
            // The clip is taken from the rounded path before the path is disposed, so every scene
            // layer that follows stays inside the rounded corners.
            g.SetClip(p);
        }
        using (SolidBrush sky = new SolidBrush(Color.FromArgb(255, 36, 48, 66)))
            g.FillRectangle(sky, panel.Left, panel.Top, panel.Width, 40);
        using (SolidBrush road = new SolidBrush(Color.FromArgb(255, 20, 28, 40)))
            g.FillPolygon(road, new Point[] { new Point(panel.Left, panel.Bottom), new Point(panel.Left, panel.Bottom - 22),
                new Point(panel.Left + 100, panel.Bottom - 38), new Point(panel.Left + 200, panel.Bottom - 18), new Point(panel.Right, panel.Bottom - 30), new Point(panel.Right, panel.Bottom) });

        // the game's own writing in three places on screen
        Rectangle head = new Rectangle(panel.Left + 8, panel.Top + 6, 96, 16);
        Rectangle banner = new Rectangle(panel.Right - 116, panel.Top + 28, 106, 16);
        Rectangle chat = new Rectangle(panel.Left + 40, panel.Bottom - 22, panel.Width - 80, 16);
        // Timeline as fractions of the loop: the scan runs from 0.04 to 0.36, the boxes appear
        // from 0.30 to 0.40, the translations from 0.46 to 0.56, and everything fades out from
        // 0.90 to 0.98.
        double find = seg.Invoke(t, 0.04, 0.36);
        double shown = ease.Invoke(seg.Invoke(t, 0.30, 0.40));
        double strike = ease.Invoke(seg.Invoke(t, 0.46, 0.56));   // the translations come in
        double gone = 1 - ease.Invoke(seg.Invoke(t, 0.90, 0.98));
        using (StringFormat fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            using (Font game = new Font("Georgia", 8.5f, FontStyle.Bold, GraphicsUnit.Point))
            using (Font thai = new Font("Leelawadee UI", 8.5f, FontStyle.Bold, GraphicsUnit.Point))
            {
                // In style 1 the originals fade out as the translations fade in; in style 0 they
                // stay fully visible under the bar.
                double left = style == 1 ? 1 - strike : 1;
                DemoText(g, "NEW GAME", game, head, fmt, left);
                DemoText(g, "Harbor Inn", game, banner, fmt, left);
                DemoText(g, "Where have you been?", game, chat, fmt, left);
                if (style == 1)
                {   // in place: each text gets its own translation over it
                    DemoThaiBox(g, head, thai, fmt, "เกมใหม่", strike * gone, green);
                    DemoThaiBox(g, banner, thai, fmt, "โรงแรมท่าเรือ", strike * gone, green);
                    DemoThaiBox(g, chat, thai, fmt, "ไปไหนมา", strike * gone, green);
                }
            }
            foreach (Rectangle f in new Rectangle[] { head, banner, chat })
            using (Pen box = new Pen(Color.FromArgb((int)(255 * shown * gone), orange), 1.6f) { DashStyle = DashStyle.Dash })
                g.DrawRectangle(box, Rectangle.Inflate(f, 2, 1));

            // a scan line sweeps across once while the texts are found
            if (find > 0 && find < 1)
            {
                int sw = (int)(panel.Left + panel.Width * find);
                // The scan line's alpha ramps over the first and last twelfth of its sweep. At
                // find = 0.04 it is 0.48 of full, and at find = 0.5 it is full.
                using (Pen seamPen = new Pen(Color.FromArgb((int)(255 * Math.Min(1, Math.Min(find * 12, (1 - find) * 12))), orange), 2.2f))
                    g.DrawLine(seamPen, sw, panel.Top, sw, panel.Bottom);
            }
            if (style == 0)
            {
                // Below 0.02 the bar is skipped entirely rather than drawn as an almost invisible
                // plate.
                double bar = strike * gone;                       // all translations in one bar at the bottom
                if (bar > 0.02)
                {
                    Rectangle subBar = new Rectangle(panel.Left + 22, panel.Bottom - 20, panel.Width - 44, 16);
                    using (GraphicsPath bp = PanelPill.Round(subBar, 7))
                    using (SolidBrush fill = new SolidBrush(Color.FromArgb((int)(235 * bar), 12, 16, 22)))
                        g.FillPath(fill, bp);
                    using (Font font = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
                    using (StringFormat ff = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
                    using (SolidBrush tx = new SolidBrush(Color.FromArgb((int)(255 * bar), blue)))
                        g.DrawString("เกมใหม่ · โรงแรมท่าเรือ · ไปไหนมา", font, tx, subBar, ff);
                }
            }
        }
        g.Restore(outer);
        using (Pen eg = new Pen(Color.FromArgb(255, 48, 58, 74), 1))
        using (GraphicsPath p = PanelPill.Round(panel, 12))
            g.DrawPath(eg, p);
        using (Font f = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font bold = new Font("Leelawadee UI", 9f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat l = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (SolidBrush wh = new SolidBrush(Color.FromArgb(240, 236, 240, 248)))
        using (SolidBrush ob = new SolidBrush(Color.FromArgb(255, 255, 168, 56)))
        {
            g.DrawString(style == 0 ? "แปลซับด้านล่าง เฉพาะอันหลัก" : "แปลทับข้อความบนจอ", bold, ob, new RectangleF(16, 122, 340, 18), l);
            g.DrawString(style == 0 ? "อ่านทั้งจอ แต่ขึ้นเป็นซับแถบเดียวด้านล่าง" : "ทุกข้อความมีคำแปลของตัวเองวางทับตำแหน่งนั้น", f, wh, new RectangleF(16, 138, 340, 16), l);
        }
    }
    /// <summary>
    /// Draws text with a 1 px dark drop shadow at the given opacity, and skips drawing when alpha
    /// is 0.02 or less.
    /// </summary>
    static void DemoText(Graphics g, string text, Font f, Rectangle box, StringFormat fmt, double alpha)
    {
        if (alpha <= 0.02) return;
        int a = (int)(255 * alpha);
        using (SolidBrush s = new SolidBrush(Color.FromArgb(a, 10, 10, 14)))
            g.DrawString(text, f, s, new Rectangle(box.X + 1, box.Y + 1, box.Width, box.Height), fmt);
        using (SolidBrush w = new SolidBrush(Color.FromArgb(a, 236, 232, 220)))
            g.DrawString(text, f, w, box, fmt);
    }
    /// <summary>
    /// A dark rounded plate inset 6 px horizontally and 1 px vertically, with the text centred in
    /// the full box. At alpha 0.5 the plate has alpha 107 and the text 127.
    /// </summary>
    static void DemoThaiBox(Graphics g, Rectangle box, Font f, StringFormat fmt, string text, double alpha, Color tone)
    {
        if (alpha <= 0.02) return;
        Rectangle line = Rectangle.Inflate(box, -6, -1);
        using (GraphicsPath p = PanelPill.Round(line, 8))
        using (SolidBrush fill = new SolidBrush(Color.FromArgb((int)(215 * alpha), 14, 20, 28)))
            g.FillPath(fill, p);
        using (SolidBrush t = new SolidBrush(Color.FromArgb((int)(255 * alpha), tone)))
            g.DrawString(text, f, t, box, fmt);
    }
    /// <summary>
    /// A 7 s loop: frame 1 is selected, frame 2 is dragged, a scan line wipes each frame, and each
    /// frame's translation replaces its decorated text before everything fades out.
    /// </summary>
    void DrawLensDemo(Graphics g)
    {
        // อ่านข้อความจริงในภาพ: ลาก 1-2 ช่อง แล้วส่งภาพไปแปลบน Google Lens
        double t = Clock(7000) / 7.0;
        Func<double, double> ease = DemoArt.Ease;
        Func<double, double, double, double> seg = delegate(double v, double a, double b) { return Math.Max(0, Math.Min(1, (v - a) / (b - a))); };
        Color orange = Color.FromArgb(255, 242, 138, 22);
        Color green = Color.FromArgb(255, 125, 224, 160);
        Color blue = Color.FromArgb(255, 90, 160, 255);

        Rectangle scene = new Rectangle(16, 42, 340, 84);
        GraphicsState outer = g.Save();
        using (GraphicsPath wall = PanelPill.Round(scene, 12))
        {
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(255, 24, 32, 44))) g.FillPath(fill, wall);
            g.SetClip(wall);
        }
        using (LinearGradientBrush bg = new LinearGradientBrush(scene, Color.FromArgb(255, 70, 42, 74), Color.FromArgb(255, 26, 58, 76), 25))
            g.FillRectangle(bg, scene);
        // a busy backdrop; the fixed seed draws the same one every frame
        Random grain = new Random(11);
        // Ninety short random strokes. Because the generator is re-seeded every call, each frame
        // draws identical flecks and the backdrop does not flicker.
        for (int i = 0; i < 90; i++)
        {
            int gx = scene.Left + grain.Next(scene.Width), gy = scene.Top + grain.Next(scene.Height);
            using (Pen fleck = new Pen(Color.FromArgb(50 + grain.Next(70), 120 + grain.Next(135), 90 + grain.Next(140), 90 + grain.Next(140)), 1f + (float)grain.NextDouble() * 1.4f))
                g.DrawLine(fleck, gx, gy, gx + grain.Next(-16, 17), gy + grain.Next(-9, 10));
        }

        // two stylised captions, one frame each
        Rectangle first = new Rectangle(scene.Left + 12, scene.Top + 8, scene.Width - 24, 30);
        Rectangle second = new Rectangle(scene.Left + 52, scene.Top + 46, scene.Width - 104, 30);
        // Timeline as fractions of the loop: select from 0 to 0.10, drag from 0.12 to 0.22, reveal
        // frame 1 from 0.42 to 0.50 and frame 2 from 0.54 to 0.62, then fade out from 0.90 to
        // 0.98. The wipes below overlap at 0.26–0.42 and 0.38–0.54, so each wipe ends as its
        // reveal begins.
        double sel = ease.Invoke(seg.Invoke(t, 0.00, 0.10));
        double drag = ease.Invoke(seg.Invoke(t, 0.12, 0.22));
        double revealFirst = ease.Invoke(seg.Invoke(t, 0.42, 0.50));
        double revealSecond = ease.Invoke(seg.Invoke(t, 0.54, 0.62));
        double gone = 1 - ease.Invoke(seg.Invoke(t, 0.90, 0.98));
        using (StringFormat fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            using (Font scriptFont = new Font("Segoe Script", 12f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point))
            using (Font serifFont = new Font("Georgia", 12.5f, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point))
            {
                DemoText(g, "Th3 R!ng 0f Sh@d0ws", scriptFont, first, fmt, 1 - revealFirst);
                DemoText(g, "~ S1lv3r  Qu3st ~", serifFont, second, fmt, 1 - revealSecond);
            }
            using (Font th = new Font("Leelawadee UI", 11.5f, FontStyle.Bold, GraphicsUnit.Point))
            {
                DemoThaiBox(g, first, th, fmt, "แหวนแห่งเงามืด", revealFirst * gone, green);
                DemoThaiBox(g, second, th, fmt, "ภารกิจเงินยวง", revealSecond * gone, green);
            }
            using (Pen pa = new Pen(Color.FromArgb((int)(255 * sel * gone), orange), 1.8f) { DashStyle = DashStyle.Dash })
            using (Pen pb = new Pen(Color.FromArgb((int)(255 * drag * gone), blue), 1.8f) { DashStyle = DashStyle.Dash })
            {
                g.DrawRectangle(pa, first.Left, first.Top, first.Width, first.Height);
                g.DrawRectangle(pb, second.Left, second.Top, second.Width, second.Height);
                using (Font lab = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
                { DemoArt.Badge(g, new PointF(first.Left + 2, first.Top + 1), "1", orange, sel * gone, lab); DemoArt.Badge(g, new PointF(second.Left + 2, second.Top + 1), "2", blue, drag * gone, lab); }
            }

            // a scan line wipes across each frame before its translation shows
            double dl = seg.Invoke(t, 0.26, 0.42);
            double dr = seg.Invoke(t, 0.38, 0.54);
            // Each entry packs a frame, its wipe progress and its colour. They are unpacked by
            // position, so the order inside each inner array must stay rectangle, double, Color.
            foreach (object o in new object[] { new object[] { first, dl, orange }, new object[] { second, dr, blue } })
            {
                object[] k = (object[])o;
                Rectangle r = (Rectangle)k[0];
                double d = (double)k[1];
                Color tone = (Color)k[2];
                if (d > 0 && d < 1)
                {
                    int wipe = (int)(r.Left + r.Width * d);
                    using (Pen p = new Pen(Color.FromArgb((int)(255 * Math.Min(1, Math.Min(d * 12, (1 - d) * 12))), tone), 2.2f))
                        g.DrawLine(p, wipe, r.Top - 2, wipe, r.Bottom + 2);
                }
            }
            g.Restore(outer);
            using (Pen eg = new Pen(Color.FromArgb(255, 48, 58, 74), 1))
            using (GraphicsPath p = PanelPill.Round(scene, 12))
                g.DrawPath(eg, p);
        }
        using (Font f = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font bold = new Font("Leelawadee UI", 8.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat l = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (SolidBrush wh = new SolidBrush(Color.FromArgb(240, 236, 240, 248)))
        using (SolidBrush ob = new SolidBrush(Color.FromArgb(255, 255, 168, 56)))
        using (SolidBrush rd = new SolidBrush(Color.FromArgb(255, 255, 107, 107)))
        {
            g.DrawString("แปลข้อความที่อยู่ในรูปภาพ ให้เป็นภาษาไทย · ลากได้หลายจุด", f, wh, new RectangleF(16, 134, 340, 17), l);
            g.DrawString("★ เหมาะกับ: ฟอนต์อ่านยาก หรือพื้นหลังรบกวนเยอะ", bold, ob, new RectangleF(16, 154, 340, 17), l);
            g.DrawString("ตัวหนังสือแต่งลาย ตัวเอียง พื้นหลังลายพร้อย ที่โปรแกรมอ่านเองไม่ได้", f, wh, new RectangleF(28, 171, 328, 17), l);
            g.DrawString("✕ ข้อเสีย: ช้ามาก (ส่งภาพไปแปลที่เว็บ แล้วรอผลกลับมา)", bold, rd, new RectangleF(16, 190, 340, 17), l);
        }
    }
    /// <summary>
    /// Splits the notice at its first newline only. "A\nB\nC" becomes the bold head "A" and the
    /// body "B\nC". A notice with no newline gets just the head.
    /// </summary>
    void DrawAiBlock(Graphics g)
    {
        string[] parts = AiBlock.Split(new char[] { '\n' }, 2);
        Color alert = Color.FromArgb(255, 255, 196, 60);
        using (SolidBrush fill = new SolidBrush(Color.FromArgb(40, alert))) g.FillEllipse(fill, 16, 46, 34, 34);
        using (Pen ring = new Pen(Color.FromArgb(170, alert), 1.6f)) g.DrawEllipse(ring, 16, 46, 34, 34);
        using (Font glyph = new Font("Leelawadee UI", 14f, FontStyle.Bold, GraphicsUnit.Point))
        using (SolidBrush b = new SolidBrush(alert))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            g.DrawString("!", glyph, b, new RectangleF(16, 46, 34, 34), sf);
        using (Font head = new Font("Leelawadee UI", 9.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (Font body = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (SolidBrush w = new SolidBrush(Color.White))
        using (SolidBrush ink = new SolidBrush(Color.FromArgb(255, 170, 174, 186)))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near })
        {
            g.DrawString(parts[0], head, w, new RectangleF(62, 44, 294, 42), sf);
            if (parts.Length > 1) g.DrawString(parts[1], body, ink, new RectangleF(62, 88, 294, 40), sf);
        }
    }
    /// <summary>
    /// Draws a 3.6 s loop on a simulated monitor: a caption block, a small panel and a subtitle
    /// bar. The area the given mode reads is then highlighted, with a tag beside it and a caption
    /// block to the right.
    /// </summary>
    void DrawMonitorDemo(Graphics g, int i)
    {
        // The three area choices on a simulated monitor
        double t = Clock(3600);
        Func<double, double> ease = DemoArt.Ease;
        Color orange = Color.FromArgb(255, 255, 150, 40);
        Color blue = Color.FromArgb(255, 80, 160, 255);
        Color green = Color.FromArgb(255, 70, 215, 130);
        // Each mode keeps its own colour for every frame, band and tag in the demo.
        Color tone = i == 0 ? orange : i == 1 ? blue : green;

        RectangleF mon = DemoArt.Monitor(g, new RectangleF(16, 46, 200, 92));
        DemoArt.Scene(g, mon);
        RectangleF zone = new RectangleF(mon.Left + 14, mon.Bottom - 22, mon.Width - 28, 15);
        RectangleF refRect = new RectangleF(mon.Left + 7, mon.Top + 7, 34, 20);
        RectangleF exRect = new RectangleF(mon.Right - 38, mon.Top + 7, 31, 24);

        // other things on screen besides the subtitle: a caption block and a small panel
        using (SolidBrush cap = new SolidBrush(Color.FromArgb(160, 235, 238, 245)))
            for (int k = 0; k < 3; k++)
                using (GraphicsPath rp = PanelPill.Round(new RectangleF(refRect.X, refRect.Y + k * 7, refRect.Width * (k == 1 ? 0.7f : 1), 3.2f), 1.6f))
                    g.FillPath(cap, rp);
        using (GraphicsPath p = PanelPill.Round(exRect, 4))
        {
            using (SolidBrush f = new SolidBrush(Color.FromArgb(120, 20, 24, 30))) g.FillPath(f, p);
            using (Pen kicker = new Pen(Color.FromArgb(160, 235, 238, 245), 1)) g.DrawPath(kicker, p);
        }
        DemoArt.SubBar(g, zone, 1.0);

        // The chosen area lights up and a scan band sweeps it, then everything fades for the next loop.
        double show = Math.Min(ease(t / 0.4), 1 - ease((t - 3.2) / 0.35));
        // The strip that the bottom-strip mode reads is the lowest 26 px of the screen, slightly
        // taller than the subtitle bar inside it.
        RectangleF strip = new RectangleF(mon.Left + 3, mon.Bottom - 29, mon.Width - 6, 26);
        using (Font tagFont = new Font("Leelawadee UI", 7.5f, FontStyle.Bold, GraphicsUnit.Point))
        {
            if (i == 0)
            {
                DemoArt.Dim(g, mon, new RectangleF[] { strip }, show);
                DemoArt.Frame(g, strip, tone, show, 2f);
                DemoArt.Band(g, strip, tone, (t - 0.6) / 1.0, show);
                DemoArt.Tag(g, new RectangleF(strip.Left + 6, strip.Top - 15, 52, 13), "จับตรงนี้", tone, show, tagFont);
            }
            else if (i == 1)
            {
                DemoArt.Frame(g, RectangleF.Inflate(mon, -3, -3), tone, show, 2f);
                DemoArt.Band(g, mon, tone, (t - 0.5) / 1.2, show);
                double found = ease((t - 0.9) / 0.3) * show;
                foreach (RectangleF item in new RectangleF[] { refRect, exRect, zone })
                    DemoArt.Frame(g, RectangleF.Inflate(item, 2, 2), tone, found, 1.6f);
                DemoArt.Tag(g, new RectangleF(mon.Left + (mon.Width - 62) / 2, mon.Top + 8, 62, 13), "ทั้งหน้าจอ", tone, show, tagFont);
            }
            else
            {
                RectangleF spot = new RectangleF(mon.Right - 58, mon.Top + 4, 54, 36);
                double one = ease((t - 0.5) / 0.3) * show;
                double two = ease((t - 1.3) / 0.3) * show;
                // Custom mode keeps only the strip clear of the dimming until the second spot has
                // faded in past 5%; then both areas are cut out. The dim strength follows
                // whichever frame is stronger.
                DemoArt.Dim(g, mon, two > 0.05 ? new RectangleF[] { strip, spot } : new RectangleF[] { strip }, Math.Max(one, two));
                DemoArt.Frame(g, strip, tone, one, 2f);
                DemoArt.Frame(g, spot, tone, two, 2f);
                DemoArt.Band(g, strip, tone, (t - 0.9) / 0.8, show);
                DemoArt.Band(g, spot, tone, (t - 1.7) / 0.8, show);
                DemoArt.Badge(g, new PointF(strip.Left + 2, strip.Top + 1), "1", tone, one, tagFont);
                DemoArt.Badge(g, new PointF(spot.Left + 2, spot.Top + 1), "2", tone, two, tagFont);
            }
        }

        string lessonTitle = i == 0 ? "แถวล่างของจอ" : i == 1 ? "ทั้งหน้าจอ" : "เฉพาะกรอบที่ลาก";
        string lessonSub = i == 0 ? "ที่ซับเกมขึ้นประจำ" : i == 1 ? "ซับขึ้นตรงไหนก็อ่าน" : "เลือกได้หลายจุด";

        // The caption on the right names the area this mode reads.
        using (Font f = new Font("Leelawadee UI", 9f, FontStyle.Regular, GraphicsUnit.Point))
        using (Font b = new Font("Leelawadee UI", 12.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (SolidBrush dim = new SolidBrush(Color.FromArgb(255, 150, 156, 170)))
        using (SolidBrush ink = new SolidBrush(tone))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            g.DrawString("โหมดนี้จับ", f, dim, new RectangleF(232, 58, 134, 20), sf);
            g.DrawString(lessonTitle, b, ink, new RectangleF(232, 80, 134, 28), sf);
            g.DrawString(lessonSub, f, dim, new RectangleF(232, 108, 134, 22), sf);
        }
    }
    /// <summary>
    /// Draws the 62 px demo panel at y0 for rows 3 and 4. Row 3 animates a speaker name fading out
    /// of a caption, and row 4 types out a long line before its translation tab appears.
    /// </summary>
    void DrawDemo(Graphics g, int i, int y0)
    {
        double t = Clock(1800);
        Rectangle panel = new Rectangle(16, y0, 340, 62);
        // cool slate backdrop
        using (GraphicsPath p = PanelPill.Round(panel, 12))
        using (LinearGradientBrush bg = new LinearGradientBrush(panel, Color.FromArgb(255, 58, 64, 82), Color.FromArgb(255, 26, 28, 36), 90))
            g.FillPath(bg, p);

        if (i <= 2) { DrawUseDemo(g, i, panel); return; }
        // Smoothstep on a clamped input. u = 0.5 gives 0.5 and u = 0.25 gives 0.15625, so motion
        // starts and ends gently.
        Func<double, double> ease = delegate(double u) { u = Math.Max(0, Math.Min(1, u)); return u * u * (3 - 2 * u); };
        // Loops over 1.8 s: 0 until 0.65 s, rising from 0.65 to 0.8 s, held at 1 until 1.6 s,
        // falling to 0 by 1.75 s. At t = 0.725 s, u = 0.5, so a = 0.5.
        double a = t < 0.65 ? 0 : t < 0.8 ? ease((t - 0.65) / 0.15) : t < 1.6 ? 1 : t < 1.75 ? 1 - ease((t - 1.6) / 0.15) : 0;
        bool include = a > 0.5;
        Color orange = Color.FromArgb(255, 255, 168, 56);

        // For row 3 the demo switch flips as the name disappears; for row 4 it is always shown on.
        Switch(g, panel.Right - 48, panel.Top + 6, i == 3 ? include : true);
        using (Font title = new Font("Leelawadee UI", 9.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (Font cap = new Font("Leelawadee UI", 8.5f, FontStyle.Regular, GraphicsUnit.Point))
        using (StringFormat typographic = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap })
        {
            if (i == 3)
            {   // written caption as it really lands: some lines show "name:", some don't
                string name = "Lucia: ", text = "ไปกันเถอะ";
                float namew = g.MeasureString(name, title, 1000, typographic).Width;
                float tw = g.MeasureString(text, title, 1000, typographic).Width;
                // As the name fades, its width is taken out of the caption, so the centred text
                // slides left to close the gap. At a = 0.5 half of the name's width remains.
                float capw = namew * (float)(1 - a) + tw;
                float bx = panel.Left + (panel.Width - capw) / 2;
                float by = panel.Top + 30;
                // The name collapses right next to the text, so no black box of its own
                Rectangle plate = new Rectangle((int)bx - 14, (int)by - 5, (int)capw + 28, 26);
                using (GraphicsPath p = PanelPill.Round(plate, 12))
                using (SolidBrush boxcolor = new SolidBrush(Color.FromArgb(215, 8, 8, 10))) g.FillPath(boxcolor, p);
                if (a < 0.98)
                    using (SolidBrush o = new SolidBrush(Color.FromArgb((int)(255 * (1 - a)), orange)))
                        g.DrawString(name, title, o, bx, by, typographic);
                g.DrawString(text, title, Brushes.White, bx + namew * (float)(1 - a), by, typographic);
            }
            else
            {   // a long line types itself out, then its translation tab shows under it
                double lt = Clock(4200);
                double typed = Math.Max(0, Math.Min(1, (lt - 0.05) / 2));
                string en = "Of course, if you don't act soon, the whole village will fall before the sun goes down.";
                string th = "แน่นอน ถ้าท่านไม่ลงมือเร็วๆ หมู่บ้านทั้งหมดจะล่มสลายก่อนพระอาทิตย์ตก";
                // Characters revealed so far: the line types out over 2 s starting at 0.05 s, so
                // at lt = 1.05 s half of the sentence is visible.
                int reveal = (int)Math.Round(en.Length * typed);
                using (StringFormat wrapping = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = 0 })
                {
                    g.DrawString(en.Substring(0, reveal), cap, Brushes.White, new RectangleF(panel.Left + 10, panel.Top + 3, panel.Width - 76, 30), wrapping);
                    // The tab fades in only after typing is complete, from 2.2 s, and fades out
                    // from 3.9 s within the 4.2 s loop.
                    double tIn = typed >= 1.0 ? ease((lt - 2.2) / 0.25) * (1 - ease((lt - 3.9) / 0.3)) : 0;
                    if (tIn > 0.01)
                    {   // the translation tab appears once the whole line is in
                        RectangleF tab = new RectangleF(panel.Left + 8, panel.Top + 31, panel.Width - 16, 29);
                        using (GraphicsPath tp = PanelPill.Round(tab, 12))
                        using (SolidBrush tb = new SolidBrush(Color.FromArgb((int)(235 * tIn), 255, 247, 235))) g.FillPath(tb, tp);
                        using (Pen tr = new Pen(Color.FromArgb((int)(255 * tIn), 242, 138, 22), 1.4f))
                        using (GraphicsPath tp = PanelPill.Round(tab, 12))
                            g.DrawPath(tr, tp);
                        using (SolidBrush tc = new SolidBrush(Color.FromArgb((int)(255 * tIn), 36, 22, 8)))
                        using (StringFormat tabFormat = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        using (Font tf = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
                            g.DrawString(th, tf, tc, RectangleF.Inflate(tab, -6, -2), tabFormat);
                    }
                }
            }
        }
    }
    /// <summary>
    /// A soft vertical highlight that crosses r as p goes from 0 to 1. Outside that range it draws
    /// nothing. The band is max(28, width / 6) wide and starts fully left of r. For a 340 px rect,
    /// bw = 56, and at p = 0.5 it sits at r.Left + 142.
    /// </summary>
    internal static void DemoBand(Graphics g, Rectangle r, Color accent, double p, double a)
    {
        // Flash line passes along the frame
        if (p <= 0 || p >= 1 || a <= 0) return;
        // The band's peak alpha is 150 scaled by a, and clipping to r keeps its entry and exit
        // from spilling outside the frame.
        int bw = Math.Max(28, r.Width / 6), cx = (int)(r.Left - bw + (r.Width + bw) * p);
        GraphicsState saved = g.Save();
        g.SetClip(r);
        using (LinearGradientBrush bd = new LinearGradientBrush(new Rectangle(cx, r.Top, bw, r.Height), Color.Transparent, Color.Transparent, LinearGradientMode.Horizontal))
        {
            ColorBlend cb = new ColorBlend(3);
            cb.Colors = new Color[] { Color.FromArgb(0, accent), Color.FromArgb((int)(150 * Math.Min(1, a)), accent), Color.FromArgb(0, accent) };
            cb.Positions = new float[] { 0, 0.5f, 1 };
            bd.InterpolationColors = cb;
            g.FillRectangle(bd, cx, r.Top, bw, r.Height);
        }
        g.Restore(saved);
    }
    internal static void DemoSubtitle(Graphics g, Rectangle r, int alpha)
    {
        using (GraphicsPath p = PanelPill.Round(r, 7))
        using (SolidBrush b = new SolidBrush(Color.FromArgb(alpha * 190 / 255, 6, 6, 8))) g.FillPath(b, p);
        using (SolidBrush line = new SolidBrush(Color.FromArgb(alpha * 200 / 255, 235, 238, 245)))
        { int ix = r.Left + 8, iw = r.Width - 16; using (GraphicsPath ln = PanelPill.Round(new RectangleF(ix, r.Top + 4, iw * 0.8f, 3.5f), 1.7f)) g.FillPath(line, ln); using (GraphicsPath ln = PanelPill.Round(new RectangleF(ix, r.Top + 10.5f, iw * 0.5f, 3.5f), 1.7f)) g.FillPath(line, ln); }
    }

    /// <summary>
    /// Draws a 2.6 s loop inside the given scene for one of the three read modes: a bottom strip,
    /// the whole screen with captions popping up, or a frame being dragged out and then lighting
    /// up.
    /// </summary>
    void DrawUseDemo(Graphics g, int i, Rectangle scene)
    {
        double t = Clock(2600);
        Func<double, double> ease = delegate(double u) { u = Math.Max(0, Math.Min(1, u)); return u * u * (3 - 2 * u); };
        // Fades in over the first 0.35 s and out from 2.3 s, so every element multiplied by this
        // value vanishes before the loop restarts.
        double a = Math.Min(ease(t / 0.35), 1 - ease((t - 2.3) / 0.3));
        Color accent = i == 0 ? Color.FromArgb(255, 255, 150, 40) : i == 1 ? Color.FromArgb(255, 80, 160, 255) : Color.FromArgb(255, 70, 215, 130);
        GraphicsState outer = g.Save();
        g.SetClip(Rectangle.Inflate(scene, -1, -1));
        using (SolidBrush skyb = new SolidBrush(Color.FromArgb(30, 255, 255, 255)))
        {
            g.FillEllipse(skyb, scene.Left + scene.Width * 0.66f, scene.Top + 10, 24, 24);
            g.FillEllipse(skyb, scene.Left + scene.Width * 0.66f - 12, scene.Top + 32, 48, 44);
        }

        string mode = i == 0 ? "อ่านแถวล่างของจอ" : i == 1 ? "อ่านได้ทุกที่บนจอ" : "อ่านเฉพาะกรอบที่ลากไว้";
        using (Font capsl = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
        using (SolidBrush capb = new SolidBrush(Color.FromArgb(235, accent)))
            g.DrawString(mode, capsl, capb, scene.Left + 10, scene.Top + 5);

        using (Font f = new Font("Leelawadee UI", 9f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat typographic = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.NoWrap })
        {
            if (i == 0)
            {   // mode 1: full-width strip at the very bottom, left to right
                Rectangle stripRect = new Rectangle(scene.Left + 14, scene.Bottom - 26, scene.Width - 28, 18);
                DemoSubtitle(g, stripRect, 255);
                Rectangle hr = Rectangle.Inflate(stripRect, 4, 4);
                using (GraphicsPath rp = PanelPill.Round(hr, 9))
                using (Pen pen = new Pen(Color.FromArgb((int)(255 * a), accent), 2.5f))
                    g.DrawPath(pen, rp);
                // The band starts 0.5 s in and takes 0.9 s to cross; a translation bubble follows
                // from 1.5 s.
                DemoBand(g, hr, accent, (t - 0.5) / 0.9, a);
                if (t > 1.5)
                {
                    double tIn = ease((t - 1.5) / 0.25) * (1 - ease((t - 2.3) / 0.3));
                    Rectangle th = new Rectangle(scene.Right - 14 - 96, scene.Top + 26, 96, 22);
                    DemoThai(g, th, f, typographic, tIn);
                }
            }
            else if (i == 1)
            {   // mode 2: whole screen, a flash band moving across it
                Rectangle screenRect = Rectangle.Inflate(scene, -5, -5);
                using (GraphicsPath rp = PanelPill.Round(screenRect, 10))
                using (Pen pen = new Pen(Color.FromArgb((int)(255 * a), accent), 2.5f))
                    g.DrawPath(pen, rp);
                DemoBand(g, screenRect, accent, (t - 0.3) / 1.2, a);
                Rectangle capTop = new Rectangle(scene.Right - 134, scene.Top + 10, 118, 18);
                Rectangle capBot = new Rectangle(scene.Left + 16, scene.Bottom - 26, 150, 18);
                if (t > 0.7)
                {
                    double cIn = ease((t - 0.7) / 0.2) * (1 - ease((t - 2.3) / 0.3));
                    DemoSubtitle(g, capTop, (int)(255 * cIn));
                    using (Pen r = new Pen(Color.FromArgb((int)(255 * cIn), accent), 2f)) g.DrawRectangle(r, Rectangle.Inflate(capTop, 2, 2));
                }
                if (t > 1.2)
                {
                    double cIn = ease((t - 1.2) / 0.2) * (1 - ease((t - 2.3) / 0.3));
                    DemoSubtitle(g, capBot, (int)(255 * cIn));
                    using (Pen r = new Pen(Color.FromArgb((int)(255 * cIn), accent), 2f)) g.DrawRectangle(r, Rectangle.Inflate(capBot, 2, 2));
                }
            }
            else
            {   // mode 3: a frame is dragged out, then it lights up with a flash band and its number
                Rectangle area = new Rectangle(scene.Left + 70, scene.Top + 26, 160, 30);
                double grow = ease((t - 0.2) / 0.8);
                // Before 1.05 s the frame grows from its top-left corner with a pointer at the
                // dragging corner. After that it is drawn as a finished, numbered frame.
                if (t < 1.05)
                {
                    Rectangle partial = new Rectangle(area.X, area.Y, (int)(area.Width * grow), (int)(area.Height * grow));
                    using (Pen rb = new Pen(Color.FromArgb(235, 255, 255, 255), 1.6f) { DashStyle = DashStyle.Dash })
                    { if (partial.Width > 1 && partial.Height > 1) g.DrawRectangle(rb, partial); }
                    Point pe = new Point(partial.Right, partial.Bottom);
                    using (SolidBrush arrow = new SolidBrush(Color.White))
                    using (Pen arrowEdge = new Pen(Color.Black, 1f))
                    {
                        Point[] arrowPts = { pe, new Point(pe.X + 4, pe.Y + 12), new Point(pe.X + 7, pe.Y + 8), new Point(pe.X + 12, pe.Y + 7) };
                        g.FillPolygon(arrow, arrowPts);
                        g.DrawPolygon(arrowEdge, arrowPts);
                    }
                }
                else
                {
                    double fade = a;
                    DemoSubtitle(g, Rectangle.Inflate(area, -4, -4), (int)(255 * fade));
                    using (GraphicsPath p = PanelPill.Round(area, 8))
                    using (SolidBrush wash = new SolidBrush(Color.FromArgb((int)(28 * fade), accent))) g.FillPath(wash, p);
                    using (GraphicsPath p = PanelPill.Round(area, 8))
                    using (Pen r = new Pen(Color.FromArgb((int)(255 * fade), accent), 2.5f)) g.DrawPath(r, p);
                    DemoBand(g, area, accent, (t - 1.2) / 0.9, fade);
                    Rectangle tag = new Rectangle(area.Left - 8, area.Top - 8, 17, 17);
                    using (SolidBrush tb = new SolidBrush(Color.FromArgb((int)(255 * fade), accent))) g.FillEllipse(tb, tag);
                    using (Font tf = new Font("Leelawadee UI", 8f, FontStyle.Bold, GraphicsUnit.Point))
                    using (StringFormat tc = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    using (SolidBrush tw = new SolidBrush(Color.FromArgb((int)(255 * fade), 10, 40, 24)))
                        g.DrawString("1", tf, tw, tag, tc);
                }
            }
        }
        g.Restore(outer);
    }
    /// <summary>
    /// A light bubble with dark text, faded by a and skipped entirely when a is zero or less.
    /// </summary>
    static void DemoThai(Graphics g, Rectangle r, Font font, StringFormat fmt, double a)
    {
        if (a <= 0) return;
        using (GraphicsPath p = PanelPill.Round(r, 10))
        using (SolidBrush bg = new SolidBrush(Color.FromArgb((int)(240 * a), 255, 247, 235))) g.FillPath(bg, p);
        using (SolidBrush t = new SolidBrush(Color.FromArgb((int)(255 * a), 28, 28, 34)))
        using (StringFormat centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
            g.DrawString("ไปกันเถอะ", font, t, r, centre);
    }

    #endregion

    /// <summary>
    /// The single redraw path. It recomputes the hover spot for the parent, chooses the panel-only
    /// or panel-plus-card surface, and scales the bitmap by PanelScale, rounding up so no edge is
    /// cut off. It then draws and presents at the position stored by Open.
    /// </summary>
    private void Render()
    {
        HoverSpotKind = -1;
        HoverSpotIndex = -1;
        // Only listed spots count. Hovering the add row leaves kind and index at -1.
        if (hoverSub >= 0)
        {
            if (hoverRow == 2 && hoverSub < Listed()) { HoverSpotKind = 2; HoverSpotIndex = hoverSub; }
            else if (hoverRow == 6 && hoverSub < LensListed()) { HoverSpotKind = 6; HoverSpotIndex = hoverSub; }
        }
        bool card = TutorialVisible;
        Size size = SurfaceOf(card ? hoverRow : -1);
        int h = size.Height, w = size.Width;
        // For example, a 440 x 462 surface at scale 1.25 becomes a 550 x 578 bitmap, because 577.5
        // is rounded up.
        int pw = (int)Math.Ceiling((double)(w * PanelScale)), ph = (int)Math.Ceiling((double)(h * PanelScale));
        using (Bitmap b = PanelPill.Make(pw, ph))
        {
            using (Graphics g = Graphics.FromImage(b))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.ScaleTransform(PanelScale, PanelScale);
                Draw(g, w, h, card);
            }
            Present(b, finalAt.X, finalAt.Y);
        }
    }

    /// <summary>
    /// Returns the row under an unscaled point, or -1. When the point is in the sub-row band, it
    /// also reports which sub row and whether the point is on that row's remove X.
    /// </summary>
    private int Hit(int x, int y, out int sub, out bool cross)
    {
        sub = -1; cross = false;
        // Tiles are tested before the helper and AI rows. The rectangles do not overlap, so the
        // order only affects speed.
        foreach (int row in new int[] { 0, 1, 2, 6, 3, 4, 7, 5 })
            if (RowRect(row).Contains(x, y)) return row;
        int top = SubStart(), rows = SubRows();
        if (y >= top && y < top + rows * SubH)
        {
            sub = (y - top) / SubH;
            // The X is hit from x = 384, just left of the 386 px circle, and only on listed rows.
            // Add rows and Mode 1 style rows never report a cross.
            cross = LensOn ? sub < LensListed() && x >= 384 : Mode != 1 && sub < Listed() && x >= 384;
            // The sub-row band belongs first to Lens, then to the open story panel, then to the
            // current mode's list.
            if (LensOn) return 6;
            if (StoryOpen) return 0;
            return Mode == 1 ? 1 : 2;
        }
        return -1;
    }

    /// <summary>
    /// Updates hover from the scaled mouse position and redraws only when row, sub row or cross
    /// actually change, so still movement within one target costs nothing.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        int x = (int)(e.X / PanelScale), y = (int)(e.Y / PanelScale);
        // Once the cursor moves over a side card to the right of the panel, hover is frozen, so
        // the card does not vanish as the cursor crosses into it.
        if (x >= W && hoverRow >= 0 && SideCard(hoverRow)) return;
        int sub; bool cross;
        // Below the panel body, the hovered row is kept, so a card drawn under the panel stays up
        // while the cursor is over it.
        int h = y >= PanelHeight ? hoverRow : Hit(x, y, out sub, out cross);
        sub = -1; cross = false;
        // Sub-row information is recomputed only inside the panel body; below it, the old hoverSub
        // and hoverCross are kept in the assignment that follows.
        if (y < PanelHeight) Hit(x, y, out sub, out cross);
        if (y < PanelHeight && h < 0)
            h = y < TilesTop() ? hoverRow : -1;   // the header keeps the current card up
        if (h != hoverRow || sub != hoverSub || cross != hoverCross)
        {
            if (h != hoverRow) demoT0 = Environment.TickCount;   // this row's picture plays from the top
            // DemoClock is called after Render so the animation timer starts or stops to match the
            // card that was just drawn.
            hoverRow = h; hoverSub = y >= PanelHeight ? hoverSub : sub; hoverCross = y >= PanelHeight ? hoverCross : cross; Render(); DemoClock();
        }
    }
    /// <summary>
    /// Leaving the form also lifts the mute set by opening AI settings, so the next hover shows
    /// tutorials again.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        cardMute = false;
        if (hoverRow != -1 || hoverSub != -1) { hoverRow = hoverSub = -1; hoverCross = false; Render(); }
        DemoClock();
    }
    /// <summary>
    /// Handles a click in the panel body only. Right-click on the custom-frames area is a clear
    /// request. A left click is dispatched by row, and sub-row clicks are handled before clicks on
    /// the rows themselves. Every state change redraws first and then raises its event, so handlers
    /// see the updated fields.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        int x = (int)(e.X / PanelScale), y = (int)(e.Y / PanelScale);
        // Clicks on a hover card or below the panel are ignored.
        if (y >= PanelHeight || x >= W) return;
        int sub; bool cross;
        int row = Hit(x, y, out sub, out cross);
        if (row < 0) return;
        // Right-click does nothing on any row except the custom tile and its list, and it is not
        // passed to the base handler.
        if (e.Button == MouseButtons.Right) { if (row == 2) { if (ClearRequested != null) ClearRequested(this, EventArgs.Empty); } return; }
        if (e.Button != MouseButtons.Left) { base.OnMouseDown(e); return; }
        if (row == 0 && sub >= 0)
        {
            // Two buttons in the story sub area: x 348 to 373 lowers the value by 5 (minimum 15),
            // and x 376 to 401 raises it by 5 (maximum 60). From 35, a click on the lower button
            // gives 30. Clicks outside both buttons, or at a limit, change nothing and raise
            // nothing.
            const int rowRight = 414; int nh = StoryHeight;
            if (x >= rowRight - 66 && x < rowRight - 40) nh = Math.Max(15, StoryHeight - 5);
            else if (x >= rowRight - 38 && x < rowRight - 12) nh = Math.Min(60, StoryHeight + 5);
            if (nh != StoryHeight)
            {
                StoryHeight = nh;
                Render();
                if (StoryHeightChanged != null) StoryHeightChanged(this, EventArgs.Empty);
            }
            return;
        }
        if (row == 6 && sub >= 0)
        {
            if (sub < LensListed())
            {
                // The spot is removed from LensLabels before the event fires, and hover is cleared
                // because the row under the cursor now holds a different spot.
                if (cross) { LensRemoveIndex = sub; List<string> lk = new List<string>(LensLabels); lk.RemoveAt(sub); LensLabels = lk.ToArray(); hoverSub = -1; hoverCross = false; Render(); if (LensRemoveRequested != null) LensRemoveRequested(this, EventArgs.Empty); }
                else { EditIndex = sub; if (LensEditRequested != null) LensEditRequested(this, EventArgs.Empty); }
            }
            else if (LensAddRequested != null) LensAddRequested(this, EventArgs.Empty);
        }
        else if (row == 1 && sub >= 0)
        {
            if (WholeStyle != sub)
            {
                WholeStyle = sub;
                Render();
                if (WholeStyleChanged != null) WholeStyleChanged(this, EventArgs.Empty);
            }
        }
        else if (row == 2 && sub >= 0)
        {
            if (sub < Listed())
            {
                if (cross)
                {
                    // Set before the labels are shortened, so RemoveIndex refers to the position
                    // in the list as it was before the click.
                    RemoveIndex = sub;
                    List<string> left = new List<string>(CustomLabels);
                    left.RemoveAt(sub);
                    CustomLabels = left.ToArray();
                    CustomCount = CustomLabels.Length;
                    hoverSub = -1; hoverCross = false;
                    Render(); // Changed is fired by the parent AFTER the rect list is updated
                    if (RemoveRequested != null) RemoveRequested(this, EventArgs.Empty);
                }
                else
                {   // the row text asks to refine the picture - same numbered rectangle
                    EditIndex = sub;
                    if (EditRequested != null) EditRequested(this, EventArgs.Empty);
                }
            }
            else if (PickRequested != null) PickRequested(this, EventArgs.Empty);
        }
        else if (row == 7)
        {
            // Chips: ปิด 1 2 3 at the right edge
            Rectangle r = RowRect(7);
            // Same x0 = 282 and 34 px pitch as DrawHistChips. For example, x = 320 gives ci = 1
            // with an offset of 4 px, which selects chip 1. x = 313 gives ci = 0 with an offset of
            // 31 px, which is in the gap between chips and is ignored.
            int x0 = r.Right - 12 - 120 - 12, ci = (x - x0) / 34;
            // Checking x >= x0 matters because integer division rounds toward zero, so points a
            // little left of x0 would otherwise compute ci = 0.
            if (x >= x0 && ci >= 0 && ci <= 3 && x - x0 - ci * 34 <= 30 && HistoryCount != ci)
            {
                HistoryCount = ci;
                Render();
                if (HistoryChanged != null) HistoryChanged(this, EventArgs.Empty);
            }
        }
        else if (row == 3)
        {   // Both enabled and disabled flip: switching off is a fresh choice too.
            On = !On;
            Render();
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
        else if (row == 4)
        {
            WaitOn = !WaitOn;
            Render();
            if (WaitChanged != null) WaitChanged(this, EventArgs.Empty);
        }
        else if (row == 6 && LensOn)
        {   // Already on: just play the press ripple
            StartPress(6);
        }
        else if (row == 6)
        {   // Turn Lens on with a press ripple
            StartPress(6);
            LensOn = true;
            Render();
            if (LensToggled != null) LensToggled(this, EventArgs.Empty);
        }
        else if (row == 5)
        {   // The switch at the right toggles AI once it can run; the rest of the row opens its settings.
            // Clicks on the switch area, the rightmost 52 px, do nothing while a notice is set;
            // they neither toggle nor open settings.
            if (x >= RowRect(5).Right - 52 && !string.IsNullOrEmpty(AiBlock)) return;  // no toggling while a notice blocks AI
            // The switch can always turn AI off, but it can turn AI on only when AiHasKey is set.
            // Any other click on the row opens settings, which mutes the tutorial and clears hover
            // first so no card covers the settings.
            if (x >= RowRect(5).Right - 52 && (AiOn || AiHasKey))
            {
                AiOn = !AiOn;
                Render();
                if (AiToggled != null) AiToggled(this, EventArgs.Empty);
            }
            else if (AiSettingsRequested != null)
            { cardMute = true; hoverRow = hoverSub = -1; Render(); AiSettingsRequested(this, EventArgs.Empty); }
        }
        else if (row == 0 && x >= RowRect(0).Right - 28 && y <= RowRect(0).Top + 28)
        {
            // The cog in the bottom-strip tile's top-right 28 px corner toggles the story panel.
            // No event is raised; the parent learns of it only through the StoryOpen field.
            StoryOpen = !StoryOpen;
            Render();
        }
        else
        {
            // Only the three mode tiles get the ripple here. Lens starts its own ripple in its own
            // branches.
            if (row < 3) StartPress(row);

            // Picking a mode while Lens is on turns Lens off. Picking the current mode again
            // raises ModeChanged without a redraw, so the parent can re-apply the mode.
            if (LensOn)
            { LensOn = false; Mode = row; Render(); if (ModeChanged != null) ModeChanged(this, EventArgs.Empty); }
            else if (Mode == row) { if (ModeChanged != null) ModeChanged(this, EventArgs.Empty); }   // re-picking the same mode still notifies
            else { Mode = row; Render(); if (ModeChanged != null) ModeChanged(this, EventArgs.Empty); }
        }
    }

    /// <summary>
    /// Card headings, indexed by row 0 to 7 in the same order as the labels in Draw.
    /// </summary>
    internal static readonly string[] Titles = { "โหมดอ่านเนื้อเรื่อง (ซับล่าง)", "โหมดออโต้ (ทั่วทั้งจอ)", "โหมดกำหนดเอง", "ไม่แสดงชื่อตัวละคร", "รอซับขึ้นครบก่อนแปล", "แปลด้วย AI (API)", "แปลเกมด้วย Google Lens", "ประวัติคำแปล" };
    /// <summary>
    /// Short row notes by row index. Only index 5 is read, as the AI row's note when AiNote is
    /// empty.
    /// </summary>
    internal static readonly string[] Notes = { "จับแถวล่างของจอ", "จับทั้งหน้าจอ", "จับเฉพาะกรอบที่ลากไว้", "แสดงเฉพาะบทสนทนา", "รอข้อความจบก่อนแปล", "ใช้คีย์ของท่านเอง", "ลากกรอบซับ พื้นหลังขยับก็แปลได้" };
    private static readonly string[][] Good =
    {
        new string[] { "โฟกัสแถบล่างเต็มความกว้างจอ ซ้ายสุดถึงขวาสุด", "จำตำแหน่งที่ซับขึ้นบ่อยเป็นหลัก เจอซับเร็วมาก" },
        new string[] { "จับทั้งหน้าจอ อ่านได้ไม่ว่าซับจะอยู่บน กลาง หรือล่าง", "ไม่ต้องตั้งอะไร ใช้ได้กับเกมที่ยังไม่แน่ใจ" },
        new string[] { "ลากกรอบคลุมตรงที่อยากให้อ่าน ได้สูงสุด 3 ที่", "กรอบเล็ก อ่านเร็วขึ้นอีก ไม่เสียเวลามองที่อื่น" },
        new string[] { "ตัดชื่อคนพูด (เช่น \"Lucia:\") ออก แปลและแสดงแค่บทพูด", "ซับสั้นลง อ่านทันง่ายขึ้น" },
        new string[] { "รอให้ข้อความหยุดเปลี่ยนก่อน แล้วแปลทีเดียว", "ไม่แปลครึ่งๆ กลางๆ ระหว่างที่ตัวหนังสือยังขึ้นไม่ครบ" }
    };
    private static readonly string[][] Fit =
    {
        new string[] { "เกมเนื้อเรื่อง แอ็กชัน ผจญภัย ที่ซับอยู่ล่างจอ", "เช่น GTA, Red Dead, The Last of Us, God of War", "ซีรีส์หรือหนังที่มีซับล่างจอก็ใช้ได้" },
        new string[] { "เกมที่ซับย้ายตำแหน่ง หรืออยู่ได้หลายที่", "เกมที่ไม่แน่ใจว่าวางซับตรงไหน ลองโหมดนี้ก่อน", "คลิปหรือเกมที่มีซับกลางจอ" },
        new string[] { "เกมที่รู้แน่ว่าซับอยู่ตรงไหน เช่น กลางจอ", "ต้องการตัดส่วนที่รก เช่น ข้อความบนจอ (HUD)", "ต้องการให้เร็วที่สุด โดยเลือกที่เดียว" },
        new string[] { "เกมที่ขึ้นชื่อคนพูดนำหน้าทุกประโยค", "เช่น GTA, เกมนิยายภาพที่มีป้ายชื่อแยก" },
        new string[] { "เกมที่ตัวหนังสือค่อยๆ ขึ้นทีละตัว", "เช่น เกมนิยายภาพ (Visual Novel), JRPG, เกมสืบสวน" }
    };
    private static readonly string[][] NotFit =
    {
        new string[] { "เกมที่ซับอยู่กลางหรือบนจอ ให้ใช้โหมดออโต้แทน", "หรือโหมดกำหนดเอง ที่ลากกรอบเองได้" },
        new string[] { "ช้ากว่าโหมดเนื้อเรื่องเล็กน้อย เพราะต้องไล่หาทั้งจอ", "เกมซับล่างปกติ ใช้โหมดเนื้อเรื่องดีกว่า" },
        new string[] { "ถ้าลากกรอบผิดที่ จะไม่เจอซับเลย", "กด ✕ ที่กรอบเพื่อเอาออก · กด + เพื่อเพิ่มจุดใหม่" },
        new string[] { "เกมที่มีหลายคนคุยกันและต้องรู้ว่าใครพูด", "ปิดสวิตช์นี้ จะเห็นชื่อในคำแปลด้วย" },
        new string[] { "เกมที่ซับขึ้นทั้งบรรทัดทันที (เช่น GTA)", "เปิดแล้วจะช้าลงเปล่าๆ ควรปิดไว้" }
    };
}
