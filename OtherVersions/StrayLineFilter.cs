using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class StrayLineFilter
{
    // A row that is clearly brighter than both of its neighbours at many
    // sampled points is a one-pixel light line; it is replaced by the average
    // of the rows above and below.
    public static void Apply(Bitmap bmp)
    {
        int w = bmp.Width, h = bmp.Height;
        // Each tested row needs a row above and a row below.
        if (h < 3) return;
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        int stride = data.Stride;
        byte[] px = new byte[stride * h];
        Marshal.Copy(data.Scan0, px, 0, px.Length);
        bool changed = false;
        int rowBytes = w * 4;
        for (int y = 1; y < h - 1; y++)
        {
            int row = y * stride;
            int hits = 0;
            // Samples the green channel of every fourth pixel.
            for (int x = row + 1; x < row + rowBytes; x += 16)
                if (px[x] - px[x - stride] > 20 && px[x] - px[x + stride] > 20)
                    hits++;
            // About w/4 points are sampled, so this needs hits on more than half of them. Example:
            // w=400 gives 100 samples and needs more than 50 hits.
            if (hits * 8 > w)
            {
                for (int x = row; x < row + rowBytes; x++)
                    if ((x & 3) != 3) px[x] = (byte)((px[x - stride] + px[x + stride]) / 2);
                changed = true;
                // The next row is skipped, because its upper neighbour has just been rewritten and
                // would now look like a line.
                y++;
            }
        }
        // When nothing changed, the copy back is skipped.
        if (changed) Marshal.Copy(px, 0, data.Scan0, px.Length);
        bmp.UnlockBits(data);
    }
}
