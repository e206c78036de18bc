/*
 * Two masks for dialogue text. GoldOnly keeps warm gold pixels under loose thresholds. Apply keeps
 * stricter gold plus bright near-neutral white, and reports how much of the image is gold. Both
 * overwrite the bitmap with black where a pixel is kept and white elsewhere.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

public static class DialogueColourFilter
{
	/// <summary>
	/// Red must be at least 130 and green at least 100, and both must exceed blue. The last clause
	/// rejects pixels where green is more than 10 above red.
	/// </summary>
	public static void GoldOnly(Bitmap bitmap)
	{
		BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		try
		{
			byte[] pixels = new byte[data.Stride * data.Height];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int y = 0; y < bitmap.Height; y++)
			{
				int i = y * data.Stride;
				for (int x = 0; x < bitmap.Width; x++, i += 4)
				{
					int blue = pixels[i], green = pixels[i + 1], red = pixels[i + 2];
					bool gold = red >= 130 && green >= 100 && red - blue >= 20 && green - blue >= 8 && !(red + 10 < green);
					byte value = (byte)(gold ? 0 : 255);
					pixels[i] = pixels[i + 1] = pixels[i + 2] = value;
					pixels[i + 3] = 255;
				}
			}
			System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
		}
		finally
		{
			bitmap.UnlockBits(data);
		}
	}

	/// <summary>
	/// Every threshold here is stricter than in GoldOnly. White pixels are blacked out as text but
	/// do not add to the returned share.
	/// </summary>
	public static double Apply(Bitmap bitmap)
	{
		BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		long gold = 0;

		try
		{
			byte[] pixels = new byte[data.Stride * data.Height];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int y = 0; y < bitmap.Height; y++)
			{
				int i = y * data.Stride;
				for (int x = 0; x < bitmap.Width; x++, i += 4)
				{
					int blue = pixels[i];
					int green = pixels[i + 1];
					int red = pixels[i + 2];
					bool goldPixel = red >= 170 && green >= 135 && red - blue >= 35 && green - blue >= 20 && !(red + 15 < green);
					// White means every channel is at least 190 and the channels differ by no more
					// than 55.
					bool whitePixel = Math.Min(red, Math.Min(green, blue)) >= 190
						&& !(Math.Max(red, Math.Max(green, blue)) - Math.Min(red, Math.Min(green, blue)) > 55);

					if (goldPixel)
						gold++;

					int value = (goldPixel || whitePixel) ? 0 : 255;
					pixels[i] = pixels[i + 1] = pixels[i + 2] = (byte)value;
					pixels[i + 3] = 255;
				}
			}

			System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
		}
		finally
		{
			bitmap.UnlockBits(data);
		}

		// The result is gold pixels divided by all pixels, in the range 0 to 1. Max(1, ...)
		// returns 0 for an empty bitmap instead of dividing by zero.
		return gold / (double)Math.Max(1, bitmap.Width * bitmap.Height);
	}
}
