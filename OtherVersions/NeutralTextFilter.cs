using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class NeutralTextFilter
{
    // min(R,G,B) at or above `high` becomes black ink, at or below `low` white
    // background, grading linearly in between. Pixels whose channels spread
    // more than `maxSpread` apart are not neutral and become background.
    public static void Apply(Bitmap bmp, int low, int high, int maxSpread)
    {
        // Pixels are handled as B,G,R,A bytes in Format32bppArgb; the three colour bytes are set
        // equal so the result is grey.
        BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
        byte[] px = new byte[data.Stride * data.Height];
        Marshal.Copy(data.Scan0, px, 0, px.Length);

        // Stride can exceed Width*4 for padding, so each row stops at rowBytes and padding bytes
        // are never touched.
        int rowBytes = bmp.Width * 4;
        for (int y = 0; y < data.Height; y++)
        {
            int row = y * data.Stride;
            int end = row + rowBytes;
            int darkCount = 0;
            for (int x = row; x < end; x += 4)
            {
                int mn = Math.Min(px[x], Math.Min(px[x + 1], px[x + 2]));
                int mx = Math.Max(px[x], Math.Max(px[x + 1], px[x + 2]));
                int ink;
                // Spread is checked before brightness, so a bright coloured pixel is always
                // background. Example: low=100, high=200, mn=150 gives ink 255-50*255/100=128.
                if (mx - mn > maxSpread || mn <= low) ink = 255;
                else if (mn >= high) ink = 0;
                else ink = 255 - (mn - low) * 255 / (high - low);
                // Only pixels closer to black than white count towards the backdrop test.
                if (ink < 128) darkCount++;
                px[x] = px[x + 1] = px[x + 2] = (byte)ink;
                px[x + 3] = 255;
            }
            // A row that is mostly ink is backdrop, not writing.
            if (darkCount * 100 > bmp.Width * 55)
            {
                // Blanking also whitens the alpha bytes, which are already 255.
                for (int x = row; x < end; x++) px[x] = 255;
            }
        }

        Marshal.Copy(px, 0, data.Scan0, px.Length);
        bmp.UnlockBits(data);
    }
}
