/*
 * Checks the image filters on small 32-bit ARGB bitmaps. Each test paints a plain picture with
 * Picture, sets a few telling pixels, runs one filter in place and reads the results back through
 * Grey. All filters except the stray-line one are asserted to leave ink at 0 and background at
 * 255. The mask and dialogue tests clone the bitmap before the first filter runs, because a filter
 * rewrites the pixels of the bitmap it is given.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

public class FilterTests
{
    /// <summary>
    /// The fixed ARGB format gives every filter the same pixel layout, and Clear fills every pixel
    /// with back, so only the pixels a test sets differ from it; the caller owns and disposes the
    /// returned bitmap.
    /// </summary>
    static Bitmap Picture(int w, int h, Color back)
    {
        var b = new Bitmap(w, h, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(b)) g.Clear(back);
        return b;
    }

    /// <summary>
    /// Only the red channel is compared, so each result is judged by its red value alone.
    /// </summary>
    static int Grey(Bitmap b, int x, int y) { return b.GetPixel(x, y).R; }

    [Fact]
    public void NeutralTextTurnsLightGreyIntoInkAndBlanksDarkRows()
    {
        using (var b = Picture(10, 3, Color.FromArgb(30, 30, 30)))
        {
            b.SetPixel(0, 0, Color.FromArgb(230, 230, 230));   // light and neutral: ink
            b.SetPixel(1, 0, Color.FromArgb(150, 150, 150));   // half way up the ramp
            b.SetPixel(2, 0, Color.FromArgb(255, 40, 40));     // coloured: background
            for (int x = 0; x < 10; x++) b.SetPixel(x, 1, Color.White);   // a solid bar
            NeutralTextFilter.Apply(b, 100, 200, 55);
            Assert.Equal(0, Grey(b, 0, 0));
            Assert.Equal(128, Grey(b, 1, 0));
            Assert.Equal(255, Grey(b, 2, 0));
            Assert.Equal(255, Grey(b, 3, 0));
            // Column 5 of row 1 lies in a bar spanning all ten columns; it is as light and neutral
            // as the ink pixel at (0,0), yet it is expected as background, so a fully lit row is
            // blanked.
            Assert.Equal(255, Grey(b, 5, 1));
        }
    }

    [Fact]
    public void StrayLineIsSmoothedButNotABand()
    {
        using (var b = Picture(40, 7, Color.FromArgb(20, 20, 20)))
        {
            // Row 2 is a single lit line between dark rows, while rows 4 to 6 form a lit band
            // three rows high.
            for (int x = 0; x < 40; x++) { b.SetPixel(x, 2, Color.FromArgb(200, 200, 200)); for (int y = 4; y < 7; y++) b.SetPixel(x, y, Color.FromArgb(200, 200, 200)); }
            StrayLineFilter.Apply(b);
            // The lone line is expected to take the background value 20, while row 5, the middle
            // of the band, keeps its 200.
            Assert.Equal(20, Grey(b, 10, 2));
            Assert.Equal(200, Grey(b, 10, 5));
        }
    }

    [Fact]
    public void WarmTextKeepsWarmPixels()
    {
        using (var b = Picture(3, 1, Color.White))
        {
            b.SetPixel(0, 0, Color.FromArgb(240, 180, 60));
            b.SetPixel(1, 0, Color.FromArgb(60, 120, 240));
            WarmTextFilter.Apply(b);
            // Only the orange pixel becomes ink, while the blue pixel and the white background
            // both end at 255, so brightness alone does not make a pixel ink.
            Assert.Equal(0, Grey(b, 0, 0));
            Assert.Equal(255, Grey(b, 1, 0));
            Assert.Equal(255, Grey(b, 2, 0));
        }
    }

    [Fact]
    public void StrokeMasksReturnTheirShares()
    {
        using (var b = Picture(4, 1, Color.FromArgb(240, 240, 240)))
        {
            b.SetPixel(0, 0, Color.FromArgb(20, 20, 20));
            b.SetPixel(1, 0, Color.FromArgb(230, 100, 170));   // the coloured white WhiteMask also keeps
            // Both clones are taken before DarkMask runs, so each mask sees the original four
            // pixels.
            using (var c = (Bitmap)b.Clone())
            using (var d = (Bitmap)b.Clone())
            {
                // The return value is a share of the four pixels: only the dark pixel counts, 1 of
                // 4 = 0.25, and it turns to ink.
                Assert.Equal(0.25, StrokeTextFilter.DarkMask(b, 100));
                Assert.Equal(0, Grey(b, 0, 0));
                // Here the two light greys and the coloured pixel count, 3 of 4 = 0.75.
                Assert.Equal(0.75, StrokeTextFilter.WhiteMask(c, 200, 30));
                // Only the two light greys count here, 2 of 4 = 0.5, and the coloured pixel is
                // left as background.
                Assert.Equal(0.5, StrokeTextFilter.WhiteOnly(d, 200, 30));
                Assert.Equal(255, Grey(d, 1, 0));
            }
        }
    }

    [Fact]
    public void StrokeApplyKeepsThinBrightStrokes()
    {
        using (var b = Picture(30, 20, Color.FromArgb(40, 40, 40)))
        {
            // A light stroke two pixels wide and 14 rows tall stands on a dark ground.
            for (int y = 3; y < 17; y++) { b.SetPixel(10, y, Color.FromArgb(240, 240, 240)); b.SetPixel(11, y, Color.FromArgb(240, 240, 240)); }
            StrokeTextFilter.Apply(b, 3, 60);
            Assert.Equal(0, Grey(b, 10, 10));
            Assert.Equal(255, Grey(b, 20, 10));
        }
    }

    [Fact]
    public void DialogueColourCountsGoldOnly()
    {
        using (var b = Picture(4, 1, Color.FromArgb(90, 90, 90)))
        {
            b.SetPixel(0, 0, Color.FromArgb(230, 190, 60));   // strict gold
            b.SetPixel(1, 0, Color.FromArgb(240, 240, 240));  // white: ink, not counted
            b.SetPixel(2, 0, Color.FromArgb(150, 115, 100));  // loose gold only
            using (var c = (Bitmap)b.Clone())
            {
                // Only the strict gold pixel counts, 1 of 4 = 0.25; the white pixel still turns to
                // ink but is not counted, and the loose gold pixel becomes background.
                Assert.Equal(0.25, DialogueColourFilter.Apply(b));
                Assert.Equal(0, Grey(b, 1, 0));
                Assert.Equal(255, Grey(b, 2, 0));
                // On the untouched clone, GoldOnly makes the loose gold pixel ink and leaves white
                // as background, the reverse of Apply for those two pixels.
                DialogueColourFilter.GoldOnly(c);
                Assert.Equal(0, Grey(c, 2, 0));
                Assert.Equal(255, Grey(c, 1, 0));
            }
        }
    }
}
