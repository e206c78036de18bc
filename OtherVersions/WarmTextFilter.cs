/*
 * Marks warm-toned pixels, with red and green high and blue clearly lower, as black ink and turns
 * every other pixel white, in place, through a locked Format32bppArgb copy; the try/finally
 * unlocks the bitmap even if a step throws.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class WarmTextFilter
{
    // Warm-coloured, lit strokes are ink; everything else is forced to
    // background.
    public static void Apply(Bitmap bmp)
    {
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        try
        {
            byte[] px = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, px, 0, px.Length);
            for (int y = 0; y < data.Height; y++)
            {
                int row = y * data.Stride;
                int end = row + bmp.Width * 4;
                for (int x = row; x < end; x += 4)
                {
                    int b = px[x], g = px[x + 1], r = px[x + 2];
                    // Red 200, green 170, blue 90 passes every test; white fails blue <= 150, and
                    // a pixel with green over red by more than 20 fails the last test.
                    bool warm = r >= 150 && g >= 110 && b <= 150
                        && r - b >= 65 && g - b >= 45 && r + 20 >= g;
                    byte v = warm ? (byte)0 : (byte)255;
                    px[x] = px[x + 1] = px[x + 2] = v;
                    px[x + 3] = 255;
                }
            }
            Marshal.Copy(px, 0, data.Scan0, px.Length);
        }
        finally
        {
            bmp.UnlockBits(data);
        }
    }
}
