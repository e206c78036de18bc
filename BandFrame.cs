/*
 * Draws and runs a resizable band frame on a per-pixel-alpha window. SetBand supplies the screen
 * bounds and the band top, and SetInsets supplies the left, right and bottom insets. Render turns
 * these screen-pixel values into a window size and position, paints everything into a bitmap and
 * passes it to Present. On mouse input, HitEdge sorts each point into a button, an edge or
 * nothing. Pressing an edge starts a captured drag, in which OnMouseMove rewrites BandTopS or one
 * inset, recomputes Percent and re-renders. Releasing fires Changed once, while reset and done
 * only raise their events and change no values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

/// <summary>
/// กรอบอ่านซับแบบลอยที่ "ยืดหดได้" — ลากขอบเพื่อปรับกว้าง/สูงเอง
/// + ↺รีเซ็ต + ⋮⋮ลาก
/// </summary>
public class BandFrame : FloatForm
{
    public static readonly Color Orange = Color.FromArgb(242, 138, 22);
    /// <summary>
    /// M is the window margin left, right and below the reading area, and CapH is the height of the
    /// top row that holds the capsule. The constant 52 used elsewhere equals 2 * M.
    /// </summary>
    const int M = 26, CapH = 48, Th = 3;

    public event EventHandler Changed;
    public event EventHandler ResetClicked;
    public event EventHandler DoneClicked;
    public int MinTop, MaxTop, Percent = 35;          // ขอบเขตเส้นบน + เปอร์เซ็นต์พื้นที่
    public int InsetL, InsetR, InsetB;                // ขอบซ้าย/ขวา/ล่าง (พิกเซลบนจอ)
    public int ScrL, ScrT, ScrW, ScrH;                // ขอบเขตจอ (พิกเซลบนจอ)
    public int BandTopS;                              // เส้นบน (พิกเซลบนจอ)
    public bool Dragging;

    char mode, hot = ' ';
    /// <summary>
    /// wW and wH are the current window size in pixels; they keep the 200 defaults until the first
    /// Render.
    /// </summary>
    int grabOffset, wW = 200, wH = 200;

    public int BandTop { get { return BandTopS; } }

    public BandFrame()
    {
        PerPixelAlpha = true;
    }

    // ขอบซับเปลี่ยน → กรอบยืด/หดตาม
    public void SetInsets(int l, int r, int b)
    {
        // Returns early on unchanged values to skip a redraw. Before SetBand has given a width,
        // values are only stored.
        if (l == InsetL && r == InsetR && b == InsetB) return;
        InsetL = l; InsetR = r; InsetB = b;
        if (ScrW > 0) Render();
    }

    public void SetBand(int left, int screenTop, int width, int screenBottom, int bandTop)
    {
        ScrL = left;
        ScrT = screenTop;
        ScrW = width;
        // ScrH is derived from the bottom edge, so 0..1080 gives 1080.
        ScrH = screenBottom - screenTop;
        BandTopS = bandTop;
        Render();
    }

    /// <summary>
    /// The reading area in window coordinates. Its top-left sits at (M, CapH), which Render places
    /// exactly on the band top on screen.
    /// </summary>
    Rectangle Inner
    {
        get
        {
            // พื้นที่อ่านซับ ใต้แถวแคปซูล
            return new Rectangle(M, CapH, wW - 52, wH - CapH - M);
        }
    }

    Rectangle Capsule
    {
        get
        {
            Rectangle ir = Inner; int cw = 610, ch = 38;
            // Centres a fixed 610x38 capsule horizontally on Inner and vertically on its top edge,
            // so it spans CapH-19 to CapH+19.
            return new Rectangle(ir.Left + ir.Width / 2 - cw / 2, ir.Top - ch / 2, cw, ch);
        }
    }

    Rectangle GripRect
    {
        // The left 330 pixels of the capsule, including the text and the percent pill, act as a
        // handle for the top edge.
        get { Rectangle c = Capsule; return new Rectangle(c.X, c.Y, 330, c.Height); }
    }

    Rectangle ResetRect
    {
        get { Rectangle c = Capsule; return new Rectangle(c.X + 338, c.Y + 5, 128, c.Height - 10); }
    }

    Rectangle DoneRect
    {
        get { Rectangle c = Capsule; return new Rectangle(c.X + 472, c.Y + 5, 132, c.Height - 10); }
    }

    /// <summary>
    /// Returns 'x' reset, 'd' done, 't' top, 'l' left, 'r' right, 'b' bottom or ' ' none. Buttons
    /// are tested first because the capsule overlaps the ±9 top-edge zone. Top is tested before the
    /// sides, so corners resize the top.
    /// </summary>
    char HitEdge(Point p)
    {
        Rectangle ir = Inner;
        if (ResetRect.Contains(p)) return 'x';
        if (DoneRect.Contains(p)) return 'd';
        if (GripRect.Contains(p) || (p.Y >= ir.Top - 9 && p.Y <= ir.Top + 9 && p.X >= ir.Left - 10 && p.X <= ir.Right + 10)) return 't';
        if (p.X >= ir.Left - 9 && p.X <= ir.Left + 9 && p.Y >= ir.Top && p.Y <= ir.Bottom) return 'l';
        if (p.X >= ir.Right - 9 && p.X <= ir.Right + 9 && p.Y >= ir.Top && p.Y <= ir.Bottom) return 'r';
        if (p.Y >= ir.Bottom - 9 && p.Y <= ir.Bottom + 9 && p.X >= ir.Left && p.X <= ir.Right) return 'b';
        return ' ';
    }

    static GraphicsPath Pill(RectangleF r)
    {
        GraphicsPath p = new GraphicsPath();
        // d is the end-cap diameter: the two 180° arcs give half-round ends, so a 610x38 rectangle
        // gets 38-pixel circles at both ends.
        float d = Math.Min(r.Height, r.Width);
        p.AddArc(r.X, r.Y, d, d, 90, 180);
        p.AddArc(r.Right - d, r.Y, d, d, 270, 180);
        p.CloseFigure(); return p;
    }

    /// <summary>
    /// Draws a 30-pixel orange knob with a white ring. horizontal picks two horizontal grip lines
    /// (the bottom knob) or two vertical ones (the side knobs).
    /// </summary>
    static void Knob(Graphics g, float cx, float cy, bool horizontal)
    {
        using (SolidBrush b = new SolidBrush(Orange))
            g.FillEllipse(b, cx - 15f, cy - 15f, 30f, 30f);
        using (Pen p = new Pen(Color.White, 2f))
            g.DrawEllipse(p, cx - 15f, cy - 15f, 30f, 30f);
        using (Pen q = new Pen(Color.FromArgb(34, 22, 8), 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
        {
            if (horizontal)
            {
                g.DrawLine(q, cx - 5, cy - 3, cx + 5, cy - 3);
                g.DrawLine(q, cx - 5, cy + 3, cx + 5, cy + 3);
            }
            else
            {
                g.DrawLine(q, cx - 3, cy - 5, cx - 3, cy + 5);
                g.DrawLine(q, cx + 3, cy - 5, cx + 3, cy + 5);
            }
        }
    }

    void Render()
    {
        if (ScrW <= 0) return;
        // กรอบ = ขอบเขตจอ หักขอบซ้าย/ขวา/ล่าง เริ่มจากเส้นบน
        int ww = Math.Max(160, ScrW - InsetL - InsetR);
        // The height runs from the band top to the screen bottom minus InsetB. For ScrT 0, ScrH
        // 1080, InsetB 40 and BandTopS 700, wh is 340, so wH is 340+48+26=414.
        int wh = Math.Max(60, (ScrT + ScrH) - InsetB - BandTopS);
        wW = ww + 52; wH = wh + CapH + M;
        using (Bitmap bmp = PanelPill.Make(wW, wH))
        {
            using (Graphics g = Graphics.FromImage(bmp)) DrawAll(g);
            // The window is offset by M left and CapH up, so Inner's corner lands at (ScrL+InsetL,
            // BandTopS).
            Present(bmp, ScrL + InsetL - M, BandTopS - CapH);
        }
    }

    void DrawAll(Graphics g)
    {
        g.Clear(Color.Transparent);
        Rectangle ir = Inner;
        // พื้นจับขอบแบบเกือบใส + ขอบสีส้ม + ปุ่มจับ
        using (SolidBrush sb = new SolidBrush(Color.FromArgb(3, 255, 255, 255)))
        {
            // These near-transparent strips cover the same zones HitEdge uses, giving those pixels
            // a nonzero alpha while the inside of the frame stays fully clear.
            g.FillRectangle(sb, ir.Left - 10, ir.Top - 9, ir.Width + 20, 19);
            g.FillRectangle(sb, ir.Left - 9, ir.Top, 19, ir.Height);
            g.FillRectangle(sb, ir.Right - 9, ir.Top, 19, ir.Height);
            g.FillRectangle(sb, ir.Left, ir.Bottom - 9, ir.Width, 19);
        }
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        using (SolidBrush bb = new SolidBrush(Orange))
        {
            g.FillRectangle(bb, ir.Left - 1, ir.Top - 1, ir.Width + 3, 3);
            g.FillRectangle(bb, ir.Left - 1, ir.Bottom - 1, ir.Width + 3, 3);
            g.FillRectangle(bb, ir.Left - 1, ir.Top - 1, 3, ir.Height + 3);
            g.FillRectangle(bb, ir.Right - 1, ir.Top - 1, 3, ir.Height + 3);
        }
        float lx = ir.Left + 0.5f, rx = ir.Right + 0.5f;
        float my = ir.Top + ir.Height / 2f, mx = ir.Left + ir.Width / 2f, by = ir.Bottom + 0.5f;
        Knob(g, lx, my, false);
        Knob(g, rx, my, false);
        Knob(g, mx, by, true);

        // แคปซูล
        Rectangle cap = Capsule;
        using (GraphicsPath path = Pill(cap))
        {
            using (LinearGradientBrush lg = new LinearGradientBrush(cap,
                Color.FromArgb(44, 40, 36), Color.FromArgb(20, 20, 24), 90f))
                g.FillPath(lg, path);
            using (Pen pen = new Pen(Orange, 2f)) g.DrawPath(pen, path);
        }
        using (Font f = new Font("Leelawadee UI", 9.5f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat sf = new StringFormat
        { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        using (StringFormat rf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
        {
            // มือจับ ⋮⋮ + คำอธิบาย
            using (SolidBrush dots = new SolidBrush(Color.FromArgb(160, 120, 70)))
                for (int i = 0; i < 3; i++) { g.FillEllipse(dots, cap.X + 18, cap.Y + 11 + i * 7, 4, 4); g.FillEllipse(dots, cap.X + 25, cap.Y + 11 + i * 7, 4, 4); }
            g.DrawString("ลากขอบหรือจุดกลมเพื่อปรับพื้นที่ที่อ่านซับ", f, Brushes.White,
                         new RectangleF(cap.X + 42, cap.Y, 250, cap.Height), sf);
            // เปอร์เซ็น
            RectangleF pp = new RectangleF(cap.X + 286, cap.Y + 7, 44, cap.Height - 14);
            // The percent pill sits inside GripRect, so dragging on it moves the top edge.
            using (GraphicsPath pill = Pill(pp)) using (SolidBrush b = new SolidBrush(Orange)) g.FillPath(b, pill);
            using (SolidBrush txt = new SolidBrush(Color.FromArgb(34, 22, 8)))
                g.DrawString(Percent + "%", f, txt, pp, rf);
            // ปุ่มรีเซ็ต
            Rectangle rr = ResetRect; bool hx = hot == 'x';
            using (GraphicsPath rp = Pill(rr))
            {
                using (SolidBrush rb = new SolidBrush(hx ? Color.FromArgb(255, 74, 58, 40)
                                                         : Color.FromArgb(255, 44, 44, 50))) g.FillPath(rb, rp);
                using (Pen rpn = new Pen(hx ? Orange : Color.FromArgb(255, 96, 98, 108), hx ? 1.8f : 1.2f)) g.DrawPath(rpn, rp);
            }
            g.DrawString("↺  รีเซ็ต", f, Brushes.White, rr, rf);
            // ปุ่มเสร็จสิ้น
            Rectangle dr = DoneRect; bool hd = hot == 'd';
            using (GraphicsPath dp = Pill(dr))
            {
                using (SolidBrush db = new SolidBrush(hd ? Color.FromArgb(110, 240, 165) : Color.FromArgb(70, 215, 130)))
                    g.FillPath(db, dp);
                using (SolidBrush dt = new SolidBrush(Color.FromArgb(10, 40, 24)))
                    g.DrawString("✓  เสร็จสิ้น", f, dt, dr, rf);
            }
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (Dragging)
        {
            // Uses the screen cursor rather than e.Location because BandTopS, the insets and the
            // Scr fields are all screen pixels and the window moves while it redraws.
            Point p = Cursor.Position;
            // grabOffset keeps the band top at the same distance from the cursor as at the press,
            // clamped to MinTop..MaxTop.
            if (mode == 't') BandTopS = Math.Max(MinTop, Math.Min(MaxTop, p.Y - grabOffset));
            else if (mode == 'l') InsetL = Math.Max(0, Math.Min((int)(ScrW * 0.45), p.X - ScrL));
            else if (mode == 'r') InsetR = Math.Max(0, Math.Min((int)(ScrW * 0.45), (ScrL + ScrW) - p.X));
            else if (mode == 'b') InsetB = Math.Max(0, Math.Min(ScrH - (BandTopS - ScrT) - 80, (ScrT + ScrH) - p.Y));
            // Percent counts only the height from band top to screen bottom and ignores the
            // insets: (1080-700)*100/1080 = 35.19, which rounds to 35.
            Percent = (int)Math.Round((ScrT + ScrH - BandTopS) * 100.0 / ScrH);
            Render();
            return;
        }
        char h = HitEdge(e.Location);
        // Only the two buttons have a hover look, and Render runs only when that state changes.
        char newHot = (h == 'x' || h == 'd') ? h : ' ';
        if (newHot != hot) { hot = newHot; Render(); }
        Cursor = h == 'x' ? Cursors.Hand
               : h == 'd' ? Cursors.Hand
               : ((h == 't' || h == 'b') ? Cursors.SizeNS
                  : ((h == 'l' || h == 'r') ? Cursors.SizeWE
                     : Cursors.Default));
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        // Clears any button highlight so it does not stay lit after the pointer leaves.
        if (hot != ' ') { hot = ' '; Render(); }
        base.OnMouseLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            char h = HitEdge(e.Location);
            if (h == 'x') { if (ResetClicked != null) ResetClicked(this, EventArgs.Empty); }
            else if (h == 'd') { if (DoneClicked != null) DoneClicked(this, EventArgs.Empty); }
            else if (h != ' ')
            {
                mode = h;
                Dragging = true;
                // The offset is taken for every drag mode but read only by the top-edge drag.
                grabOffset = Cursor.Position.Y - BandTopS;
                // Capture keeps move and up events arriving while the cursor is outside the
                // window.
                Capture = true;
            }
        }
        base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Changed fires once per finished drag, never during moves, so listeners see only the
        // final band.
        if (Dragging) { Dragging = false; Capture = false; if (Changed != null) Changed(this, EventArgs.Empty); }
        base.OnMouseUp(e);
    }
}
