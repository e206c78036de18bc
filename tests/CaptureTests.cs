/*
 * Checks RecordingCapture.Capture against solid-colour windows shown by Desk: an area with no
 * windows to hide should come from the Desktop path as a plain screen copy, and an area under the
 * program's own window should take the masked fallback with that window painted black.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class CaptureTests
{
    static readonly Color Game = Color.FromArgb(200, 30, 60);

    [Fact]
    public void AreaWithoutOverlaysIsTheScreen()
    {
        Form game = Desk.Solid(Game, new Rectangle(300, 300, 300, 150));
        using (Bitmap shot = RecordingCapture.Capture(new Rectangle(320, 320, 200, 100), null))
        {
            Assert.Equal("Desktop", RecordingCapture.LastPath);
            Assert.Equal(new Size(200, 100), shot.Size);
            Assert.Equal(Game.ToArgb(), shot.GetPixel(0, 0).ToArgb());
            Assert.Equal(Game.ToArgb(), shot.GetPixel(199, 99).ToArgb());
        }
        Desk.Close(game);
    }

    [Fact]
    public void OwnWindowOverTheAreaIsMaskedBlack()
    {
        Form game = Desk.Solid(Game, new Rectangle(300, 300, 300, 150));
        Form own = Desk.Solid(Color.White, new Rectangle(450, 350, 100, 50));
        using (Bitmap shot = RecordingCapture.Capture(new Rectangle(320, 320, 200, 100), new[] { Desk.On(own, () => own.Handle) }))
        {
            Assert.Equal("Masked fallback", RecordingCapture.LastPath);
            // The own window covers screen x 450 to 549 and y 350 to 399, which in a shot starting
            // at (320, 320) is x 130 to 199 and y 30 to 79, so (140, 40) and (199, 79) fall inside
            // it and (120, 40) and (140, 90) just outside.
            Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(140, 40).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(199, 79).ToArgb());
            Assert.Equal(Game.ToArgb(), shot.GetPixel(120, 40).ToArgb());
            Assert.Equal(Game.ToArgb(), shot.GetPixel(140, 90).ToArgb());
        }
        Desk.Close(own);
        Desk.Close(game);
    }
}
