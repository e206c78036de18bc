/*
 * Runs a separate UI thread that owns three kinds of floating windows beside the mini player: a
 * volume pill, a toggle panel and a row of hint cards. Start launches a background STA thread, and
 * its Run method builds the windows, links their events to public fields and flags, warms them,
 * and then starts a 15 ms timer inside a message loop. On each tick, Watch reads the cursor and
 * passes it to WatchHint for each card and to WatchToggle for the panel, and then opens or closes
 * the volume pill using hover and leave delays. The app writes rectangles and settings into the
 * public fields and reads back the flags and indexes. This class only ever raises those flags,
 * except StoryCloseFlag, which it reads and clears.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// Lives on its own STA thread. Shows the little volume pill, the toggle panel
// that opens from the start pill, and the hover hint cards. Everything is
// timer-polled from here.
public class VolumeHost
{
    // Plain flags the watch timer reads and the app flips.
    public volatile bool Active;
    public volatile bool Suspended;       // true while the mini window is gone or off screen
    public Rectangle SubRect;             // second anchor the volume pill can open from
    public volatile bool SubActive;       // set when that anchor is live
    /// <summary>
    /// Watch sets this to the anchor under the cursor and leaves it unchanged when neither anchor
    /// is hovered, so Open and the keep-zone test use the last anchor that was hovered.
    /// </summary>
    Rectangle anchor;                     // whichever rectangle the pill is opening from
    /// <summary>
    /// When true, Open clamps to the working area of the screen that holds the second anchor and
    /// places the pill under that anchor; when false, it uses Work and BarBottom.
    /// </summary>
    bool anchorSub;
    public Rectangle ButtonRect;          // the volume button on the mini player
    public Rectangle Work;                // screen work area, used to keep the pill on-screen
    public int BarBottom;                 // bottom edge of the mini player's own window, tip anchor
    public volatile bool NamesChangedFlag;   // pill's skip-names toggle flipped
    public Rectangle StartRect;           // start pill the toggle panel opens from
    public volatile bool StartActive;     // true while the start pill is live
    public volatile bool KeepNamesChangedFlag; // toggle panel's keep-names switch flipped
    public int HistoryCount;              // visible history count
    public volatile bool HistoryChangedFlag;
    public bool WaitFull;
    public volatile bool WaitFullChangedFlag;
    public bool AiOn;
    public bool AiHasKey;
    public bool LensOn;
    public volatile bool AiToggleFlag;
    public volatile bool AiSettingsFlag;
    public volatile bool LensToggleFlag;
    public volatile bool LensAddFlag;
    public volatile bool StoryHeightChangedFlag;
    public int ReadMode;
    public int CustomCount;
    public int WholeStyle;
    public volatile bool ReadModeChangedFlag;
    public volatile bool CustomPickFlag;     // the panel wants the next click to choose a dot
    public volatile bool CustomClearFlag;    // the panel asked to clear the custom dots
    public volatile bool WholeStyleChangedFlag;
    TogglePill togglePill;                   // toggle panel
    /// <summary>
    /// Any exception while reading the panel's state or handle produces IntPtr.Zero instead of
    /// reaching the caller.
    /// </summary>
    public IntPtr PillHandle          // panel's HWND, IntPtr.Zero if none
    {
        get {
            try { return (togglePill != null && togglePill.IsHandleCreated && togglePill.Visible)
                ? togglePill.Handle : IntPtr.Zero; }
            catch { return IntPtr.Zero; }
        }
    }
    /// <summary>
    /// Returns -1 when there is no panel or it is hidden; otherwise it passes on the panel's own
    /// value.
    /// </summary>
    public int HoverSpotKind
    {
        get {
            if (togglePill == null || !togglePill.Visible) return -1;
            return togglePill.HoverSpotKind;
        }
    }
    public int HoverSpotIndex
    {
        get {
            if (togglePill == null || !togglePill.Visible) return -1;
            return togglePill.HoverSpotIndex;
        }
    }
    public bool StoryOpen
    {
        get { return togglePill != null && togglePill.StoryOpen; }
    }
    /// <summary>
    /// Copied from the panel's bounds on every tick while the panel is visible; it is not cleared
    /// here when the panel closes.
    /// </summary>
    public Rectangle PillRect = Rectangle.Empty; // that panel, screen coords
    public Rectangle KeepRect = Rectangle.Empty; // open side card, empty if none
    public string AiNote = "";
    public string AiBlock = "";
    /// <summary>
    /// A value of -1 means no request is pending; the panel's event handlers write the requested
    /// index here.
    /// </summary>
    public volatile int LensRemoveIndex = -1;
    public volatile int LensEditIndex = -1;
    public string[] LensLabels = new string[0];
    public int StoryHeight = 35;
    public volatile int CustomRemoveIndex = -1;
    public volatile int CustomEditIndex = -1; // index to rename into that custom dot
    public string[] CustomLabels = new string[0];
    /// <summary>
    /// Hover and leave stopwatches for the start pill and toggle panel; DateTime.MinValue means the
    /// stopwatch is not running.
    /// </summary>
    DateTime startOverSince = DateTime.MinValue;
    DateTime startLeftSince = DateTime.MinValue;

    // Hint cards, indexed like the hints list.
    public bool[]     HintActives = new bool[12];
    public bool[]     HintOns     = new bool[12];
    public Rectangle[] HintRects   = new Rectangle[12];
    /// <summary>
    /// Set each time Open shows the volume pill.
    /// </summary>
    public DateTime   OpenedAt    = DateTime.MinValue;

    public volatile bool TutorialOff; // hint cards are turned off
    /// <summary>
    /// The cat image is given to every card when it opens; the QR image goes only to card 5.
    /// </summary>
    public byte[] DonateQrBytes;                // optional Donate card QR image
    public byte[] DonateCatBytes;               // optional Donate card pet-cat image
    DateTime[] hintOver  = new DateTime[12];    // hover stopwatches, indexed by card
    DateTime[] hintLeft  = new DateTime[12];
    /// <summary>
    /// Set when a button is clicked while the cursor is on it, and cleared as soon as the cursor
    /// leaves that button.
    /// </summary>
    bool[] hintMute = new bool[12];             // stays quiet until moved away

    /// <summary>
    /// Reached only through reflection in SetPlayer, so any object with a settable double Volume
    /// property works.
    /// </summary>
    object player;
    VolumePill pill;
    HintCard[] hints;
    Thread thread;
    System.Windows.Forms.Timer watch;
    /// <summary>
    /// Signalled once Run has built the windows and started the timer, just before the message loop
    /// begins.
    /// </summary>
    ManualResetEvent ready = new ManualResetEvent(false);
    public volatile bool ApplyToPlayer = true;
    public double Value = 1.0;
    public bool   SkipNames = true;
    public bool   KeepNames = true;
    /// <summary>
    /// Hover and leave stopwatches for the volume pill, in the same form as the start-pill pair.
    /// </summary>
    DateTime overSince = DateTime.MinValue;
    DateTime leftSince = DateTime.MinValue;
    public volatile bool Changed;   // volume changed; the app applies it
    public volatile bool OverButton;  // for the little tooltip on the mini-player button
    public volatile bool Showing;     // true while the volume pill is open
    public volatile bool StoryCloseFlag;

    /// <summary>
    /// Stores the player and the starting volume before the thread starts, so Run sees them.
    /// Windows Forms requires an STA thread, and IsBackground lets the process exit without
    /// stopping this loop.
    /// </summary>
    public void Start(object playerObject, double volume)
    {
        player = playerObject;
        Value = volume;
        thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Name = "VolumePill";
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>
    /// Looks up a public Volume property on each call and sets it. If the property is missing, of
    /// another type, or throws, the call does nothing.
    /// </summary>
    void SetPlayer(double v)
    {
        if (!ApplyToPlayer) return;
        try {
            PropertyInfo p = player.GetType().GetProperty("Volume");
            if (p != null) p.SetValue(player, v, null);
        } catch { }
    }

    /// <summary>
    /// The order matters. The windows are built from the current field values, their events are
    /// linked, they are warmed, the timer is started, ready is signalled, and then Application.Run
    /// with no form pumps messages on this thread for the timer and the windows.
    /// </summary>
    void Run()
    {
        pill = new VolumePill();
        pill.Value = Value;
        // Before holds the level to return to when unmuting. Starting at 0 (anything not above
        // 0.001) gives Before = 1.0.
        pill.Before = Value > 0.001 ? Value : 1.0;
        pill.SkipNames = SkipNames;
        // All these handlers run on this thread. Each copies the window's value into a public
        // field before raising the flag, so the value is already in place when the flag turns
        // true.
        pill.NamesChanged += (s, e) => { SkipNames = pill.SkipNames; NamesChangedFlag = true; };

        togglePill = new TogglePill();
        togglePill.On = KeepNames;
        togglePill.WaitOn = WaitFull;
        togglePill.Mode = ReadMode;
        togglePill.CustomCount = CustomCount;
        togglePill.CustomLabels = CustomLabels;
        // A mode change also copies LensOn, since the panel may switch the lens along with the
        // mode.
        togglePill.ModeChanged += (s, e) => { ReadMode = togglePill.Mode; LensOn = togglePill.LensOn; ReadModeChangedFlag = true; };
        togglePill.StoryHeightChanged += (s, e) => { StoryHeight = togglePill.StoryHeight; StoryHeightChangedFlag = true; };
        togglePill.HistoryCount = HistoryCount;
        togglePill.HistoryChanged += (s, e) => { HistoryCount = togglePill.HistoryCount; HistoryChangedFlag = true; };
        togglePill.WholeStyleChanged += (s, e) => { WholeStyle = togglePill.WholeStyle; WholeStyleChangedFlag = true; };
        togglePill.PickRequested += (s, e) => { CustomPickFlag = true; };
        togglePill.ClearRequested += (s, e) => { CustomClearFlag = true; };
        togglePill.RemoveRequested += (s, e) => { CustomRemoveIndex = togglePill.RemoveIndex; };
        togglePill.EditRequested += (s, e) => { CustomEditIndex = togglePill.EditIndex; };
        togglePill.LensEditRequested += (s, e) => { LensEditIndex = togglePill.EditIndex; };
        togglePill.Changed += (s, e) => { KeepNames = togglePill.On; KeepNamesChangedFlag = true; };
        togglePill.WaitChanged += (s, e) => { WaitFull = togglePill.WaitOn; WaitFullChangedFlag = true; };
        togglePill.AiToggled += (s, e) => { AiOn = togglePill.AiOn; AiToggleFlag = true; };
        togglePill.LensToggled += (s, e) => { LensOn = togglePill.LensOn; LensToggleFlag = true; };
        togglePill.LensAddRequested += (s, e) => { LensAddFlag = true; };
        // The labels are copied before the index is written, so the index is published last.
        togglePill.LensRemoveRequested += (s, e) => { LensLabels = togglePill.LensLabels; LensRemoveIndex = togglePill.LensRemoveIndex; };
        togglePill.AiSettingsRequested += (s, e) => { AiSettingsFlag = true; };
        try { togglePill.Warm(); } catch { }

        pill.Changed += (s, e) => {
            Value = pill.Value;
            SetPlayer(Value);
            Changed = true;   // debounced on the app side, not on every tiny nudge
        };
        // Releasing the slider raises Changed again even without a new value, so the final
        // position is always reported.
        pill.Released += (s, e) => Changed = true;

        // Put its GDI pipeline on this thread before the pill is ever shown, so the
        // first click doesn't pay for it.
        try { pill.Warm(); }
        catch { }

        hints = new HintCard[]{new HintCard(0), new HintCard(1), new HintCard(2), new HintCard(5), new HintCard(6), new HintCard(7), new HintCard(8), new HintCard(9), new HintCard(10), new HintCard(11), new HintCard(12)};
        // Warm every card now, while the app is still starting and you're not staring
        // at anything. Its first paint showed as a faint flicker the first time it
        // opened.
        foreach (HintCard hc in hints) { try { hc.Warm(); } catch { } }

        // A Windows Forms timer ticks on this thread's message loop, so Watch touches the windows
        // on their own thread. Errors are swallowed so one bad tick does not stop polling. At 15
        // ms, the 30 ms hover delays take two or three ticks.
        watch = new System.Windows.Forms.Timer();
        watch.Interval = 15;
        watch.Tick += (s, e) => { try { Watch(); } catch { } };
        watch.Start();

        ready.Set();
        Application.Run();
    }

    /// <summary>
    /// Centres a 196 px pill under the anchor and clamps it inside the work area. For example, an
    /// anchor at Left=1000, Width=40 with a work area Right=1100 gives 1000 + (40 - 196) / 2 = 922,
    /// which is then clamped to 1100 - 196 = 904.
    /// </summary>
    void Open()
    {
        int w = 196;
        int h = VolumePill.Total;
        Rectangle on = anchor;

        Rectangle wa = anchorSub ? Screen.FromRectangle(anchor).WorkingArea : Work;
        int x = Math.Max(wa.Left, Math.Min(wa.Right - w, on.Left + (on.Width - w) / 2));
        int y = anchorSub ? on.Bottom + 4 : BarBottom + 4;         // under the second anchor, or under the mini player
        // When there is no room below, the pill sits 4 px above the anchor, but never above the
        // top of the work area.
        if (y + h > wa.Bottom) y = Math.Max(wa.Top, on.Top - h - 4); // no room below, sit above

        // If it went away while still easing shut, take it from wherever it is.
        if (!pill.Visible || pill.Dismissing) {
            // A pill that is fully open keeps its own state; only a hidden or closing pill is
            // reloaded from the fields. Before is updated only for an audible level, so the last
            // non-zero volume is kept.
            pill.Value = Value;
            pill.SkipNames = SkipNames;
            if (Value > 0.001) pill.Before = Value;
        }

        OpenedAt = DateTime.UtcNow;
        pill.Open(new Point(x, y));
    }

    /// <summary>
    /// Runs once per tick for each card. The order of checks is: card 7 is always hidden,
    /// tutorial-off hides the card, the panel being open blocks new opens, a click mutes the card,
    /// card 5 gets a wider keep zone, then a 40 ms leave delay, a 30 ms hover delay, and finally
    /// placement.
    /// </summary>
    void WatchHint(int i, Point mouse)
    {
        HintCard h = hints[i];
        if (i == 7) {
            if (h.Visible) h.HideFast();   // this one isn't a tip
            return;
        }
        DateTime now = DateTime.UtcNow;

        if (TutorialOff) {
            if (h.Visible && !h.Dismissing) h.HideFast();
            return;
        }

        bool over = HintActives[i] && HintRects[i].Contains(mouse);
        // Never stack tips: while the toggle panel is out, the buttons stay
        // quiet. (Only opens, an already-open tip finishes closing on its own.)
        if (over && !h.Visible && togglePill != null && togglePill.Visible) over = false;
        // Clicking a button while its tip is open dismisses the tip for good (until
        // you look away). A click also only happens while the cursor rests on a
        // button, so a stale mute can never linger.
        bool overBtn = HintActives[i] && HintRects[i].Contains(mouse);
        if (overBtn && (Control.MouseButtons & MouseButtons.Left) != 0) {
            if (h.Visible) h.HideFast();
            hintMute[i] = true;
            return;
        }
        if (!overBtn && hintMute[i]) hintMute[i] = false;
        if (hintMute[i]) return;

        // This card stays while the mouse is on it or on the strip between it
        // and its button.
        if (!over && i == 5 && h.Visible && !h.Dismissing && HintActives[i]) {
            Rectangle hb = h.Bounds;
            // The strip runs from the bottom of the button to the top of the card, as wide as the
            // button. A button bottom of 50 and a card top of 58 gives an 8 px strip; if the card
            // is above the button, the strip has zero height.
            Rectangle peer = new Rectangle(HintRects[i].Left, HintRects[i].Bottom,
                HintRects[i].Width, Math.Max(0, hb.Top - HintRects[i].Bottom));
            if (hb.Contains(mouse) || peer.Contains(mouse)) over = true;
        }

        bool live = h.Visible && !h.Dismissing;
        if (!over) {
            hintOver[i] = DateTime.MinValue;
            if (live) {
                // The first tick off the card starts the stopwatch, and the card is dismissed once
                // 40 ms have passed. A card that is not live has its stopwatch reset.
                if (hintLeft[i] == DateTime.MinValue) hintLeft[i] = now;
                else if ((now - hintLeft[i]).TotalMilliseconds >= 40) {
                    h.Dismiss();
                    hintLeft[i] = DateTime.MinValue;
                }
            } else hintLeft[i] = DateTime.MinValue;
            return;
        }
        hintLeft[i] = DateTime.MinValue;
        if (live) return;

        // The hover delay applies only to a hidden card. A card that is visible but closing is
        // reopened at once because the cursor came back.
        if (!h.Visible) {
            if (hintOver[i] == DateTime.MinValue) { hintOver[i] = now; return; }
            else if ((now - hintOver[i]).TotalMilliseconds < 30) return;
        }

        Rectangle b = HintRects[i], wa = Work;
        // The card is aligned to the left of its button and kept 6 px inside the work area; if
        // there is no room below the mini player, it moves above the button.
        int x = Math.Max(wa.Left + 6, Math.Min(wa.Right - h.CardWidth - 6, b.Left));
        int y = BarBottom + 8;                 // just under the mini player
        if (y + h.CardHeight > wa.Bottom) y = Math.Max(wa.Top, b.Top - h.CardHeight - 8);
        if (i == 8) y += 36;
        if (i == 5) x = Math.Max(wa.Left + 6, Math.Min(wa.Right - h.CardWidth - 6, b.Right - h.CardWidth)); // right-aligned with its button
        h.On = HintOns[i];
        h.CatBytes = DonateCatBytes;           // Donate card's pet-cat image
        if (i == 5) h.QrBytes = DonateQrBytes;  // Donate card's QR image
        h.Open(new Point(x, y));
    }

    /// <summary>
    /// Keeps the toggle panel in sync, opens it after 30 ms over the start pill, and closes it 120
    /// ms after the cursor leaves the area that keeps it open.
    /// </summary>
    void WatchToggle(Point mouse)
    {
        if (StoryCloseFlag) {
            StoryCloseFlag = false;
            togglePill.CloseStory();
        }
        // While the panel is visible, each tick exports its bounds and pushes in the lens, label
        // and story-height values the app may have changed.
        if (togglePill.Visible) {
            PillRect = togglePill.Bounds;
            togglePill.AiCardOpen = !KeepRect.IsEmpty;
            togglePill.SetLens(LensOn);
            togglePill.SetLensLabels(LensLabels);
            togglePill.SetStoryHeight(StoryHeight);
        }

        bool overStart = StartActive && StartRect.Contains(mouse);
        DateTime now = DateTime.UtcNow;

        if (!togglePill.Visible) {
            if (!overStart) { startOverSince = DateTime.MinValue; return; }
            if (startOverSince == DateTime.MinValue) { startOverSince = now; return; }
            if ((now - startOverSince).TotalMilliseconds >= 30) {
                Rectangle on = StartRect;
                Rectangle wa = Work;
                { togglePill.On = KeepNames; togglePill.HistoryCount = HistoryCount; togglePill.WaitOn = WaitFull; togglePill.AiOn = AiOn; togglePill.AiHasKey = AiHasKey; togglePill.LensOn = LensOn; togglePill.LensLabels = LensLabels; togglePill.AiNote = AiNote; togglePill.AiBlock = AiBlock; togglePill.Mode = ReadMode; togglePill.WholeStyle = WholeStyle; togglePill.StoryHeight = StoryHeight; togglePill.CustomCount = CustomCount; togglePill.CustomLabels = (string[])CustomLabels.Clone(); float s = Math.Min(1f, RoundButton.UiScale);
                    s = Math.Min(s, (wa.Width - 12f) / togglePill.FullWidth);
                    s = Math.Min(s, (wa.Height - 16f) / togglePill.FullHeight);
                    togglePill.PanelScale = Math.Max(0.45f, s);
                    int w = (int)Math.Ceiling(togglePill.FullWidth * togglePill.PanelScale), v = (int)Math.Ceiling(togglePill.FullHeight * togglePill.PanelScale);
                    int x = Math.Max(wa.Left + 6, Math.Min(wa.Right - w - 6, on.Left));
                    int y = BarBottom + 4;
                    // If the panel does not fit below, it goes above the start pill. If that would
                    // pass the top, it is bottom-aligned to the work area and never placed above
                    // its top.
                    if (y + v > wa.Bottom) { y = on.Top - v - 4; if (y < wa.Top) y = Math.Max(wa.Top, wa.Bottom - v); }
                togglePill.On = KeepNames; togglePill.HistoryCount = HistoryCount; togglePill.WaitOn = WaitFull; togglePill.AiOn = AiOn; togglePill.AiHasKey = AiHasKey; togglePill.LensOn = LensOn; togglePill.LensLabels = LensLabels; togglePill.AiNote = AiNote; togglePill.AiBlock = AiBlock; togglePill.Mode = ReadMode; togglePill.WholeStyle = WholeStyle; togglePill.StoryHeight = StoryHeight; togglePill.CustomCount = CustomCount; togglePill.CustomLabels = (string[])CustomLabels.Clone(); 
                togglePill.Open(new Point(x, y));
                startLeftSince = DateTime.MinValue;
                }
            }
            return;
        }

        // The keep zone is the panel grown by 3 px, the start pill grown by 2 px, and the strip
        // between them.
        Rectangle pill = togglePill.Bounds;
        pill.Inflate(3, 3);
        Rectangle startKeep = StartRect;
        startKeep.Inflate(2, 2);
        Rectangle startBridge = new Rectangle(StartRect.Left, StartRect.Bottom,
            StartRect.Width, Math.Max(0, pill.Top - StartRect.Bottom));
        bool overInformationCard = false;
        // Resting on an active hint button outside the panel counts as leaving, even inside the
        // start pill's keep area.
        for (int i = 0; i < HintRects.Length; i++) {
            if (HintActives[i] && HintRects[i].Contains(mouse) && !pill.Contains(mouse))
                overInformationCard = true;
        }
        if (StartActive && !overInformationCard
            && (startKeep.Contains(mouse) || startBridge.Contains(mouse) || pill.Contains(mouse))) {
            startLeftSince = DateTime.MinValue;
            return;
        }
        // While a side card is open, the panel stays open and its leave stopwatch stays reset.
        if (!KeepRect.IsEmpty) { startLeftSince = DateTime.MinValue; return; }
        if (startLeftSince == DateTime.MinValue) { startLeftSince = now; return; }
        if ((now - startLeftSince).TotalMilliseconds >= 120) {
            togglePill.Dismiss();
            startOverSince = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Runs every tick. Suspension is checked first, then the volume anchor is chosen, then the
    /// cards and panel are polled before any early return for the volume pill, so they keep working
    /// when both volume anchors are inactive.
    /// </summary>
    void Watch()
    {
        Point m = Cursor.Position;

        // Mini player gone or off screen: close up and stop so nothing flashes.
        if (Suspended) {
            // This dismisses everything and resets the hover stopwatches, so nothing can open on
            // the first tick after suspension ends.
            if (pill.Visible && !pill.Dismissing) pill.Dismiss();
            foreach (HintCard hcard in hints) if (hcard.Visible && !hcard.Dismissing) hcard.Dismiss();
            if (togglePill.Visible) togglePill.Dismiss();
            overSince = DateTime.MinValue;
            startOverSince = DateTime.MinValue;
            for (int j = 0; j < hintOver.Length; j++) hintOver[j] = DateTime.MinValue;
            return;
        }

        bool overMain = Active    && ButtonRect.Contains(m);
        bool overSub  = SubActive && SubRect.Contains(m);
        bool over = overMain || overSub;
        OverButton = overMain;
        // When both anchors are hovered, the main button takes priority.
        if (overMain)      { anchor = ButtonRect; anchorSub = false; }
        else if (overSub)  { anchor = SubRect;    anchorSub = true;  }
        Showing = pill.Visible && !pill.Dismissing;
        // This static switch is refreshed on every tick from TutorialOff.
        TogglePill.CardsOff = TutorialOff;

        // The hint cards, then the toggle panel. Each one moves on its own.
        {
            for (int i = 0; i < hints.Length; i++) { try { WatchHint(i, m); } catch { } }

            try { WatchToggle(m); } catch { }
        }

        DateTime now = DateTime.UtcNow;
        // With both anchors inactive, the pill closes and only its hover stopwatch is reset.
        if (!Active && !SubActive) {
            if (pill.Visible && !pill.Dismissing) pill.Dismiss();
            overSince = DateTime.MinValue;
            return;
        }

        // The pill opens after the cursor has rested 30 ms on either anchor, and the leave
        // stopwatch restarts from zero.
        if (!pill.Visible) {
            if (!over) { overSince = DateTime.MinValue; return; }
            if (overSince == DateTime.MinValue) { overSince = now; return; }
            if ((now - overSince).TotalMilliseconds >= 30) {
                Open();
                leftSince = DateTime.MinValue;
            }
            return;
        }

        // The keep zone is the union of the anchor and the pill, which covers the gap between
        // them, grown by 4 px. A drag in progress also keeps the pill open even when the cursor
        // strays outside.
        Rectangle on = Rectangle.Union(anchor, pill.Bounds);
        on.Inflate(4, 4);
        bool keep = on.Contains(m) || pill.Sliding;

        // While the pill is closing, the only possible action is reopening; leaving again changes
        // nothing.
        if (pill.Dismissing) {
            // Dragged back onto the button mid close: bring it back up from where it is.
            if (keep) { Open(); leftSince = DateTime.MinValue; }
            return;
        }

        if (keep) { leftSince = DateTime.MinValue; return; }
        if (leftSince == DateTime.MinValue) { leftSince = now; return; }
        // The pill closes 90 ms after the cursor leaves the keep zone, and the hover stopwatch is
        // cleared so the next open waits the full delay.
        if ((now - leftSince).TotalMilliseconds >= 90) {
            pill.Dismiss();
            overSince = DateTime.MinValue;
        }
    }
}
