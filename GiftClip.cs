/*
 * A borderless, topmost window with rounded corners plays one video clip centred in a given work
 * area, resizing itself to the clip once it opens. Media events drive its life: opening sizes the
 * window and starts play, while the clip ending, a click, or a failure that is not the first
 * before opening closes it. A 33 ms timer measures time since opening on a shared stopwatch and
 * sets opacity and volume together, fading in over 550 ms and easing out over the last 1.4 s. A
 * two-minute timer closes the window whatever else happens. A static helper plays a clip silently
 * offscreen for 1.8 s and then tears it down.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

public class GiftClip : System.Windows.Forms.Form
{
    private readonly MediaElement media;
    private readonly ElementHost host;
    private readonly Stopwatch life = Stopwatch.StartNew();
    private readonly Rectangle area;
    private readonly System.Windows.Forms.Timer guard;
    private readonly System.Windows.Forms.Timer fader;
    /// <summary>
    /// Set only in MediaOpened; it stops the fader before the clip has a duration and makes a later
    /// failure close instead of retrying.
    /// </summary>
    private bool opened;
    private bool retried;
    /// <summary>
    /// Lets a tick that jumps past the fade-in still land opacity and volume exactly at 1.0, and
    /// only once.
    /// </summary>
    private bool inDone;
    private long openedAt;

    public GiftClip(Rectangle workArea, string path)
    {
        area = workArea;
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        ShowInTaskbar = false;
        TopMost = true;
        BackColor = Color.Black;
        ClientSize = new Size(480, 270);
        CenterOnScreen();

        media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual,
                                   Stretch = System.Windows.Media.Stretch.Uniform, Volume = 1.0 };
        // Starts invisible and silent, overriding the Volume of 1.0 above; only the fader raises
        // them after opening.
        Opacity = 0;
        media.Volume = 0;
        media.MediaOpened += (s, e) => {
            // Size the window to the clip itself so it is never cropped.
            FitToVideo();
            opened = true;
            openedAt = life.ElapsedMilliseconds;
            media.Play();
        };
        media.MediaEnded += (s, e) => Close();
        media.MediaFailed += (s, e) => {
            // The source is cleared and set again to force a reload, then paused exactly as in the
            // constructor so MediaOpened can start playback.
            if (!retried && !opened) {
                retried = true;                                    // one retry before giving up
                Uri src = media.Source;
                media.Source = null;
                media.Source = src;
                media.Pause();
            } else {
                Close();
            }
        };
        media.MouseDown += (s, e) => Close();

        host = new ElementHost { Dock = System.Windows.Forms.DockStyle.Fill, Child = media };
        Controls.Add(host);

        media.Source = new Uri(path);
        media.Pause();                        // held until the media has opened

        guard = new System.Windows.Forms.Timer { Interval = 120000 };
        guard.Tick += (s, e) => Close();
        guard.Start();

        // One smooth, monotonic envelope owns opacity AND volume, so the clip
        // always breathes in, breathes out, and switches off silent.
        fader = new System.Windows.Forms.Timer { Interval = 33 };   // ticks on the UI thread
        fader.Tick += (s, e) => {
            if (!opened || !media.NaturalDuration.HasTimeSpan) return;
            double t = life.ElapsedMilliseconds - openedAt;
            if (t < IN_MS) {                                        // quick fade in
                // For example, 275 ms after opening gives 0.5 for both opacity and volume.
                double a = t / IN_MS;
                Opacity = a;
                media.Volume = a;
            } else if (!inDone) {
                inDone = true;
                Opacity = 1.0;
                media.Volume = 1.0;
            }

            // This runs after the fade-in block in the same tick, so on a very short clip the
            // fade-out value wins.
            double remaining = (media.NaturalDuration.TimeSpan - media.Position).TotalSeconds;
            if (remaining < OUT_S) {                                // eased fade, the last 1.4s
                double k = Math.Max(0, remaining / OUT_S);
                // Smoothstep easing: 0.7 s left gives k = 0.5 and stays 0.5, while 0.35 s left
                // gives k = 0.25, eased to about 0.156.
                k = k * k * (3 - 2 * k);
                Opacity = k;
                media.Volume = k;
                // Closes within 0.04 s of the end without waiting for MediaEnded, so the window
                // goes away already faded and silent.
                if (remaining <= 0.04) Close();
            }
        };
        fader.Start();
    }

    // Plays a clip silently in a tiny offscreen window for a moment so a later
    // showing starts without a cold start; closes itself.
    public static void Prewarm(string path)
    {
        try {
            var f = new System.Windows.Forms.Form {
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.None,
                ShowInTaskbar = false, StartPosition = System.Windows.Forms.FormStartPosition.Manual,
                Location = new Point(-4000, -4000), Size = new Size(64, 36), Opacity = 0 };
            var m = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual, Volume = 0 };
            var h = new ElementHost { Dock = System.Windows.Forms.DockStyle.Fill, Child = m };
            f.Controls.Add(h);
            m.Source = new Uri(path);
            // Nothing keeps a reference to this form; the timer below alone closes and disposes
            // it, and any exception during setup is swallowed.
            f.Show(); m.Play();
            var t = new System.Windows.Forms.Timer { Interval = 1800 };
            t.Tick += (s, e) => {
                t.Stop(); t.Dispose();
                try { m.Stop(); m.Close(); } catch { }
                h.Dispose(); f.Close(); f.Dispose();
            };
            t.Start();
        } catch { }
    }

    private void FitToVideo()
    {
        int vw = media.NaturalVideoWidth, vh = media.NaturalVideoHeight;
        if (vw <= 0 || vh <= 0) return;
        const double margin = 0.6;                           // at most 60% of the work area
        // For example, a 1920x1080 area and a 1280x720 clip give min(0.9, 0.9), so 1152x648, while
        // a 320x180 clip scales by 3.6, is capped at 1.5 and becomes 480x270.
        double scale = Math.Min(area.Width * margin / vw, area.Height * margin / vh);
        if (scale > 1.5) scale = 1.5;                        // do not over-enlarge small clips
        ClientSize = new Size(Math.Max(160, (int)(vw * scale)),
                              Math.Max(90, (int)(vh * scale)));
        CenterOnScreen();
    }

    public int VideoWidth { get { return media.NaturalVideoWidth; } }

    private void CenterOnScreen()
    {
        Left = area.Left + (area.Width - Width) / 2;
        Top = area.Top + (area.Height - Height) / 2;
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (Width < 40 || Height < 40) return;
        // The arc size is a quarter of the shorter side, capped at 56; for example, 480x270 gives
        // 67, which becomes 56.
        int r = Math.Min(Math.Min(Width, Height) / 4, 56);
        using (var p = new GraphicsPath()) {
            p.AddArc(0, 0, r, r, 180, 90);
            p.AddArc(Width - r, 0, r, r, 270, 90);
            p.AddArc(Width - r, Height - r, r, r, 0, 90);
            p.AddArc(0, Height - r, r, r, 90, 90);
            p.CloseFigure();
            Region = new Region(p);
        }
    }

    private const int IN_MS = 550;       // soft fade-in
    private const double OUT_S = 1.4;    // eased fade-out, no abrupt cut

    protected override void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        guard.Stop();
        guard.Dispose();
        fader.Stop();
        fader.Dispose();
        // Stop and Close errors are ignored so that the host is still disposed.
        try {
            media.Stop();
            media.Close();
        } catch { }
        host.Dispose();
        // Collect shortly after closing to release the player's memory.
        ThreadPool.QueueUserWorkItem(_ => {
            Thread.Sleep(1500);
            GC.Collect();
        });
    }
}
