// Helpers for the tests that need the X display: a UI thread of their own, real pointer input
// through xdotool, and waiting for what the program does on its own threads.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share one display and one pointer, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Desk
{
    /// <summary>
    /// Makes a form on a new STA thread with its own message loop, as ModeHint.Spawn does.
    /// </summary>
    public static T Start<T>(Func<T> make) where T : Form
    {
        T form = null;
        var ready = new ManualResetEvent(false);
        var t = new Thread(() => { form = make(); IntPtr h = form.Handle; ready.Set(); Application.Run(); });
        t.SetApartmentState(ApartmentState.STA);
        t.IsBackground = true;
        t.Start();
        ready.WaitOne();
        return form;
    }

    public static void On(Control c, Action a) { c.Invoke(a); }
    public static R On<R>(Control c, Func<R> f) { return (R)c.Invoke(f); }

    /// <summary>
    /// A plain form of one colour, shown at that place on its own UI thread.
    /// </summary>
    public static Form Solid(Color colour, Rectangle at)
    {
        Form f = Start(() => new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, Bounds = at, BackColor = colour, TopMost = true });
        On(f, () => { f.Show(); f.Bounds = at; });
        Thread.Sleep(400);
        return f;
    }

    /// <summary>
    /// Moves the pointer to a corner no window takes. Mono's pointer query, which the program's
    /// hosts make every 15 ms, loops for ever on a window destroyed under the pointer while it
    /// looks, so a window is closed or killed only with the pointer off it.
    /// </summary>
    public static void Away() { Xdo("mousemove 1279 0"); }

    public static void Close(Form f) { Away(); On(f, () => f.Close()); }

    public static void Xdo(string args)
    {
        using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false })) p.WaitForExit();
        Thread.Sleep(60);
    }

    /// <summary>
    /// A left drag with the real pointer, in small steps as a hand would move it.
    /// </summary>
    public static void Drag(Point from, Point to)
    {
        Xdo("mousemove " + from.X + " " + from.Y);
        Xdo("mousedown 1");
        for (int i = 1; i <= 5; i++) Xdo("mousemove " + (from.X + (to.X - from.X) * i / 5) + " " + (from.Y + (to.Y - from.Y) * i / 5));
        Xdo("mouseup 1");
    }

    public static bool Until(Func<bool> done, int ms = 5000)
    {
        var watch = Stopwatch.StartNew();
        // Application.OpenForms is shared with the program's UI threads, so a look at it may
        // meet it mid-change: that look is taken again.
        while (watch.ElapsedMilliseconds < ms) { try { if (done()) return true; } catch (InvalidOperationException) { } Thread.Sleep(20); }
        return done();
    }

    /// <summary>
    /// Whether the screen shows a bright pixel in the rectangle: an empty window shows none.
    /// </summary>
    public static bool Lit(Rectangle r)
    {
        r.Intersect(Screen);
        using (var shot = new Bitmap(r.Width, r.Height))
        {
            using (var g = Graphics.FromImage(shot)) g.CopyFromScreen(r.Location, Point.Empty, r.Size);
            for (int y = 0; y < r.Height; y++)
                for (int x = 0; x < r.Width; x++) { Color c = shot.GetPixel(x, y); if (c.R + c.G + c.B > 60) return true; }
        }
        return false;
    }

    /// <summary>
    /// Whether the form shows its picture on the screen where it lies.
    /// </summary>
    public static bool Shows(Form f) { return Lit(On(f, () => f.Bounds)); }

    public static Rectangle Screen { get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds; } }
}
