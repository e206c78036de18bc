/*
 * The volume pill VolumeHost opens under the mini player's volume button: a dark capsule with a
 * speaker mark that mutes and unmutes, a slider for Value dragged with the mouse, and a switch for
 * skipping speaker names. The controls are only pixels, so the mouse handlers hit-test the same
 * rectangles Picture draws and raise the events VolumeHost listens to.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class VolumePill : FadeForm
{
    public const int W = 196, Total = 92;
    public double Value = 1.0;
    /// <summary>
    /// The level the speaker mark returns to when it unmutes.
    /// </summary>
    public double Before = 1.0;
    public bool SkipNames = true;
    public bool Sliding;
    public event EventHandler Changed, Released, NamesChanged;

    // The track runs from x 46 to 146; the speaker, the track and the switch row are hit-tested by
    // these rectangles.
    const int TrackL = 46, TrackW = 100;
    readonly Rectangle speaker = new Rectangle(8, 12, 32, 32);
    readonly Rectangle slider = new Rectangle(TrackL - 8, 12, TrackW + 16, 32);
    readonly Rectangle names = new Rectangle(0, 50, W, Total - 50);

    protected override Bitmap Picture()
    {
        Bitmap bmp = PanelPill.Make(W, Total);
        Color orange = Color.FromArgb(255, 242, 138, 22);
        using (Graphics g = Graphics.FromImage(bmp))
        using (Font small = new Font("Leelawadee UI", 9f, FontStyle.Bold, GraphicsUnit.Point))
        using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap })
        {
            Back(g, W, Total, 20);
            bool muted = Value <= 0.001;
            Speaker(g, speaker, muted ? Color.FromArgb(255, 255, 107, 107) : Color.White, muted ? -1 : Value < 0.5 ? 1 : 2);
            float cy = speaker.Top + speaker.Height / 2f;
            using (GraphicsPath t = PanelPill.Round(new RectangleF(TrackL, cy - 3, TrackW, 6), 3))
            using (SolidBrush b = new SolidBrush(Color.FromArgb(255, 60, 62, 70))) g.FillPath(b, t);
            float kx = TrackL + (float)(TrackW * Value);
            if (Value > 0.01)
                using (GraphicsPath t = PanelPill.Round(new RectangleF(TrackL, cy - 3, kx - TrackL, 6), 3))
                using (SolidBrush b = new SolidBrush(orange)) g.FillPath(b, t);
            g.FillEllipse(Brushes.White, kx - 7, cy - 7, 14, 14);
            using (Pen ring = new Pen(orange, 1.8f)) g.DrawEllipse(ring, kx - 7, cy - 7, 14, 14);
            using (SolidBrush grey = new SolidBrush(Color.FromArgb(255, 160, 164, 176)))
            {
                g.DrawString((int)Math.Round(Value * 100) + "%", small, grey, new RectangleF(TrackL + TrackW + 8, cy - 10, 40, 20), sf);
                g.DrawString("ข้ามชื่อคนพูด", small, Brushes.White, new RectangleF(14, names.Top, W - 70, names.Height - 6), sf);
            }
            TogglePill.Switch(g, W - 14 - 40, names.Top + (names.Height - 6) / 2f - 11, SkipNames);
        }
        return bmp;
    }

    /// <summary>
    /// A speaker with one or two sound waves, or, at level -1, a cross for muted.
    /// </summary>
    static void Speaker(Graphics g, Rectangle r, Color ink, int level)
    {
        float cx = r.Left + r.Width / 2f - 4, cy = r.Top + r.Height / 2f;
        using (SolidBrush b = new SolidBrush(ink))
            g.FillPolygon(b, new PointF[] { new PointF(cx - 7, cy - 4), new PointF(cx - 3, cy - 4), new PointF(cx + 3, cy - 9),
                new PointF(cx + 3, cy + 9), new PointF(cx - 3, cy + 4), new PointF(cx - 7, cy + 4) });
        using (Pen pen = new Pen(ink, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
        {
            if (level < 0) { g.DrawLine(pen, cx + 7, cy - 4, cx + 14, cy + 4); g.DrawLine(pen, cx + 14, cy - 4, cx + 7, cy + 4); return; }
            for (int i = 1; i <= level; i++) g.DrawArc(pen, cx + 3 - i * 5, cy - i * 5, i * 10, i * 10, -45, 90);
        }
    }

    void SetValue(double v)
    {
        v = Math.Max(0, Math.Min(1, v));
        if (v == Value) return;
        Value = v;
        Render();
        if (Changed != null) Changed(this, EventArgs.Empty);
    }

    void SlideTo(int x) { SetValue((x - TrackL) / (double)TrackW); }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button != MouseButtons.Left) return;
        if (speaker.Contains(e.Location))
        {
            // Muting remembers the level, so unmuting brings it back.
            if (Value > 0.001) { Before = Value; SetValue(0); }
            else SetValue(Before);
        }
        else if (slider.Contains(e.Location)) { Sliding = true; Capture = true; SlideTo(e.X); }
        else if (names.Contains(e.Location))
        {
            SkipNames = !SkipNames;
            Render();
            if (NamesChanged != null) NamesChanged(this, EventArgs.Empty);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (Sliding) SlideTo(e.X);
        Cursor = Sliding || speaker.Contains(e.Location) || slider.Contains(e.Location) || names.Contains(e.Location) ? Cursors.Hand : Cursors.Default;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (!Sliding) return;
        Sliding = false;
        Capture = false;
        if (Released != null) Released(this, EventArgs.Empty);
    }
}
