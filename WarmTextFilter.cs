/*
 * Keeps warm pixels as black text and whitens everything else, with fully opaque output.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class WarmTextFilter {
	public static void Apply(Bitmap bmp) {
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		try {
			byte[] pixels = new byte[data.Stride * data.Height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int y = 0; y < data.Height; y++) {
				int end = y * data.Stride + bmp.Width * 4;
				for (int p = y * data.Stride; p < end; p += 4) {
					int b = pixels[p], g = pixels[p + 1], r = pixels[p + 2];
					// Blue is capped at 150 and must trail red by 65 and green by 45. Green may
					// exceed red by at most 20.
					bool warm = r >= 150 && g >= 110 && b <= 150
						&& r - b >= 65 && g - b >= 45 && r + 20 >= g;
					pixels[p] = pixels[p + 1] = pixels[p + 2] = (byte)(warm ? 0 : 255);
					pixels[p + 3] = 255;
				}
			}
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
		} finally {
			bmp.UnlockBits(data);
		}
	}
}
