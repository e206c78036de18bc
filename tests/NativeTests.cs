/*
 * Exercises the Native wrappers against a real X client window. xUnit builds a fresh instance for
 * each test, so every test gets its own xlogo process at a known place; the constructor waits
 * until Win.BiggestWindow finds that process's window, and Dispose kills the process. The tests
 * check the window's owner, client area, showing and hiding, stacking, screen capture, DPI
 * awareness and mouse button state.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Native;
using Xunit;

// Another X client's window stands for the game.
public class NativeTests : IDisposable
{
    readonly Process game = Process.Start(new ProcessStartInfo("xlogo", "-geometry 240x160+700+120") { UseShellExecute = false });
    IntPtr window;

    public NativeTests()
    {
        // The lambda stores each attempt in window as a side effect, so the field holds the handle
        // once Until succeeds.
        Assert.True(Desk.Until(() => (window = Win.BiggestWindow(game.Id)) != IntPtr.Zero));
    }

    public void Dispose() { Desk.Away(); game.Kill(); game.WaitForExit(); }

    [Fact]
    public void WindowHelpersAnswerForTheGameWindow()
    {
        Assert.Equal(game.Id, Win.OwnerOf(window));
        Assert.Equal(new[] { 701, 121, 240, 160 }, Win.ClientArea(window));   // inside its 1 px border
        Assert.True(Win.IsShown(window));
        Assert.Null(Win.ClientArea(IntPtr.Zero));

        Win.BringToFront(window);
        Assert.True(Win.IsInFront(window));
        Assert.Equal(window, Win.InFront());

        // A window brought to the front still reports NeedsRaise until RaiseOnTop is called.
        Assert.True(Win.NeedsRaise(window));
        Win.RaiseOnTop(window);
        Assert.False(Win.NeedsRaise(window));

        Win.Show(window, false);
        Assert.True(Desk.Until(() => !Win.IsShown(window)));
        // While its only window is hidden, the process has no window that BiggestWindow returns.
        Assert.Equal(IntPtr.Zero, Win.BiggestWindow(game.Id));
        Win.Show(window, true);
        Assert.True(Desk.Until(() => Win.IsShown(window)));
    }

    [Fact]
    public void NeedsRaiseWhenAnotherWindowCoversIt()
    {
        Win.RaiseOnTop(window);
        using (var cover = new Process())
        {
            // This 100x100 window at 750,150 overlaps the game's client area of 701 to 941 by 121
            // to 281.
            cover.StartInfo = new ProcessStartInfo("xlogo", "-geometry 100x100+750+150") { UseShellExecute = false };
            cover.Start();
            try { Assert.True(Desk.Until(() => Win.NeedsRaise(window))); }
            finally { Desk.Away(); cover.Kill(); cover.WaitForExit(); }
        }
    }

    [Fact]
    public void PictureMatchesTheScreen()
    {
        Win.RaiseOnTop(window);
        using (Bitmap picture = Win.Picture(window))
        using (var screen = new Bitmap(240, 160))
        {
            // The same 240x160 screen region as the client area is copied and then compared with
            // the picture at every seventh pixel in both directions.
            using (var g = Graphics.FromImage(screen)) g.CopyFromScreen(701, 121, 0, 0, screen.Size);
            Assert.Equal(new Size(240, 160), picture.Size);
            for (int y = 0; y < 160; y += 7)
                for (int x = 0; x < 240; x += 7)
                    Assert.Equal(screen.GetPixel(x, y).ToArgb(), picture.GetPixel(x, y).ToArgb());
            Assert.False(Win.IsBlank(picture));
        }
        // A form of one solid colour yields a picture that IsBlank accepts, unlike the xlogo
        // picture above.
        Form plain = Desk.Solid(Color.FromArgb(40, 120, 90), new Rectangle(100, 500, 200, 120));
        using (Bitmap picture = Win.Picture(Desk.On(plain, () => plain.Handle)))
            Assert.True(Win.IsBlank(picture));
        Desk.Close(plain);
    }

    [Fact]
    public void DpiAndMouseCalls()
    {
        Assert.True(Dpi.SetProcessDPIAware());
        Desk.Xdo("mousemove 760 200 mousedown 1");
        // GetAsyncKeyState sets its high bit, making the short negative, while the left button
        // (key code 1) is held down.
        Assert.True(Mouse.GetAsyncKeyState(1) < 0);
        Desk.Xdo("mouseup 1");
        Assert.True(Mouse.GetAsyncKeyState(1) >= 0);
    }
}
