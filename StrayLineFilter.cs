/*
 * Smooths thin rows that are brighter than both neighbours, such as seam lines, by replacing them
 * with the average of the rows above and below.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class StrayLineFilter {
	public static void Apply(Bitmap bmp) {
		int w = bmp.Width, h = bmp.Height;
		if (h < 3) return;
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		int stride = data.Stride;
		byte[] px = new byte[stride * h];
		Marshal.Copy(data.Scan0, px, 0, px.Length);
		bool changed = false;
		for (int y = 1; y < h - 1; y++) {
			int row = y * stride; int count = 0;
			// Every fourth pixel's green byte is sampled against the rows above and below. Needing
			// count*8 > w means more than half the samples. For example, a width of 400 gives 100
			// samples and needs at least 51.
			for (int i = row + 1; i < row + w * 4; i += 16) {
				if (px[i] - px[i - stride] > 20 && px[i] - px[i + stride] > 20) count++;
			}
			if (count * 8 > w) {
				for (int i = row; i < row + w * 4; i++) if ((i & 3) != 3) px[i] = (byte)((px[i - stride] + px[i + stride]) / 2);
				changed = true;
				// Skipping the next row stops it being judged against the row just averaged.
				y++;
			}
		}
		if (changed) Marshal.Copy(px, 0, data.Scan0, px.Length);
		bmp.UnlockBits(data);
	}
}
