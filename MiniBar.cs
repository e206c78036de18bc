/*
 * The mini player: a small dark topmost bar with the start pill (its panel opens from VolumeHost),
 * Play/Stop for reading, the volume button and a label with the last line read. A WinForms timer
 * hands VolumeHost its anchors and hands each flag VolumeHost raises on to the class that exists
 * for it: ModeHint for a new read mode, BandFrame for the story band, and, for every other flag,
 * one line on standard output. While Play is on, a background thread reads the read mode's area
 * every half second: capture, filters, OCR, noise gate, library lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public class MiniBar : Form
{
    readonly VolumeHost Host = new VolumeHost();
    readonly BandFrame Band = new BandFrame();
    readonly ResizeNote Note = new ResizeNote();
    ModeHint Hint;
    readonly RoundButton start, play, volume;
    readonly Label line;
    readonly System.Windows.Forms.Timer watch;
    Size firstSize;
    bool storyWas;
    volatile bool reading;
    /// <summary>
    /// What the reading thread captures next: set on the UI thread by each tick.
    /// </summary>
    volatile object readJob;
    string lastLine = "";

    public MiniBar()
    {
        Text = "แปลซับ";
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        StartPosition = FormStartPosition.Manual;
        TopMost = true;
        BackColor = Color.FromArgb(16, 16, 18);
        ForeColor = Color.White;
        ClientSize = new Size(440, 112);
        Location = new Point(Screen.PrimaryScreen.WorkingArea.Left + 40, Screen.PrimaryScreen.WorkingArea.Top + 40);

        start = MakeButton("โหมด", "Frame");
        play = MakeButton("อ่าน", "Play");
        volume = MakeButton("เสียง", "Megaphone");
        play.Click += (s, e) => SetReading(!reading);
        FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 46, Padding = new Padding(4), BackColor = BackColor };
        row.Controls.AddRange(new Control[] { start, play, volume });
        line = new Label { Dock = DockStyle.Fill, Padding = new Padding(10, 4, 10, 4), Font = new Font("Leelawadee UI", 11f, FontStyle.Bold), ForeColor = Color.White,
            Text = ThaiOcr.Ready ? "" : "OCR: " + ThaiOcr.Error };
        Controls.Add(line);
        Controls.Add(row);

        Band.Changed += (s, e) => Host.StoryHeight = Band.Percent;
        Band.ResetClicked += (s, e) => { Host.StoryHeight = 35; PlaceBand(); };
        Band.DoneClicked += (s, e) => { Band.Hide(); Host.StoryCloseFlag = true; };
        Note.ResetClicked += (s, e) => Size = firstSize;
        Note.DoneClicked += (s, e) => Note.FadeOut();

        // No audio player is in these files, so the volume only reaches standard output.
        Host.ApplyToPlayer = false;
        watch = new System.Windows.Forms.Timer { Interval = 30 };
        watch.Tick += (s, e) => Tick();
    }

    static RoundButton MakeButton(string text, string glyph)
    {
        return new RoundButton { Text = text, Glyph = glyph, AutoSize = true, Height = 34, Margin = new Padding(4),
            BackColor = Color.FromArgb(38, 38, 44), ForeColor = Color.White, BorderColor = Color.FromArgb(70, 72, 80), Radius = 14 };
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        firstSize = Size;
        Hint = ModeHint.Spawn();
        Host.Start(null, 1.0);
        new Thread(ReadLoop) { IsBackground = true, Name = "Reading" }.Start();
        watch.Start();
    }

    /// <summary>
    /// A closed bar stops reading and leaves the floating windows shut.
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        watch.Stop();
        reading = false;
        Host.Suspended = true;
        base.OnFormClosed(e);
    }

    void SetReading(bool on)
    {
        reading = on;
        play.Glyph = on ? "Stop" : "Play";
        play.Text = on ? "หยุด" : "อ่าน";
    }

    Rectangle ScreenArea { get { return Screen.FromControl(this).Bounds; } }

    /// <summary>
    /// The band's top lies StoryHeight percent of the screen above its bottom.
    /// </summary>
    int BandTop(int percent) { Rectangle s = ScreenArea; return s.Bottom - s.Height * percent / 100; }

    /// <summary>
    /// The story band on the screen: from its top down to the bottom, less the band's insets.
    /// </summary>
    Rectangle StoryArea
    {
        get
        {
            Rectangle s = ScreenArea;
            int top = BandTop(Host.StoryHeight);
            return new Rectangle(s.Left + Band.InsetL, top, s.Width - Band.InsetL - Band.InsetR, s.Bottom - Band.InsetB - top);
        }
    }

    void PlaceBand()
    {
        Rectangle s = ScreenArea;
        // The panel's own clamp: 15 to 60 percent.
        Band.MinTop = BandTop(60);
        Band.MaxTop = BandTop(15);
        Band.Percent = Host.StoryHeight;
        Band.SetBand(s.Left, s.Top, s.Width, s.Bottom, BandTop(Host.StoryHeight));
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (firstSize.IsEmpty || WindowState == FormWindowState.Minimized) return;
        Note.SetValues(Width * 100 / firstSize.Width, Height * 100 / firstSize.Height);
        int y = Top - ResizeNote.CardH - 8;
        Note.Place(new Point(Left, y < ScreenArea.Top ? Bottom + 8 : y));
        Note.FadeIn();
    }

    static Rectangle OnScreen(Control c) { return c.RectangleToScreen(c.ClientRectangle); }

    static void Say(string what) { Console.WriteLine(what); }

    void Tick()
    {
        bool gone = !Visible || WindowState == FormWindowState.Minimized;
        Host.Work = Screen.FromControl(this).WorkingArea;
        Host.BarBottom = Bounds.Bottom;
        Host.ButtonRect = OnScreen(volume);
        Host.StartRect = OnScreen(start);
        Host.HintRects[0] = OnScreen(play);
        Host.HintActives[0] = !gone;
        Host.HintOns[0] = reading;
        Host.Active = Host.StartActive = !gone;
        Host.Suspended = gone;

        if (Host.ReadModeChangedFlag)
        {
            Host.ReadModeChangedFlag = false;
            int mode = Host.ReadMode;
            // Mode 2's areas are the custom frames, and no frame is picked in these files.
            Rectangle[] areas = mode == 0 ? new Rectangle[] { StoryArea } : new Rectangle[0];
            if (Hint != null) Hint.Play(ScreenArea, mode, areas, TogglePill.Titles[mode], TogglePill.Notes[mode]);
        }
        bool story = Host.StoryOpen;
        if (story && !storyWas) { PlaceBand(); Band.Show(); }
        else if (!story && storyWas) Band.Hide();
        storyWas = story;
        if (Host.StoryHeightChangedFlag) { Host.StoryHeightChangedFlag = false; if (Band.Visible) PlaceBand(); }

        if (Host.Changed) { Host.Changed = false; Say("volume " + Host.Value.ToString("0.00")); }
        if (Host.NamesChangedFlag) { Host.NamesChangedFlag = false; Say("skip names " + Host.SkipNames); }
        if (Host.KeepNamesChangedFlag) { Host.KeepNamesChangedFlag = false; Say("keep names " + Host.KeepNames); }
        if (Host.WaitFullChangedFlag) { Host.WaitFullChangedFlag = false; Say("wait full " + Host.WaitFull); }
        if (Host.HistoryChangedFlag) { Host.HistoryChangedFlag = false; Say("history " + Host.HistoryCount); }
        if (Host.WholeStyleChangedFlag) { Host.WholeStyleChangedFlag = false; Say("whole style " + Host.WholeStyle); }
        if (Host.AiToggleFlag) { Host.AiToggleFlag = false; Say("ai " + Host.AiOn); }
        if (Host.AiSettingsFlag) { Host.AiSettingsFlag = false; Say("ai settings"); }
        if (Host.LensToggleFlag) { Host.LensToggleFlag = false; Say("lens " + Host.LensOn); }
        if (Host.LensAddFlag) { Host.LensAddFlag = false; Say("lens add"); }
        if (Host.CustomPickFlag) { Host.CustomPickFlag = false; Say("custom pick"); }
        if (Host.CustomClearFlag) { Host.CustomClearFlag = false; Say("custom clear"); }
        if (Host.LensRemoveIndex >= 0) { Say("lens remove " + Host.LensRemoveIndex); Host.LensRemoveIndex = -1; }
        if (Host.LensEditIndex >= 0) { Say("lens edit " + Host.LensEditIndex); Host.LensEditIndex = -1; }
        if (Host.CustomRemoveIndex >= 0) { Say("custom remove " + Host.CustomRemoveIndex); Host.CustomRemoveIndex = -1; }
        if (Host.CustomEditIndex >= 0) { Say("custom edit " + Host.CustomEditIndex); Host.CustomEditIndex = -1; }

        // The program's own windows are left out of the capture.
        List<IntPtr> overlays = new List<IntPtr> { Handle };
        if (Host.PillHandle != IntPtr.Zero) overlays.Add(Host.PillHandle);
        if (Band.Visible) overlays.Add(Band.Handle);
        readJob = Tuple.Create(Host.ReadMode == 0 ? StoryArea : Host.Work, overlays.ToArray());
    }

    /// <summary>
    /// Captures, cleans and reads the area, drops OS clutter and puts each line through the
    /// library, the English line itself standing where the library has none.
    /// </summary>
    static string Read(Rectangle area, IntPtr[] overlays)
    {
        List<string> lines = new List<string>();
        using (Bitmap shot = RecordingCapture.Capture(area, overlays))
        {
            StrayLineFilter.Apply(shot);
            NeutralTextFilter.Apply(shot, 100, 200, 55);
            foreach (ThaiLine l in ThaiOcr.Read(shot).Lines)
                if (!Noise.IsJunk(l.Text)) lines.Add(SentenceLibrary.LookupDialogue(l.Text) ?? l.Text);
        }
        return string.Join("\n", lines);
    }

    void ReadLoop()
    {
        while (true)
        {
            Thread.Sleep(500);
            Tuple<Rectangle, IntPtr[]> job = readJob as Tuple<Rectangle, IntPtr[]>;
            if (!reading || job == null) continue;
            string text;
            try { text = Read(job.Item1, job.Item2); }
            catch (Exception e) { text = ""; Console.Error.WriteLine("read: " + e.Message); }
            if (text.Length == 0 || text == lastLine || IsDisposed) continue;
            lastLine = text;
            Say(text);
            BeginInvoke((Action)(() => line.Text = text));
        }
    }
}
