/*
 * The base of the floating windows: a borderless, topmost form that stays out of the taskbar and
 * shows without taking focus. A subclass paints its whole surface into a bitmap and hands it to
 * Present, which places the window with the bitmap's size, keeps a copy and paints that copy at
 * the given whole-window alpha, straight onto a shown window and again each time it shows. With
 * PerPixelAlpha, fully transparent pixels take the transparency key, so they drop out where the
 * window manager honours it; elsewhere they show dark.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class FloatForm : Form
{
    /// <summary>
    /// Near-black, so the pixels it keys out still look like the dark panels where no window
    /// manager honours the key.
    /// </summary>
    static readonly Color Key = Color.FromArgb(255, 1, 0, 1);
    bool perPixelAlpha;
    public bool PerPixelAlpha
    {
        get { return perPixelAlpha; }
        set { perPixelAlpha = value; TransparencyKey = value ? Key : Color.Empty; }
    }
    /// <summary>
    /// Lets a left drag anywhere on the window move it. The windows that take clicks themselves
    /// turn it off.
    /// </summary>
    public bool Draggable = true;
    Bitmap picture;
    Point grab;
    bool dragging;

    public FloatForm()
    {
        FormBorderStyle = FormBorderStyle.None;
        StartPosition = FormStartPosition.Manual;
        ShowInTaskbar = false;
        TopMost = true;
        BackColor = Key;
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    protected override bool ShowWithoutActivation { get { return true; } }

    protected override CreateParams CreateParams
    {
        get
        {
            // WS_EX_NOACTIVATE keeps clicks from taking focus, and WS_EX_TOOLWINDOW keeps the
            // window out of the taskbar and the task switcher.
            CreateParams cp = base.CreateParams;
            cp.ExStyle |= 0x08000000 | 0x80;
            return cp;
        }
    }

    public void Present(Bitmap bitmap, int x, int y) { Present(bitmap, x, y, 255); }

    /// <summary>
    /// Keeps a copy, since callers dispose the bitmap right after.
    /// </summary>
    public void Present(Bitmap bitmap, int x, int y, byte alpha)
    {
        Bitmap old = picture;
        picture = new Bitmap(bitmap);
        if (old != null) old.Dispose();
        Bounds = new Rectangle(x, y, bitmap.Width, bitmap.Height);
        SetAlpha(alpha);
        // Drawn straight onto a shown window by OnPaint, whose clear ground leaves the transparent
        // pixels nothing of the old picture; a hidden one paints it when it shows.
        if (Visible) using (Graphics g = CreateGraphics()) OnPaint(new PaintEventArgs(g, ClientRectangle));
    }

    /// <summary>
    /// Asks for a paint each time the window shows, since under Mono the first one is sometimes
    /// never delivered.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); if (Visible) Invalidate(); }

    public void SetAlpha(byte alpha) { Opacity = alpha / 255.0; }

    protected override void OnPaint(PaintEventArgs e)
    {
        e.Graphics.Clear(BackColor);
        if (picture != null) e.Graphics.DrawImageUnscaled(picture, 0, 0);
    }

    /// <summary>
    /// Lets mouse input pass through the window to whatever lies below, or stops it doing so.
    /// </summary>
    public static void ClickThrough(IntPtr handle, bool on)
    {
        // Index -20 is the extended style; 0x20 is WS_EX_TRANSPARENT and 0x80000 WS_EX_LAYERED.
        int style = GetWindowLong(handle, -20);
        SetWindowLong(handle, -20, on ? style | 0x20 | 0x80000 : style & ~0x20);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (Draggable && e.Button == MouseButtons.Left) { dragging = true; grab = new Point(Cursor.Position.X - Left, Cursor.Position.Y - Top); }
        base.OnMouseDown(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (dragging) Location = new Point(Cursor.Position.X - grab.X, Cursor.Position.Y - grab.Y);
        base.OnMouseMove(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        dragging = false;
        base.OnMouseUp(e);
    }

    [DllImport("user32.dll")] static extern int GetWindowLong(IntPtr hwnd, int index);
    [DllImport("user32.dll")] static extern int SetWindowLong(IntPtr hwnd, int index, int value);
}
