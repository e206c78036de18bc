/*
 * Tells whether OCR text is operating-system clutter. Each public check first reduces the text to
 * lowercase letters with Key. IsWatermark compares that key with each spelling in marks by edit
 * distance, against the whole mark and against any stretch of it. IsSystemUi looks for the system
 * entries as plain substrings, and IsJunk accepts either.
 */
using System;
using System.Text;

/*
 * The noise gate. Decides that a string belongs to the operating system
 * rather than to the content: the activation watermark it draws over the
 * screen, or one of its own interface labels.
 */
public static class Noise {
    // The watermark, whole and in its parts.
    private static readonly string[] marks = { "activatewindows", "gotosettingstoactivatewindows", "gotosettingstoactivate" };

    // Matched as substrings rather than fuzzily.
    private static readonly string[] system = {
        "windowsupdate", "windowsinsider", "insiderprogram", "pintotaskbar",
        "unpinfromtaskbar", "pintostart", "taskmanager", "fileexplorer",
        "controlpanel", "windowssecurity", "windowsdefender", "activatewindows",
        "gotosettings", "systemsettings", "recyclebin"
    };

    // Strips the spaces an OCR pass inserts in the middle of a word. Letters
    // are all that the tables compare.
    private static string Key(string s)
    {
        var b = new StringBuilder();
        // Digits, spaces and punctuation are dropped, so "Activate  Win-dows" becomes
        // "activatewindows".
        foreach (var c in s) if (char.IsLetter(c)) b.Append(char.ToLowerInvariant(c));
        return b.ToString();
    }

    // Edit distance. With anywhere set, a may match any stretch of b.
    private static int Dist(string a, string b, bool anywhere)
    {
        var prev = new int[b.Length + 1];
        var cur = new int[b.Length + 1];
        // With anywhere, row zero is all zeros, so a match may start at any column of b for free;
        // the minimum over the last row lets it end anywhere too.
        for (int j = 0; j <= b.Length; j++) prev[j] = anywhere ? 0 : j;
        for (int i = 1; i <= a.Length; i++)
        {
            cur[0] = i;
            for (int j = 1; j <= b.Length; j++)
            {
                int c = a[i - 1] == b[j - 1] ? 0 : 1;
                cur[j] = Math.Min(Math.Min(prev[j] + 1, cur[j - 1] + 1), prev[j - 1] + c);
            }
            // The swap leaves the newest row in prev, which the code after the loop reads.
            var t = prev; prev = cur; cur = t;
        }
        if (!anywhere) return prev[b.Length];
        int best = int.MaxValue;
        for (int j = 0; j <= b.Length; j++) if (prev[j] < best) best = prev[j];
        return best;
    }

    public static bool IsSystemUi(string text)
    {
        string k = Key(text ?? "");
        // The shortest system entry has 10 letters, so this check only makes shorter keys return
        // early.
        if (k.Length < 8) return false;
        foreach (var w in system) if (k.Contains(w)) return true;
        return false;
    }

    public static bool IsJunk(string text)
    {
        return IsWatermark(text) || IsSystemUi(text);
    }

    public static bool IsWatermark(string text)
    {
        string k = Key(text ?? "");
        if (k.Length < 4 || k.Length > 60) return false;
        foreach (var m in marks)
        {
            // Two tests: similarity to the whole mark, and a close match to some stretch of it.
            int d = Dist(k, m, false);
            // For example, "activatewindow" (14 letters) against "activatewindows" (15) has d = 1,
            // and 1 - 1/15 ≈ 0.93 passes.
            if (k.Length >= 6 && 1.0 - (double)d / Math.Max(k.Length, m.Length) >= 0.60) return true;
            // A 10-letter key may differ from some stretch of a mark by up to 3 edits.
            if (k.Length >= 9 && Dist(k, m, true) <= k.Length * 0.30) return true;
        }
        // Short fragments of the watermark count only from a fixed list.
        if (k.Length >= 4 && k.Length < 6 && marks[1].Contains(k)) return k == "vate" || k == "ivate" || k == "wind" || k == "indow" || k == "dows" || k == "ndows";
        return false;
    }
}
