using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class StartTests : IClassFixture<StartTests.Started>
{
    /// <summary>
    /// The program started as a user starts it, once for the tests of its bar.
    /// </summary>
    public class Started : IDisposable
    {
        public MiniBar Bar;

        public Started()
        {
            var start = new Thread(Program.Main) { IsBackground = true };
            start.SetApartmentState(ApartmentState.STA);
            start.Start();
            Assert.True(Desk.Until(() => (Bar = Application.OpenForms.OfType<MiniBar>().FirstOrDefault()) != null && Bar.Visible), "the bar shows");
        }

        public void Dispose() { Desk.Close(Bar); }
    }

    readonly MiniBar bar;

    public StartTests(Started started) { bar = started.Bar; }

    [Fact]
    public void BarReadsTheStoryBandAndShowsThai()
    {
        // A game line of library.tsv, white on dark, inside the story band at the screen's bottom.
        Rectangle s = Desk.Screen;
        Form game = Desk.Start(() => new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, BackColor = Color.FromArgb(16, 16, 20) });
        Desk.On(game, () => {
            game.Controls.Add(new Label { Dock = DockStyle.Fill, Text = "Where have you been?", ForeColor = Color.White, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("DejaVu Sans", 24f, GraphicsUnit.Pixel) });
            game.Show();
            game.Bounds = new Rectangle(s.Left + 100, s.Bottom - 140, 700, 60);
        });

        Control play = Desk.On(bar, () => bar.Controls.OfType<FlowLayoutPanel>().First().Controls.OfType<RoundButton>().First(b => b.Glyph == "Play"));
        Rectangle at = Desk.On(bar, () => play.RectangleToScreen(play.ClientRectangle));
        // The pointer rests on the button before the click, as a hand's does: Mono loses now and
        // then a click that comes with the move.
        Desk.Xdo("mousemove " + (at.Left + at.Width / 2) + " " + (at.Top + at.Height / 2));
        Desk.Xdo("click 1");
        Label line = Desk.On(bar, () => bar.Controls.OfType<Label>().First());
        Assert.True(Desk.Until(() => Desk.On(line, () => line.Text) == "ไปไหนมา", 10000), "the bar shows " + Desk.On(line, () => line.Text));
        Desk.Close(game);
    }

    [Fact]
    public void ResizeCardShowsWhileTheBarIsResizedAndDoneLeavesItGone()
    {
        Size first = Desk.On(bar, () => bar.Size);
        Desk.On(bar, () => bar.Size = new Size(first.Width * 5 / 4, first.Height));
        ResizeNote note = null;
        Assert.True(Desk.Until(() => (note = Application.OpenForms.OfType<ResizeNote>().FirstOrDefault(n => n.Visible)) != null));
        Assert.Equal(125, note.PW);
        // The card's buttons at their places in its picture, once its fade-in has ended.
        Action<int> press = x => { Thread.Sleep(500); Rectangle at = Desk.On(note, () => note.Bounds); Desk.Xdo("mousemove " + (at.X + x) + " " + (at.Y + 61)); Desk.Xdo("click 1"); };
        press(499);                                                  // done
        Desk.Xdo("mousemove 900 600");
        Assert.True(Desk.Until(() => !note.Visible));
        Assert.False(Desk.Until(() => note.Visible, 1000), "the card shows again after the pointer left it");

        Desk.On(bar, () => bar.Size = new Size(first.Width, first.Height * 5 / 4));
        Assert.True(Desk.Until(() => note.Visible && note.PH == 125 && note.PW == 100));
        press(411);                                                  // reset
        Assert.True(Desk.Until(() => Desk.On(bar, () => bar.Size) == first && note.PH == 100));
        press(499);
        Assert.True(Desk.Until(() => !note.Visible));
    }
}
