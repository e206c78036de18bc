/*
 * Checks ThaiOcr in both of its states. Without data files, Init reports "files missing", Ready
 * stays false and Read returns no lines. After Init with the Tesseract folder beside the assembly,
 * Init returns an empty string and Read finds one line in a drawn picture of Thai, English, a time
 * and guillemets.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using Xunit;

public class ThaiOcrTests
{
    [Fact]
    public void ReadsThaiAndEnglishOnlyOnceReady()
    {
        // Unload first, since ThaiOcr is static and another test may already have initialised it.
        ThaiOcr.Unload();
        string empty = Path.Combine(Path.GetTempPath(), "no-tesseract-" + Guid.NewGuid().ToString("N"));
        Assert.Equal("files missing", ThaiOcr.Init(empty));
        Assert.False(ThaiOcr.Ready);

        using (var picture = new Bitmap(560, 60))
        {
            using (var g = Graphics.FromImage(picture))
            using (var font = new Font("Garuda", 20f, GraphicsUnit.Pixel))
            {
                g.Clear(Color.White);
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.DrawString("สวัสดีครับ Hello world 14:05 »»", font, Brushes.Black, 10, 14);
            }
            // Before a successful Init, Read yields no lines rather than failing.
            Assert.Empty(ThaiOcr.Read(picture).Lines);

            Assert.Equal("", ThaiOcr.Init(Path.Combine(Path.GetDirectoryName(typeof(ThaiOcr).Assembly.Location), "Tesseract")));
            ThaiLine line = Assert.Single(ThaiOcr.Read(picture).Lines);
            // The time and the guillemets are cleaned from the text; the words keep every token, in the picture's own
            // pixels although a crop under 70 px is read doubled.
            Assert.Equal("สวัสดีครับ Hello world", line.Text);
            Assert.Contains(line.Words, w => w.Text == "Hello");
            Assert.Contains(line.Words, w => w.Text.Contains("»"));
            foreach (ThaiWord w in line.Words)
            {
                Assert.InRange(w.BoundingRect.X, 0, picture.Width);
                // Each word's bottom edge must lie between 14, the y at which the text was drawn,
                // and the picture's height, so the boxes are in the picture's own pixels.
                Assert.InRange(w.BoundingRect.Y + w.BoundingRect.Height, 14, picture.Height);
            }
            ThaiWord thai = line.Words[0], hello = line.Words.First(w => w.Text == "Hello");
            // The Thai word ends before Hello starts, so the words keep their left-to-right order.
            Assert.True(thai.BoundingRect.X + thai.BoundingRect.Width <= hello.BoundingRect.X);
        }
    }
}
