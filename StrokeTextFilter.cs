/*
 * Builds black-on-white text masks. The mask methods threshold each pixel and return the share
 * kept. Apply finds thin bright strokes that have darker pixels on both sides. It grades them
 * against a local brightness level taken from nearby rows. It then grows strong pixels into weak
 * neighbours before writing the mask.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

public static class StrokeTextFilter {
	/// <summary>
	/// Luminance weights 29, 150 and 77 sum to 256, so the shift by 8 yields 0 to 255. Pixels below
	/// `below` are kept.
	/// </summary>
	public static double DarkMask(Bitmap bmp, int below) {
		int w = bmp.Width, h = bmp.Height;
		long kept = 0;
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		byte[] px = new byte[data.Stride * h];
		try {
			Marshal.Copy(data.Scan0, px, 0, px.Length);
			for (int y = 0; y < h; y++) {
				int i = y * data.Stride;
				for (int x = 0; x < w; x++, i += 4) {
					int lum = (px[i] * 29 + px[i + 1] * 150 + px[i + 2] * 77) >> 8;
					bool keep = lum < below;
					if (keep) kept++;
					byte v = keep ? (byte)0 : (byte)255;
					px[i] = v; px[i + 1] = v; px[i + 2] = v; px[i + 3] = 255;
				}
			}
			Marshal.Copy(px, 0, data.Scan0, px.Length);
		} finally { bmp.UnlockBits(data); }
		return (w * h) == 0 ? 0 : (double)kept / (w * h);
	}

	/// <summary>
	/// Keeps bright near-neutral pixels, and also a coloured case where red is at least 205, blue
	/// at least 125 and green trails both.
	/// </summary>
	public static double WhiteMask(Bitmap bmp, int min, int spread) {
		int w = bmp.Width, h = bmp.Height;
		long kept = 0;
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		byte[] px = new byte[data.Stride * h];
		try {
			Marshal.Copy(data.Scan0, px, 0, px.Length);
			for (int y = 0; y < h; y++) {
				int i = y * data.Stride;
				for (int x = 0; x < w; x++, i += 4) {
					int b = px[i], gr = px[i + 1], r = px[i + 2];
					int mn = Math.Min(r, Math.Min(gr, b)), mx = Math.Max(r, Math.Max(gr, b));
					bool keep = (mn >= min && mx - mn <= spread) ||
						(r >= 205 && b >= 125 && r - gr >= 50 && b - gr >= 20 && r - b <= 90);
					if (keep) kept++;
					byte v = keep ? (byte)0 : (byte)255;
					px[i] = v; px[i + 1] = v; px[i + 2] = v; px[i + 3] = 255;
				}
			}
			Marshal.Copy(px, 0, data.Scan0, px.Length);
		} finally { bmp.UnlockBits(data); }
		return (w * h) == 0 ? 0 : (double)kept / (w * h);
	}

	/// <summary>
	/// Same as WhiteMask but without the coloured case.
	/// </summary>
	public static double WhiteOnly(Bitmap bmp, int min, int spread) {
		int w = bmp.Width, h = bmp.Height;
		long kept = 0;
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		byte[] px = new byte[data.Stride * h];
		try {
			Marshal.Copy(data.Scan0, px, 0, px.Length);
			for (int y = 0; y < h; y++) {
				int i = y * data.Stride;
				for (int x = 0; x < w; x++, i += 4) {
					int b = px[i], gr = px[i + 1], r = px[i + 2];
					int mn = Math.Min(r, Math.Min(gr, b)), mx = Math.Max(r, Math.Max(gr, b));
					bool keep = mn >= min && mx - mn <= spread;
					if (keep) kept++;
					byte v = keep ? (byte)0 : (byte)255;
					px[i] = v; px[i + 1] = v; px[i + 2] = v; px[i + 3] = 255;
				}
			}
			Marshal.Copy(px, 0, data.Scan0, px.Length);
		} finally { bmp.UnlockBits(data); }
		return (w * h) == 0 ? 0 : (double)kept / (w * h);
	}

	/// <summary>
	/// These are the right, down, down-right and up-right directions. Apply also walks each one
	/// backwards, which covers the opposite direction.
	/// </summary>
	static readonly int[] stepX = { 1, 0, 1, 1 };
	static readonly int[] stepY = { 0, 1, 1, -1 };

	public static void Apply(Bitmap bmp, int reach, int drop) {
		int w = bmp.Width, h = bmp.Height;
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
		byte[] px = new byte[data.Stride * h];
		Marshal.Copy(data.Scan0, px, 0, px.Length);
		byte[] light = new byte[w * h];
		byte[] kept = new byte[w * h];
		for (int y = 0; y < h; y++) {
			int i = y * data.Stride;
			for (int x = 0; x < w; x++, i += 4) {
				// Weights 1, 5 and 2 sum to 8. Pixels matching the WhiteMask colour case are
				// raised to at least 242.
				int l = (px[i] + px[i + 1] * 5 + px[i + 2] * 2) >> 3;
				if (px[i + 2] >= 205 && px[i] >= 125 && px[i + 2] - px[i + 1] >= 50
					&& px[i] - px[i + 1] >= 20 && px[i + 2] - px[i] <= 90)
					l = Math.Max(l, 242);
				light[y * w + x] = (byte)l;
			}
		}

		int[][] rows = new int[h][];
		// Each row writes only its own histogram and its own kept cells, and only reads light, so
		// rows can run in parallel.
		System.Threading.Tasks.Parallel.For(0, h, y => {
			int[] hist = rows[y] = new int[256];
			for (int x = 0; x < w; x++) {
				int v = light[y * w + x];
				int need = v - drop;
				// A pixel of at least 120 becomes a stroke pixel when, along one direction, a
				// pixel at least `drop` darker lies within `reach` on both sides.
				if (v >= 120)
				for (int d = 0; d < 4; d++) {
					bool seedStep = false, seedBack = false;
					for (int s = 1; s <= reach && !(seedStep && seedBack); s++) {
						int qx = x + s * stepX[d], qy = y + s * stepY[d];
						int rx = x - s * stepX[d], ry = y - s * stepY[d];
						if (!seedStep && qx >= 0 && qx < w && qy >= 0 && qy < h && light[qy * w + qx] <= need) seedStep = true;
						if (!seedBack && rx >= 0 && rx < w && ry >= 0 && ry < h && light[ry * w + rx] <= need) seedBack = true;
					}
					if (seedStep & seedBack) { kept[y * w + x] = (byte)v; hist[v]++; break; }
				}
			}
		});
		int[] windowHist = new int[256];
		// The window covers rows y-H to y+H. Rows 0 to H are summed in advance, so row y+H is only
		// added once y is above 0.
		int H = Math.Max(6, reach * 2);
		for (int p = 0; p < Math.Min(h, H + 1); p++)
			for (int k = 0; k < 256; k++) windowHist[k] += rows[p][k];
		for (int y = 0; y < h; y++) {
			if (y + H < h && y > 0) for (int k = 0; k < 256; k++) windowHist[k] += rows[y + H][k];
			if (y - H - 1 >= 0) for (int k = 0; k < 256; k++) windowHist[k] -= rows[y - H - 1][k];
			int total = 0;
			for (int k = 0; k < 256; k++) total += windowHist[k];
			int low = 255, acc = 0;
			// `low` is the level that the brightest 10% of stroke pixels in the window reach. With
			// no stroke pixels, 0 >= 0 holds at once and low stays 255.
			for (int k = 255; k >= 0; k--) { acc += windowHist[k]; if (acc * 10 >= total) { low = k; break; } }
			int i2 = y * w;
			for (int x = 0; x < w; x++, i2++) {
				int kv = kept[i2];
				// kept now holds a grade in place of a brightness. For example, with low 240: 210
				// becomes 2 (strong), 180 becomes 1 (weak) and 140 becomes 0.
				kept[i2] = (byte)(kv == 0 || kv < low - 90 ? 0 : (kv >= low - 40 ? 2 : 1));
			}
		}
		// Forward sweeps promote weak pixels next to strong ones on the left or above; backward
		// sweeps do the same on the right or below. Two rounds let strong grades spread along
		// chains, and border pixels are never promoted.
		for (int pass = 0; pass < 2; pass++) {
			for (int y = 1; y < h - 1; y++) {
				int x = 1, i2 = y * w + 1;
				for (; x < w - 1; x++, i2++) {
					if (kept[i2] != 1) continue;
					if (kept[i2 - 1] == 2 || kept[i2 - w] == 2 || kept[i2 - w - 1] == 2 || kept[i2 - w + 1] == 2) kept[i2] = 2;
				}
			}
			for (int y = h - 2; y > 0; y--) {
				int x = w - 2, i2 = y * w + w - 2;
				for (; x > 0; x--, i2--) {
					if (kept[i2] != 1) continue;
					if (kept[i2 + 1] == 2 || kept[i2 + w] == 2 || kept[i2 + w + 1] == 2 || kept[i2 + w - 1] == 2) kept[i2] = 2;
				}
			}
		}
		for (int y = 0; y < h; y++) {
			int aliveCount = 0, i = y * data.Stride;
			int x = 0, j = i, i2 = y * w;
			for (; x < w; x++, j += 4, i2++) {
				// A pixel also survives when strong pixels sit directly above and below it, which
				// closes one-pixel gaps.
				bool alive = kept[i2] == 2 || (y > 0 && y < h - 1 && kept[i2 - w] == 2 && kept[i2 + w] == 2);
				if (alive) aliveCount++;
				px[j] = px[j + 1] = px[j + 2] = alive ? (byte)0 : (byte)255;
				px[j + 3] = 255;
			}
			if (aliveCount * 100 > w * 55)
				for (int z = i; z < i + w * 4; z++) px[z] = 255;
		}
		Marshal.Copy(px, 0, data.Scan0, px.Length);
		bmp.UnlockBits(data);
	}
}
