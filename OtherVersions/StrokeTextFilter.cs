/*
 * Turns a 32-bit picture into black ink on white in place, by a luminance threshold, a
 * bright-and-neutral test or a thin-bright-stroke detector. Each method locks the bitmap as
 * Format32bppArgb, copies the bytes into a managed array, sets blue, green and red to 0 or 255
 * with opaque alpha, and copies them back before unlocking. The two masks also return the ink
 * fraction, and Apply runs stroke test, band cut, weak-to-strong growth and scanline clearing in
 * that order.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

public static class StrokeTextFilter
{
    // Pixels darker than `below` become black ink, the rest white; returns the
    // fraction of the picture that is ink.
    public static double DarkMask(Bitmap bmp, int below)
    {
        int w = bmp.Width, h = bmp.Height;
        long blackCount = 0;
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        byte[] px = new byte[data.Stride * h];
        try
        {
            Marshal.Copy(data.Scan0, px, 0, px.Length);
            for (int y = 0; y < h; y++)
            {
                int row = y * data.Stride;
                // row advances by 4 with x, so the padding past w*4 bytes in each stride is never
                // touched.
                for (int x = 0; x < w; x++, row += 4)
                {
                    // Bytes lie blue, green, red, alpha; the weights 29, 150 and 77 sum to 256, so
                    // lum stays in 0..255, e.g. white gives 255*256>>8 = 255.
                    int lum = (px[row] * 29 + px[row + 1] * 150 + px[row + 2] * 77) >> 8;
                    bool isInk = lum < below;
                    if (isInk) blackCount++;
                    byte v = isInk ? (byte)0 : (byte)255;
                    px[row] = v; px[row + 1] = v; px[row + 2] = v; px[row + 3] = 255;
                }
            }
            Marshal.Copy(px, 0, data.Scan0, px.Length);
        }
        finally
        {
            bmp.UnlockBits(data);
        }
        // An empty bitmap returns 0.0 instead of dividing by zero.
        return w * h == 0 ? 0.0 : (double)blackCount / (w * h);
    }

    // Bright, nearly neutral pixels become black ink, the rest white; returns
    // the fraction of the picture that is ink.
    public static double WhiteMask(Bitmap bmp, int min, int spread)
    {
        int w = bmp.Width, h = bmp.Height;
        long whiteCount = 0;
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        byte[] px = new byte[data.Stride * h];
        try
        {
            Marshal.Copy(data.Scan0, px, 0, px.Length);
            for (int y = 0; y < h; y++)
            {
                int row = y * data.Stride;
                for (int x = 0; x < w; x++, row += 4)
                {
                    int b = px[row], g = px[row + 1], r = px[row + 2];
                    int mn = Math.Min(r, Math.Min(g, b));
                    int mx = Math.Max(r, Math.Max(g, b));
                    // With min 200 and spread 20, (230,220,215) is ink, but (250,225,215) is not
                    // because its spread is 35.
                    bool isInk = mn >= min && mx - mn <= spread;
                    if (isInk) whiteCount++;
                    byte v = isInk ? (byte)0 : (byte)255;
                    px[row] = v; px[row + 1] = v; px[row + 2] = v; px[row + 3] = 255;
                }
            }
            Marshal.Copy(px, 0, data.Scan0, px.Length);
        }
        finally
        {
            bmp.UnlockBits(data);
        }
        return w * h == 0 ? 0.0 : (double)whiteCount / (w * h);
    }

    /// <summary>
    /// Horizontal, vertical, down-right and up-right steps; each is walked both ways, covering all
    /// eight neighbours.
    /// </summary>
    private static readonly int[] stepX = { 1, 0, 1, 1 };
    private static readonly int[] stepY = { 0, 1, 1, -1 };

    public static void Apply(Bitmap bmp, int reach, int drop)
    {
        int w = bmp.Width, h = bmp.Height;
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        byte[] px = new byte[data.Stride * h];
        Marshal.Copy(data.Scan0, px, 0, px.Length);

        // Brightness of every pixel.
        byte[] light = new byte[w * h];
        byte[] kept = new byte[w * h];
        for (int y = 0; y < h; y++)
        {
            int x = 0, p = y * data.Stride;
            while (x < w)
            {
                // Weights 1, 5 and 2 sum to 8, so the shift keeps brightness in 0..255.
                light[y * w + x] = (byte)((px[p] + px[p + 1] * 5 + px[p + 2] * 2) >> 3);
                x++; p += 4;
            }
        }

        // A pixel is kept when it is bright and, along one of four directions,
        // the brightness falls by at least `drop` on both sides within `reach`
        // pixels: it sits on a thin bright stroke.
        int[][] rows = new int[h][];
        // Each row writes only its own slice of kept and its own histogram in rows[y], and only
        // reads light.
        Parallel.For(0, h, y =>
        {
            int[] histo = new int[256];
            rows[y] = histo;
            for (int x = 0; x < w; x++)
            {
                int v = light[y * w + x];
                int floor = v - drop;
                // Every kept value is therefore at least 120, so zero in kept means not kept.
                if (v < 120) continue;
                for (int d = 0; d < 4; d++)
                {
                    bool forward = false, backward = false;
                    // The walk stops once both sides found a pixel at or below floor; steps off
                    // the picture find nothing.
                    for (int s = 1; s <= reach && (!forward || !backward); s++)
                    {
                        int fx = x + s * stepX[d], fy = y + s * stepY[d];
                        int bx = x - s * stepX[d], by = y - s * stepY[d];
                        if (!forward && fx >= 0 && fx < w && fy >= 0 && fy < h
                            && light[fy * w + fx] <= floor) forward = true;
                        if (!backward && bx >= 0 && bx < w && by >= 0 && by < h
                            && light[by * w + bx] <= floor) backward = true;
                    }
                    // The first passing direction records the pixel and stops, so it is counted
                    // once in its row histogram.
                    if (forward && backward) { kept[y * w + x] = (byte)v; histo[v]++; break; }
                }
            }
        });

        // Over a band of rows around each row, cut at the brightness above
        // which the brightest tenth of the kept pixels lies. Pixels near the cut
        // are strong, somewhat below it weak, far below it dropped.
        int[] above = new int[256];
        // The band holds rows y-span..y+span, clipped; the first fill covers rows 0..span for y =
        // 0, so y = 0 skips the add.
        int span = Math.Max(6, reach * 2);
        for (int y = 0; y < Math.Min(h, span + 1); y++)
            for (int v = 0; v < 256; v++) above[v] += rows[y][v];
        for (int y = 0; y < h; y++)
        {
            if (y + span < h && y > 0)
                for (int v = 0; v < 256; v++) above[v] += rows[y + span][v];
            if (y - span - 1 >= 0)
                for (int v = 0; v < 256; v++) above[v] -= rows[y - span - 1][v];
            int total = 0;
            for (int v = 0; v < 256; v++) total += above[v];
            int cut = 255;
            int acc = 0;
            // Scans down from 255 until pixels at or above v reach a tenth of the band; with no
            // kept pixels total is 0 and cut stays 255.
            for (int v = 255; v >= 0; v--)
            {
                acc += above[v];
                if (acc * 10 >= total) { cut = v; break; }
            }
            int x = 0, p = y * w;
            while (x < w)
            {
                byte mark = kept[p];
                // kept is overwritten in place with 0 dropped, 1 weak, 2 strong, after every
                // histogram is built; with cut 200, 180 is strong, 130 weak, 100 dropped.
                kept[p] = (byte)(mark == 0 || mark < cut - 90 ? 0 : mark >= cut - 40 ? 2 : 1);
                x++; p++;
            }
        }
        // A weak pixel touching a strong one becomes strong.
        for (int pass = 0; pass < 2; pass++)
        {
            // This sweep promotes from the left and upper neighbours already visited, so growth
            // chains right and down within one sweep; border rows and columns are never promoted.
            for (int y = 1; y < h - 1; y++)
            {
                int x = 1, p = y * w + 1;
                while (x < w - 1)
                {
                    if (kept[p] == 1 && (kept[p - 1] == 2 || kept[p - w] == 2
                        || kept[p - w - 1] == 2 || kept[p - w + 1] == 2))
                        kept[p] = 2;
                    x++; p++;
                }
            }
            // The reverse sweep checks right and lower neighbours, carrying growth up and left.
            for (int y = h - 2; y > 0; y--)
            {
                int x = w - 2, p = y * w + w - 2;
                while (x > 0)
                {
                    if (kept[p] == 1 && (kept[p + 1] == 2 || kept[p + w] == 2
                        || kept[p + w + 1] == 2 || kept[p + w - 1] == 2))
                        kept[p] = 2;
                    x--; p--;
                }
            }
        }
        for (int y = 0; y < h; y++)
        {
            int filled = 0;
            int row = y * data.Stride;
            int x = 0, p = row, k = y * w;
            while (x < w)
            {
                // A pixel with strong pixels directly above and below also becomes ink, closing
                // one-pixel vertical gaps; the first and last rows take only strong pixels.
                bool ink = kept[k] == 2 || (y > 0 && y < h - 1 && kept[k - w] == 2 && kept[k + w] == 2);
                if (ink) filled++;
                px[p] = px[p + 1] = px[p + 2] = ink ? (byte)0 : (byte)255;
                px[p + 3] = 255;
                x++; p += 4; k++;
            }
            // A scanline full of scattered hits is a texture seen edge on, not
            // a line of writing: drop it whole.
            if (filled * 100 > w * 55)
                for (int q = row; q < row + w * 4; q++) px[q] = 255;
        }
        Marshal.Copy(px, 0, data.Scan0, px.Length);
        bmp.UnlockBits(data);
    }
}
