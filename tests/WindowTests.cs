/*
 * Tests the program's custom windows and controls. Small subclasses expose the protected
 * OnMouseDown and OnPaint, so a test can press points in a window's own pixels or paint a button
 * onto a bitmap without a user. The panel and note tests collect raised events in one string to
 * check both which events fire and their order. The other tests show real forms through Desk, move
 * the pointer with Desk.Xdo and Desk.Drag, and wait with Desk.Until for results that arrive
 * asynchronously.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class WindowTests
{
    // Clicks reach the windows' own mouse handlers, at points in their own pixels.
    class Panel : TogglePill { public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); } }
    class Note : ResizeNote { public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); } }
    /// <summary>
    /// Painting is clipped to the whole ClientRectangle, so the bitmap receives the full face.
    /// </summary>
    class Button : RoundButton { public void PaintOn(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); } }

    [Fact]
    public void PanelClicksChangeFieldsAndRaiseEvents()
    {
        var p = new Panel();
        // Each handler appends a word, so the final string records every event and its order.
        string raised = "";
        p.ModeChanged += (s, e) => raised += "mode ";
        p.Changed += (s, e) => raised += "names ";
        p.WaitChanged += (s, e) => raised += "wait ";
        p.HistoryChanged += (s, e) => raised += "history ";
        p.RemoveRequested += (s, e) => raised += "remove ";

        p.Press(166, 130);                       // the whole-screen tile
        Assert.Equal(1, p.Mode);
        p.Mode = 0;                              // no sub rows: the helper rows start at 218
        // These two presses, 48 px apart in the helper rows, are what set On and WaitOn as
        // asserted below.
        p.Press(200, 239);
        p.Press(200, 287);
        p.Press(360, 335);                       // history chip 2
        p.Press(314, 335);                       // the gap between chips: nothing
        Assert.True(p.On);
        Assert.True(p.WaitOn);
        // The count is 2 because the chip press set it and the gap press left it alone.
        Assert.Equal(2, p.HistoryCount);

        p.Mode = 2;
        p.CustomLabels = new[] { "one", "two" };
        p.CustomCount = 2;
        p.Press(400, 200);                       // the X of the first custom frame
        Assert.Equal(0, p.RemoveIndex);
        // Pressing the X removes the first label, lowers CustomCount by one and records index 0.
        Assert.Equal(new[] { "two" }, p.CustomLabels);
        Assert.Equal(1, p.CustomCount);
        // Each of the five events fired once, in this order, and the gap press added nothing.
        Assert.Equal("mode names wait history remove ", raised);
    }

    [Fact]
    public void HostOpensPillHintAndPanelUnderTheCursor()
    {
        // Each rectangle is a hover target; the pointer positions below land inside them in turn.
        var host = new VolumeHost { ApplyToPlayer = false };
        host.Work = Desk.Screen;
        host.ButtonRect = new Rectangle(600, 300, 40, 30);
        host.StartRect = new Rectangle(300, 300, 80, 30);
        host.HintRects[0] = new Rectangle(460, 300, 60, 30);
        host.HintActives[0] = true;
        host.BarBottom = 340;
        host.Active = host.StartActive = true;
        host.Start(null, 0.5);

        // 620,315 lies inside ButtonRect (600 to 640 by 300 to 330).
        Desk.Xdo("mousemove 620 315");
        Assert.True(Desk.Until(() => host.Showing));
        Assert.True(Desk.Until(() => Desk.Shows(Application.OpenForms.OfType<VolumePill>().First(v => v.Visible))), "the pill shows its picture");
        // The pill is centred under the button: 620 - 98 = 522, its track from 568 to 668.
        Desk.Drag(new Point(580, 372), new Point(650, 372));
        // The drag ends at 650, which is (650 - 568) / 100 = 0.82 of the way along the track,
        // inside the range 0.78 to 0.86.
        Assert.True(Desk.Until(() => host.Changed));
        Assert.InRange(host.Value, 0.78, 0.86);

        // 490,315 lies inside the first hint rectangle (460 to 520).
        Desk.Xdo("mousemove 490 315");
        Assert.True(Desk.Until(() => Desk.Shows(Application.OpenForms.OfType<HintCard>().First(h => h.Visible))), "the hint card shows its picture");
        // 340,315 lies inside StartRect (300 to 380); the panel opens there and the pill is no
        // longer showing.
        Desk.Xdo("mousemove 340 315");
        Assert.True(Desk.Until(() => host.PillHandle != IntPtr.Zero));
        Assert.True(Desk.Until(() => Desk.Shows((Form)Control.FromHandle(host.PillHandle))), "the panel shows its picture");
        Assert.True(Desk.Until(() => !host.Showing));
        // Suspending the host closes the panel, leaving no pill handle.
        host.Suspended = true;
        Assert.True(Desk.Until(() => host.PillHandle == IntPtr.Zero));
    }

    [Fact]
    public void BandTopEdgeDragMovesTheBand()
    {
        Rectangle s = Desk.Screen;
        var band = Desk.Start(() => new BandFrame());
        int changed = 0;
        band.Changed += (o, e) => changed++;
        Desk.On(band, () => {
            // Top limits and the band's top are measured up from the screen's bottom: at most 60 %
            // and at least 15 % of the height, starting at 35 %.
            band.MinTop = s.Bottom - s.Height * 60 / 100;
            band.MaxTop = s.Bottom - s.Height * 15 / 100;
            band.SetBand(s.Left, s.Top, s.Width, s.Bottom, s.Bottom - s.Height * 35 / 100);
            band.Show();
        });
        int top = band.BandTopS;
        // Dragging the top edge up by a tenth of the height moves the band from 35 % to 45 %, the
        // Percent asserted below.
        Desk.Drag(new Point(s.Left + 60, top), new Point(s.Left + 60, top - s.Height / 10));
        Assert.True(Desk.Until(() => changed == 1));
        Assert.Equal(top - s.Height / 10, band.BandTopS);
        Assert.Equal(45, band.Percent);
        // The band's inside, between the moved edge and the bottom handles, keeps no copy of them.
        Assert.True(Desk.Until(() => !Desk.Lit(new Rectangle(s.Left + s.Width / 2, band.BandTopS + 40, 1, s.Bottom - band.BandTopS - 60))), "handle copies left in the band");
        // Past the panel's clamp the edge stops at MinTop.
        Desk.Drag(new Point(s.Left + 60, band.BandTopS), new Point(s.Left + 60, s.Top + 5));
        Assert.True(Desk.Until(() => changed == 2));
        // The drag toward the screen's top stops at MinTop, 60 % above the bottom, and raises
        // Changed only once more.
        Assert.Equal(band.MinTop, band.BandTopS);
        Desk.Close(band);
    }

    [Fact]
    public void ModeHintFrameDrawsEachKind()
    {
        var hint = new ModeHint();
        var screen = new Rectangle(0, 0, 400, 300);
        var area = new[] { new Rectangle(50, 200, 300, 60) };
        // Kind 0 with an area dims the rest of the screen and frames the area.
        using (Bitmap bottom = hint.Frame(screen, 0, area, "", "", 1000))
        {
            Assert.True(bottom.GetPixel(200, 100).A > 90);        // dimmed outside the area
            Assert.True(bottom.GetPixel(200, 230).A < 90);        // clear inside it
            Assert.True(bottom.GetPixel(50, 230).R > 200);        // orange frame
        }
        using (Bitmap whole = hint.Frame(screen, 1, null, "", "", 1000))
        {
            Assert.True(whole.GetPixel(200, 100).A < 20);         // nothing dimmed
            Assert.True(whole.GetPixel(7, 150).B > 200);          // blue frame round the screen
        }
        using (Bitmap custom = hint.Frame(screen, 2, area, "", "", 1000))
            Assert.True(custom.GetPixel(70, 226).G > 180);         // the green number disc
        // Kind 3 draws a card on a larger screen, with the title and text given separately; the
        // card is opaque at y 100 while y 20 above it stays fully transparent.
        using (Bitmap toast = hint.Frame(new Rectangle(0, 0, 1000, 600), 3, null, "title", "from|to|caption|on", 1000))
        {
            Assert.True(toast.GetPixel(500, 100).A > 200);         // the card
            Assert.Equal(0, toast.GetPixel(500, 20).A);
        }
        // The same bottom-area frame with the last argument raised from 1000 to 3000 is fully
        // transparent.
        using (Bitmap gone = hint.Frame(screen, 0, area, "", "", 3000))
            Assert.Equal(0, gone.GetPixel(200, 100).A);
    }

    [Fact]
    public void ResizeNoteButtonsRaiseTheirEvents()
    {
        var note = new Note();
        string raised = "";
        note.ResetClicked += (s, e) => raised += "reset ";
        note.DoneClicked += (s, e) => raised += "done ";
        // Three presses raise only two events, reset then done, so one of these points lies on
        // neither button.
        note.Press(400, 60);
        note.Press(454, 60);
        note.Press(500, 60);
        Assert.Equal("reset done ", raised);
    }

    [Fact]
    public void ButtonPaintsARoundFaceOverItsParent()
    {
        using (var parent = new Form { BackColor = Color.FromArgb(200, 0, 0) })
        using (var b = new Button { Size = new Size(80, 30), BackColor = Color.FromArgb(0, 0, 200), Radius = 12, Glyph = "Play" })
        using (var picture = new Bitmap(80, 30))
        {
            parent.Controls.Add(b);
            using (var g = Graphics.FromImage(picture)) b.PaintOn(g);
            // The corner pixel shows the parent's red, because the face with radius 12 leaves the
            // corner outside; (8,15) lies inside the face.
            Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), picture.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(0, 0, 200).ToArgb(), picture.GetPixel(8, 15).ToArgb());
            using (Bitmap play = b.GlyphImage())
            using (Bitmap stop = new Button { Glyph = "Stop" }.GlyphImage())
                Assert.NotEqual(Enumerable.Range(0, 256).Select(i => play.GetPixel(i % 16, i / 16).A), Enumerable.Range(0, 256).Select(i => stop.GetPixel(i % 16, i / 16).A));
        }
    }

    [Fact]
    public void BadgeTurnedBackBeforeItsFirstStepKeepsItsState()
    {
        RoundButton b = null;
        Form form = Desk.Start(() => { var f = new Form(); b = new RoundButton { Glyph = "Play", BadgeReserve = "99" }; f.Controls.Add(b); return f; });
        Func<int> width = () => Desk.On(form, () => b.ResizeContentWidth());
        // Reading Handle creates the control's handle before the badge changes, so the set and
        // clear happen on a live control within one call.
        Desk.On(form, () => { IntPtr h = b.Handle; b.Badge = "3"; b.Badge = ""; });
        int closed = width();
        System.Threading.Thread.Sleep(400);
        // A badge that is set and cleared again before any step leaves the width where it was.
        Assert.Equal(closed, width());
        Desk.On(form, () => b.Badge = "3");
        // Setting the badge again widens the button over time, so the test waits for the width to
        // grow.
        Assert.True(Desk.Until(() => width() > closed));
        System.Threading.Thread.Sleep(300);
        int open = width();
        Desk.On(form, () => { b.Badge = ""; b.Badge = "3"; });
        System.Threading.Thread.Sleep(400);
        // Clearing and restoring the badge at once keeps the open width.
        Assert.Equal(open, width());
        Desk.Close(form);
    }
}
