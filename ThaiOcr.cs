/*
 * Loads a native OCR engine and its image library from a folder at run time, binds the engine's C
 * functions to delegates, and turns a bitmap into lines of recognised words with boxes. Init must
 * succeed before Read does anything. Read and Unload share one lock and the single engine handle,
 * so their calls never overlap. Read scales small crops up and converts them to grayscale,
 * inverting dark images, then runs recognition and walks the result word by word. It joins close
 * Thai fragments within each line, cleans the line text, and drops lines much shorter than the
 * tallest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Coordinates are in pixels of the bitmap passed to Read, because Read divides the engine's boxes
/// by its scale factor.
/// </summary>
public class ThaiRect { public double X, Y, Width, Height; }
public class ThaiWord { public string Text; public ThaiRect BoundingRect; }
public class ThaiLine { public string Text; public ThaiWord[] Words; }
public class ThaiResult { public ThaiLine[] Lines; }

public static class ThaiOcr {
  /// <summary>
  /// Guards the engine handle, the module handles and the delegates, so no two engine calls run at
  /// once.
  /// </summary>
  static readonly object gate = new object();
  [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
  static extern IntPtr LoadLibraryEx(string path, IntPtr file, uint flags);
  [DllImport("kernel32.dll")]
  static extern bool FreeLibrary(IntPtr module);
  [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
  static extern IntPtr GetProcAddress(IntPtr module, string name);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr FnCreate();
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int FnInit3(IntPtr api, IntPtr datapath, IntPtr language);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FnVoidP(IntPtr api);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FnSetMode(IntPtr api, int mode);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FnSetImage(IntPtr api, IntPtr data, int width, int height, int bytesPerPixel, int bytesPerLine);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FnSetResolution(IntPtr api, int ppi);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int FnRecognize(IntPtr api, IntPtr monitor);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr FnGetIterator(IntPtr api);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr FnPageIterator(IntPtr it);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr FnText(IntPtr it, int level);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int FnNext(IntPtr pageIt, int level);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int FnFinal(IntPtr pageIt, int level, int element);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int FnBox(IntPtr pageIt, int level, out int left, out int top, out int right, out int bottom);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FnDeleteText(IntPtr text);
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate void FnDeleteIterator(IntPtr it);

  /// <summary>
  /// api is assigned last in Init, so Ready is true only after every delegate is bound and the
  /// engine is initialised.
  /// </summary>
  static IntPtr leptonica = IntPtr.Zero, tesseract = IntPtr.Zero, api = IntPtr.Zero;
  static FnCreate create; static FnVoidP clear, end, delete;
  static FnSetMode setMode; static FnSetImage setImage; static FnSetResolution setResolution;
  static FnRecognize recognize;
  static FnGetIterator getIterator; static FnPageIterator pageIterator;
  static FnText utf8; static FnNext next; static FnFinal final; static FnBox box;
  static FnDeleteText deleteText; static FnDeleteIterator deleteIterator;
  /// <summary>
  /// Holds the message of the last failed Init, or an empty string after a successful one.
  /// </summary>
  public static string Error = "";
  public static bool Ready { get { return api != IntPtr.Zero; } }

  /// <summary>
  /// A missing export throws here; Init catches it, stores the message in Error and leaves api
  /// zero.
  /// </summary>
  static T Get<T>(string name) where T : class {
    IntPtr p = GetProcAddress(tesseract, name);
    if (p == IntPtr.Zero) { throw new InvalidOperationException("the recogniser has no " + name); }
    return (T) (object) Marshal.GetDelegateForFunctionPointer(p, typeof(T));
  }

  /// <summary>
  /// Returns an empty string on success or if already loaded; otherwise it returns the same text it
  /// stores in Error.
  /// </summary>
  public static string Init(string folder) {
    lock (gate) {
      if (Ready) { return ""; }
      try {
        // Expects the binaries under folder/x64 and both Thai and English language files under
        // folder/tessdata.
        string bin = Path.Combine(folder, "x64");
        string data = Path.Combine(Path.Combine(folder, "tessdata"), "tha.traineddata");
        if (!File.Exists(Path.Combine(bin, "tesseract50.dll"))
          || !File.Exists(Path.Combine(bin, "leptonica-1.82.0.dll"))
          || !File.Exists(data)
          || !File.Exists(Path.Combine(Path.GetDirectoryName(data), "eng.traineddata"))) {
          Error = "files missing"; return Error;
        }
        // Libraries left loaded by an earlier attempt that failed part way are released first.
        Unload();
        leptonica = LoadLibraryEx(Path.Combine(bin, "leptonica-1.82.0.dll"), IntPtr.Zero, 8);
        if (leptonica == IntPtr.Zero) { Error = "leptonica " + Marshal.GetLastWin32Error(); return Error; }
        tesseract = LoadLibraryEx(Path.Combine(bin, "tesseract50.dll"), IntPtr.Zero, 8);
        if (tesseract == IntPtr.Zero) { Error = "tesseract " + Marshal.GetLastWin32Error(); return Error; }
        create = Get<FnCreate>("TessBaseAPICreate");
        clear = Get<FnVoidP>("TessBaseAPIClear");
        end = Get<FnVoidP>("TessBaseAPIEnd");
        delete = Get<FnVoidP>("TessBaseAPIDelete");
        setMode = Get<FnSetMode>("TessBaseAPISetPageSegMode");
        setImage = Get<FnSetImage>("TessBaseAPISetImage");
        setResolution = Get<FnSetResolution>("TessBaseAPISetSourceResolution");
        recognize = Get<FnRecognize>("TessBaseAPIRecognize");
        getIterator = Get<FnGetIterator>("TessBaseAPIGetIterator");
        pageIterator = Get<FnPageIterator>("TessResultIteratorGetPageIterator");
        utf8 = Get<FnText>("TessResultIteratorGetUTF8Text");
        next = Get<FnNext>("TessPageIteratorNext");
        final = Get<FnFinal>("TessPageIteratorIsAtFinalElement");
        box = Get<FnBox>("TessPageIteratorBoundingBox");
        deleteText = Get<FnDeleteText>("TessDeleteText");
        deleteIterator = Get<FnDeleteIterator>("TessResultIteratorDelete");
        FnInit3 init3 = Get<FnInit3>("TessBaseAPIInit3");
        IntPtr h = create();
        // "tha+eng" requests both language models. The data path is relative, so the process-wide
        // current directory is switched to folder for the init3 call and then restored, and both
        // unmanaged strings are freed even if init3 throws.
        IntPtr d = Marshal.StringToHGlobalAnsi("tessdata"), l = Marshal.StringToHGlobalAnsi("tha+eng");
        string prev = Directory.GetCurrentDirectory();
        int r;
        try { Directory.SetCurrentDirectory(folder); r = init3(h, d, l); }
        finally { try { Directory.SetCurrentDirectory(prev); } catch { } Marshal.FreeHGlobal(d); Marshal.FreeHGlobal(l); }
        // A nonzero result means init failed; the created handle is deleted and api stays zero.
        if (r != 0) { Error = "init " + r; delete(h); return Error; }
        setMode(h, 3);
        api = h;
        Error = "";
        return "";
      } catch (Exception e) { Error = e.Message; return Error; }
    }
  }

  /// <summary>
  /// Each step's exceptions are ignored, so the handles always end up zero and Init can run again.
  /// A Read in progress holds the lock, so Unload waits for it to finish.
  /// </summary>
  public static void Unload() {
    lock (gate) {
      try { if (api != IntPtr.Zero) { end(api); delete(api); } } catch { }
      api = IntPtr.Zero;
      try {
        if (tesseract != IntPtr.Zero) { FreeLibrary(tesseract); }
        if (leptonica != IntPtr.Zero) { FreeLibrary(leptonica); }
      } catch { }
      tesseract = leptonica = IntPtr.Zero;
    }
  }

  // Thai is written without spaces, so adjacent Thai fragments that sit closer
  // than a third of the tallest word's height are joined into one word.
  static bool IsThai(char c) { return c >= '\u0E00' && c <= '\u0E7F'; }
  /// <summary>
  /// The threshold is a third of the tallest box in the list. With a tallest box of 30 it is 9.9: a
  /// Thai word ending at x=100 and a Thai word starting at 108 leave a gap of 8 and merge into one
  /// word with the union box, while a start at 112 stays separate. Overlaps give negative gaps and
  /// always merge. A merged word becomes the new last entry, so runs of fragments chain together.
  /// If either boundary character is not Thai, the words are never joined.
  /// </summary>
  static List<ThaiWord> MergeClose(List<ThaiWord> ws) {
    double height = 0; foreach (var w in ws) { height = Math.Max(height, w.BoundingRect.Height); }
    var merged = new List<ThaiWord>();
    foreach (var next in ws) {
      var last = merged.Count > 0 ? merged[merged.Count - 1] : null;
      if (last != null && last.Text.Length > 0 && next.Text.Length > 0
        && IsThai(last.Text[last.Text.Length - 1]) && IsThai(next.Text[0])
        && next.BoundingRect.X - (last.BoundingRect.X + last.BoundingRect.Width) <= 0.33 * height) {
        double left = Math.Min(last.BoundingRect.X, next.BoundingRect.X), top = Math.Min(last.BoundingRect.Y, next.BoundingRect.Y);
        double right = Math.Max(last.BoundingRect.X + last.BoundingRect.Width, next.BoundingRect.X + next.BoundingRect.Width);
        double bottom = Math.Max(last.BoundingRect.Y + last.BoundingRect.Height, next.BoundingRect.Y + next.BoundingRect.Height);
        merged[merged.Count - 1] = new ThaiWord {
          Text = last.Text + next.Text,
          BoundingRect = new ThaiRect { X = left, Y = top, Width = right - left, Height = bottom - top }
        };
      } else { merged.Add(next); }
    }
    return merged;
  }

  /// <summary>
  /// Words are separated by single spaces, and an empty list yields an empty string.
  /// </summary>
  static string Join(List<string> words, List<ThaiWord> boxes) {
    var sb = new StringBuilder();
    foreach (var w in words) { if (sb.Length > 0) { sb.Append(' '); } sb.Append(w); }
    return sb.ToString();
  }

  /// <summary>
  /// Copies bytes up to the zero terminator and decodes them as UTF-8; a null pointer gives an
  /// empty string. The caller must free the engine's buffer.
  /// </summary>
  static string Utf8(IntPtr p) { if (p == IntPtr.Zero) { return ""; } int n = 0; while (Marshal.ReadByte(p, n) != 0) { n++; } byte[] b = new byte[n]; Marshal.Copy(p, b, 0, n); return Encoding.UTF8.GetString(b); }

  /// <summary>
  /// Returns a result with no lines if the engine is not ready, the picture is null, recognition
  /// fails, or anything throws during the walk.
  /// </summary>
  public static ThaiResult Read(Bitmap picture) {
    var result = new ThaiResult { Lines = new ThaiLine[0] };
    if (!Ready || picture == null) { return result; }
    // Crops shorter than 70 px are doubled in both directions, so 300x40 becomes 600x80.
    int factor = picture.Height < 70 ? 2 : 1;
    int w = picture.Width * factor, h = picture.Height * factor;
    // One byte per pixel with no row padding, which is why w is passed as both width and bytes per
    // line.
    var buf = new byte[w * h];
    using (var scaled = new Bitmap(w, h, PixelFormat.Format32bppArgb)) {
      using (var g = Graphics.FromImage(scaled)) {
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
        g.DrawImage(picture, new Rectangle(0, 0, w, h));
      }
      var data = scaled.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
      try {
        var row = new byte[data.Stride]; long total = 0;
        for (int y = 0; y < h; y++) {
          Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, data.Stride);
          // In memory the channels are ordered blue, green, red, alpha, and alpha is ignored. The
          // weights 77+151+28 sum to 256, so the shift by 8 keeps each value within 0..255.
          for (int x = 0; x < w; x++) { int i = x * 4; byte b = (byte) ((row[i + 2] * 77 + row[i + 1] * 151 + row[i] * 28) >> 8); buf[y * w + x] = b; total += b; }
        }
        // A mean below 90 means the image is mostly dark, so every pixel is inverted to give dark
        // text on a light ground.
        if ((double) total / (w * h) < 90) { for (int i = 0; i < buf.Length; i++) { buf[i] = (byte) (255 - buf[i]); } }
      } finally { scaled.UnlockBits(data); }
    }
    // The buffer is pinned so its address stays fixed while the engine reads it; every exit path
    // frees the handle.
    var pinned = GCHandle.Alloc(buf, GCHandleType.Pinned);
    lock (gate) {
      // Unload may have run between the first readiness check and taking the lock, so readiness is
      // checked again here.
      if (!Ready) { pinned.Free(); return result; }
      IntPtr it = IntPtr.Zero;
      try {
        setImage(api, pinned.AddrOfPinnedObject(), w, h, 1, w);
        setResolution(api, 150);
        // These early returns still pass through finally, which deletes the iterator, clears the
        // engine and unpins the buffer.
        if (recognize(api, IntPtr.Zero) != 0) { return result; }
        it = getIterator(api);
        if (it == IntPtr.Zero) { return result; }
        // pageIt comes from it and is never deleted on its own; only it is deleted in finally.
        IntPtr pageIt = pageIterator(it);
        var lines = new List<ThaiLine>();
        var words = new List<ThaiWord>();
        var collected = new List<string>();
        do {
          IntPtr text = utf8(it, 3);
          string tok = Utf8(text).Trim();
          if (text != IntPtr.Zero) { deleteText(text); }
          int left, top, right, bottom;
          if (tok.Length > 0 && box(pageIt, 3, out left, out top, out right, out bottom) != 0) {
            words.Add(new ThaiWord { Text = tok,
              BoundingRect = new ThaiRect { X = left / (double) factor, Y = top / (double) factor, Width = (right - left) / (double) factor, Height = (bottom - top) / (double) factor } });
            collected.Add(tok);
          }
          // When the iterator is at the final level-3 element of a level-2 element, the gathered
          // words are merged and stored as one line, then the buffers are reset for the next line.
          if (final(pageIt, 2, 3) != 0) {
            if (words.Count > 0) {
              words = MergeClose(words);
              collected = new List<string>(); foreach (var word in words) { collected.Add(word.Text); }
              lines.Add(new ThaiLine { Text = Join(collected, words), Words = words.ToArray() });
            }
            words = new List<ThaiWord>(); collected = new List<string>();
          }
        } while (next(pageIt, 3) != 0);
        // Words still gathered when iteration stops, without a final-element signal, become one
        // last line.
        if (words.Count > 0) {
          words = MergeClose(words);
          collected = new List<string>(); foreach (var word in words) { collected.Add(word.Text); }
          lines.Add(new ThaiLine { Text = Join(collected, words), Words = words.ToArray() });
        }
        var kept = new List<ThaiLine>();
        foreach (var l in lines) {
          // Removes times such as 14:05 or 1:02:03 and ranges such as 9:00 / 17:30, so "สวัสดี
          // 14:05" becomes "สวัสดี".
          string s = Regex.Replace(l.Text, @"\s*\d{1,2}:\d{2}(?::\d{2})?(?:\s*/\s*\d{1,2}:\d{2}(?::\d{2})?)?", " ");
          // Guillemet runs are removed anywhere, but ">>" runs only when they stand alone after
          // whitespace.
          s = Regex.Replace(s, @"[»›«‹]+|(?<=\s)>>+(?=\s|$)", " ").Trim();
          s = Regex.Replace(s, @"\s{2,}", " ");
          // Lines left with no Thai or Latin letter, such as bare digits, are dropped. Only Text
          // is cleaned; Words keeps every recognised token.
          if (s.Length > 0 && Regex.IsMatch(s, @"[\u0E00-\u0E7FA-Za-z]")) { l.Text = s; kept.Add(l); }
        }
        // With at least two lines, a line's height is its tallest word. Lines below 45% of the
        // tallest line are dropped, so with a tallest line of 40 a line of 15 is removed and a
        // line of 20 is kept.
        if (kept.Count >= 2) {
          double target = 0; foreach (var l in kept) { double h2 = 0; foreach (var word in l.Words) { h2 = Math.Max(h2, word.BoundingRect.Height); } if (h2 > target) { target = h2; } }
          var big = new List<ThaiLine>();
          foreach (var l in kept) { double h2 = 0; foreach (var word in l.Words) { h2 = Math.Max(h2, word.BoundingRect.Height); } if (h2 >= 0.45 * target) { big.Add(l); } }
          if (big.Count > 0) { kept = big; }
        }
        result.Lines = kept.ToArray();
      } catch { }
      finally {
        if (it != IntPtr.Zero) { deleteIterator(it); }
        // Clearing releases the image and results so the next Read starts fresh; failures here are
        // ignored.
        try { clear(api); } catch { }
        pinned.Free();
      }
    }
    return result;
  }
}
