using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void BarReadsTheStoryBandAndShowsThai()
    {
        var start = new Thread(Program.Main) { IsBackground = true };
        start.SetApartmentState(ApartmentState.STA);
        start.Start();
        MiniBar bar = null;
        Assert.True(Desk.Until(() => (bar = Application.OpenForms.OfType<MiniBar>().FirstOrDefault()) != null && bar.Visible), "the bar shows");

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
        Desk.Xdo("mousemove " + (at.Left + at.Width / 2) + " " + (at.Top + at.Height / 2) + " click 1");
        Label line = Desk.On(bar, () => bar.Controls.OfType<Label>().First());
        Assert.True(Desk.Until(() => Desk.On(line, () => line.Text) == "ไปไหนมา", 10000), "the bar shows " + Desk.On(line, () => line.Text));
        Desk.Close(game);
        Desk.Close(bar);
    }
}
