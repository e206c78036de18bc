/*
 * Turns light, low-colour pixels into dark text on white, using a linear ramp between two
 * brightness thresholds. Pixels that are coloured or too dark become white. Any row left mostly
 * dark is blanked, so solid bars do not reach OCR as text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class NeutralTextFilter
{
	public static void Apply(Bitmap bitmap, int low, int high, int maxSpread)
	{
		BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

		byte[] pixels = new byte[data.Stride * data.Height];
		Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);

		int width = bitmap.Width;
		for (int y = 0; y < data.Height; y++)
		{
			int row = y * data.Stride;
			int end = row + width * 4;
			int dark = 0;
			for (int p = row; p < end; p += 4)
			{
				int blue = pixels[p];
				int green = pixels[p + 1];
				int red = pixels[p + 2];
				int value = Math.Min(blue, Math.Min(green, red));
				int spread = Math.Max(blue, Math.Max(green, red)) - value;

				// The test uses the weakest channel, so a pixel counts only as bright as its
				// dimmest component. Example with low 100 and high 200: a value of 150 gives 255 -
				// 50*255/100 = 128, which is not counted as dark.
				int sureValue = spread > maxSpread || value <= low ? 255 : value >= high ? 0 : 255 - (value - low) * 255 / (high - low);
				if (sureValue < 128)
					dark++;
				pixels[p] = pixels[p + 1] = pixels[p + 2] = (byte)sureValue;
				pixels[p + 3] = 255;
			}

			// A row is blanked when more than 55% of its pixels are dark. This overwrites every
			// byte, alpha included, with 255.
			if (dark * 100 > width * 55)
				for (int p = row; p < end; p++)
					pixels[p] = 255;
		}

		Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
		bitmap.UnlockBits(data);
	}
}
