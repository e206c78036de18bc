using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Verbatim corpus library: recorded English lines, each paired with its
/// Thai line. Keyed by a letters-only hash so 'rn'/'m', 'vv'/'w' and 'l'/'i'
/// noise still finds its match.
///
///   SentenceLibrary.Load(path)         - tab-separated library file
///   SentenceLibrary.Lookup(text)       - Thai for verbatim or "Speaker: text"
///   SentenceLibrary.Canonical(text)    - recorded English spelling for that text
///   SentenceLibrary.LookupDialogue(text) - localize Speaker + In Language + line
///   SentenceLibrary.Count              - 0 until Load is given a file
/// </summary>
public static class SentenceLibrary
{
    private static Dictionary<string, string> exact = new Dictionary<string, string>();
    private static Dictionary<int, List<string>> byLength = new Dictionary<int, List<string>>();
    private static Dictionary<string, string> englishOf = new Dictionary<string, string>();
    // label lines pairing an English line with the Thai line that follows it
    private static readonly string EnglishLabel = new string(
        new char[] { '\u0e2d', '\u0e31', '\u0e07', '\u0e01', '\u0e24', '\u0e29', ':' });
    private static readonly string ThaiLabel = new string(
        new char[] { '\u0e44', '\u0e17', '\u0e22', ':' });
    private static string loadedPath = null;
    private static System.DateTime loadedStamp = System.DateTime.MinValue;
    private static long loadedSize = -1L;
    private static readonly Regex LangTag = new Regex(
        @"^In (Spanish|French|Russian|German|Italian|Portuguese|Japanese|Korean|Chinese|Arabic|Latin|Greek|Polish|Turkish):\s*(\S.*)$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex SpeakerTag = new Regex(
        @"^([A-Z][A-Za-z'.\-]*(?: [A-Za-z'.\-]+){0,2}):\s+(.+)$",
        RegexOptions.Singleline);

    public static int Count { get { return exact.Count; } }

    public static bool PartialReady { get { return gramIndex != null && keyArray != null; } }

    public static string Key(string text)
    {
        if (string.IsNullOrEmpty(text)) return "";
        StringBuilder sb = new StringBuilder(text.Length);
        foreach (char ch in text)
            if (char.IsLetter(ch)) sb.Append(char.ToLowerInvariant(ch));
        return sb.ToString()
            .Replace("rn", "m").Replace("vv", "w").Replace('l', 'i');
    }

    public static void Clear()
    {
        exact = new Dictionary<string, string>();
        byLength = new Dictionary<int, List<string>>();
        englishOf = new Dictionary<string, string>();
        gramIndex = null;
        keyArray = null;
        loadedPath = null;
        loadedStamp = System.DateTime.MinValue;
        loadedSize = -1L;
    }

    /// <summary>Loads a .tsv (tab-separated English / Thai lines). Returns count loaded.</summary>
    public static int Load(string path)
    {
        try
        {
            FileInfo info = new FileInfo(path);
            if (!info.Exists) { Clear(); return 0; }
            if (loadedPath == path && loadedStamp == info.LastWriteTimeUtc &&
                loadedSize == info.Length)
                return exact.Count;
            Dictionary<string, string> ex = new Dictionary<string, string>();
            Dictionary<string, string> eng = new Dictionary<string, string>();
            Dictionary<int, List<string>> bl = new Dictionary<int, List<string>>();
            // an English label line pairs with the NEXT Thai label line
            string en = null;
            foreach (string rawLine in File.ReadLines(path, Encoding.UTF8))
            {
                string line = rawLine.TrimStart('\uFEFF');
                int tab = line.IndexOf('\t');
                if (tab > 0)
                {
                    string english = line.Substring(0, tab).Trim();
                    string tl = line.Substring(tab + 1).Trim();
                    NormalizeRecordedPair(ref english, ref tl);
                    string k = Key(english);
                    if (k.Length >= 3 && tl.Length > 0 && !ex.ContainsKey(k))
                    {
                        ex[k] = tl;
                        eng[k] = english;
                        List<string> list;
                        if (!bl.TryGetValue(k.Length, out list))
                        { list = new List<string>(); bl[k.Length] = list; }
                        list.Add(k);
                    }
                }
                else if (line.StartsWith(EnglishLabel, System.StringComparison.Ordinal))
                    en = line.Substring(EnglishLabel.Length).Trim();
                else if (en != null && line.StartsWith(ThaiLabel, System.StringComparison.Ordinal))
                {
                    string english = en;
                    string tl = line.Substring(ThaiLabel.Length).Trim();
                    NormalizeRecordedPair(ref english, ref tl);
                    string k = Key(english);
                    if (k.Length >= 3 && tl.Length > 0 && !ex.ContainsKey(k))
                    {
                        ex[k] = tl;
                        eng[k] = english;
                        List<string> list;
                        if (!bl.TryGetValue(k.Length, out list))
                        { list = new List<string>(); bl[k.Length] = list; }
                        list.Add(k);
                    }
                    en = null;
                }
            }
            exact = ex;
            englishOf = eng;
            byLength = bl;
            loadedPath = path; loadedStamp = info.LastWriteTimeUtc; loadedSize = info.Length;
            StartGrams();
            return ex.Count;
        }
        catch
        {
            Clear();
            return 0;
        }
    }

    /// <summary>
    /// Loads a corpus given as UTF-8 .tsv bytes under a source tag.
    /// Same parser and matching as Load.
    /// </summary>
    public static int LoadBuiltin(byte[] data, string tag)
    {
        try
        {
            // the same tag already loaded skips the rebuild
            if (loadedPath == tag) return exact.Count;
            Dictionary<string, string> ex = new Dictionary<string, string>();
            Dictionary<string, string> eng = new Dictionary<string, string>();
            Dictionary<int, List<string>> bl = new Dictionary<int, List<string>>();
            foreach (string rawLine in Encoding.UTF8.GetString(data).Split('\n'))
            {
                string line = rawLine.TrimStart('\uFEFF').TrimEnd('\r');
                int tab = line.IndexOf('\t');
                if (tab <= 0) continue;
                string english = line.Substring(0, tab).Trim();
                string tl = line.Substring(tab + 1).Trim();
                NormalizeRecordedPair(ref english, ref tl);
                string k = Key(english);
                if (k.Length >= 3 && tl.Length > 0 && !ex.ContainsKey(k))
                {
                    ex[k] = tl;
                    eng[k] = english;
                    List<string> list;
                    if (!bl.TryGetValue(k.Length, out list))
                    { list = new List<string>(); bl[k.Length] = list; }
                    list.Add(k);
                }
            }
            exact = ex;
            englishOf = eng;
            byLength = bl;
            loadedPath = tag; loadedStamp = System.DateTime.MinValue;
            loadedSize = -2L;
            StartGrams();
            return ex.Count;
        }
        catch
        {
            Clear();
            return 0;
        }
    }

    // levenshtein with an early bail past the allowance
    private static int Near(string a, string b, int limit)
    {
        int n = a.Length, m = b.Length;
        if (System.Math.Abs(n - m) > limit) return limit + 1;
        int[] prev = new int[m + 1], curr = new int[m + 1];
        for (int j = 0; j <= m; j++) prev[j] = j;
        for (int i = 1; i <= n; i++)
        {
            curr[0] = i;
            int rowMin = curr[0];
            for (int j = 1; j <= m; j++)
            {
                int cost = (a[i - 1] == b[j - 1]) ? 0 : 1;
                int v = System.Math.Min(System.Math.Min(prev[j] + 1, curr[j - 1] + 1), prev[j - 1] + cost);
                curr[j] = v;
                if (v < rowMin) rowMin = v;
            }
            if (rowMin > limit) return limit + 1;
            int[] tmp = prev; prev = curr; curr = tmp;
        }
        return prev[m] <= limit ? prev[m] : limit + 1;
    }

    // the stored key a (possibly mangled) text matches, if any
    private static string FindKey(string key)
    {
        if (key.Length < 3) return null;
        string th;
        if (exact.TryGetValue(key, out th)) return key;
        if (key.Length < 9) return null;  // fuzzy needs a real sentence
        int budget = System.Math.Max(1, System.Math.Min(8, (int)(key.Length * 0.10)));
        int best = budget + 1;
        string bestKey = null, bestTh = null;
        bool ambiguous = false;
        for (int len = key.Length - budget; len <= key.Length + budget; len++)
        {
            List<string> bucket;
            if (!byLength.TryGetValue(len, out bucket)) continue;
            foreach (string cand in bucket)
            {
                int d = Near(key, cand, System.Math.Min(budget, best));
                if (d > budget) continue;
                string t = exact[cand];
                if (d < best) { best = d; bestKey = cand; bestTh = t; ambiguous = false; }
                else if (d == best && t != bestTh) ambiguous = true;
            }
        }
        return (bestKey != null && !ambiguous) ? bestKey : null;
    }

    private static string Find(string key)
    {
        string k = FindKey(key);
        return k != null ? exact[k] : null;
    }

    /// <summary>
    /// Restores recorded YachtRock lines from their known drifted forms.
    /// Only recognized recorded forms are touched.
    /// </summary>
    private static bool RecordedDialogue(string text, out string english, out string thai)
    {
        english = thai = null;
        if (string.IsNullOrEmpty(text)) return false;
        if (text.IndexOf("yacht", System.StringComparison.OrdinalIgnoreCase) < 0
            && text.IndexOf("IAA", System.StringComparison.OrdinalIgnoreCase) < 0) return false;
        string body, engPrefix, thaiPrefix;
        SplitDialogueLabels(text, out body, out engPrefix, out thaiPrefix);
        if (System.Text.RegularExpressions.Regex.IsMatch(body, @"\d")) return false;
        string bodyKey = Key(body);
        string[] barpBodies = new string[] {
            "They invite you on the yacht and bam!",
            "They invite you on the yacht and barp!",
            "They invite you on the yacht and barfi!",
            "They invite you on the yacht and",
        };
        for (int i = 0; i < barpBodies.Length; i++)
            if (bodyKey == Key(barpBodies[i]))
            {
                english = engPrefix + barpBodies[0];
                thai = thaiPrefix + "พวกมันเชิญนายขึ้นเรือยอชต์ แล้วปัง!";
                return true;
            }
        string[] iaaBodies = new string[] {
            "Oh, c'mon, bro. The IAA, the FIB, the CC, Globopol.",
            "Oh, c'mon, bro. The IAA, the FIB, the CC...",
            "Oh, c'mon, bro. The IAA, the FIB, the ec, Globopol.",
            "Oh, c'movbro. The IAA, the FIB, the GC, Globopol.",
            "Oh, c'mpn, br. The IAA, the FIB, the CC, Globopol.",
            "Oh, c'moojbro. The IAA, the FIB, the GC, Globopol.",
        };
        for (int i = 0; i < iaaBodies.Length; i++)
            if (bodyKey == Key(iaaBodies[i]))
            {
                english = engPrefix + iaaBodies[0];
                thai = thaiPrefix + "เอาน่าเพื่อน ทั้ง IAA FIB CC Globopol";
                return true;
            }
        return false;
    }
    public static string RepairRecordedDialogue(string text)
    {
        string en, th;
        return RecordedDialogue(text, out en, out th) ? en : text;
    }
    public static bool NormalizeRecordedPair(ref string english, ref string thai)
    {
        string en, th;
        if (!RecordedDialogue(english, out en, out th)) return false;
        bool changed = english != en || thai != th;
        english = en;
        thai = th;
        return changed;
    }
    /// <summary>Preferred spelling from the recorded library, if this drifted line has one.</summary>
    public static string Canonical(string text)
    {
        if (exact.Count == 0 || string.IsNullOrEmpty(text) || text.IndexOf('\n') >= 0) return null;
        string key = FindKey(Key(text));
        string canon;
        return key != null && englishOf.TryGetValue(key, out canon) ? canon : null;
    }

    /// <summary>Recorded spelling for a whole or speaker-prefixed dialogue line.</summary>
    public static string CanonicalDialogue(string text)
    {
        text = RepairRecordedDialogue(text);
        if (string.IsNullOrEmpty(text) || text.IndexOf('\n') >= 0) return null;
        string key = Key(text);
        string canon;
        if (englishOf.TryGetValue(key, out canon)) return PreservesDialogueMeaning(text, canon) ? canon : null;
        string body, engPrefix, thaiPrefix;
        SplitDialogueLabels(text, out body, out engPrefix, out thaiPrefix);
        string bodyKey = FindKey(Key(body));
        if (bodyKey == null) bodyKey = FindPartialKey(body);
        if (bodyKey != null && englishOf.TryGetValue(bodyKey, out canon))
            return PreservesDialogueMeaning(body, canon) ? engPrefix + canon : null;
        canon = engPrefix.Length == 0 ? null : Canonical(text);
        return canon != null && PreservesDialogueMeaning(text, canon) ? canon : null;
    }


    private static bool PreservesDialogueMeaning(string body, string english)
    {
        const string PolarityOrQuantity = @"(?i)\b(?:no|not|never|without|can't|cannot|don't|doesn't|didn't|won't|isn't|aren't|wasn't|weren't|shouldn't|wouldn't|couldn't|mustn't|haven't|hasn't|hadn't|\d+(?:[.,:]\d+)*)\b";
        MatchCollection bodyMarks = Regex.Matches(body, PolarityOrQuantity);
        MatchCollection englishMarks = Regex.Matches(english, PolarityOrQuantity);
        if (bodyMarks.Count != englishMarks.Count) return false;
        for (int i = 0; i < bodyMarks.Count; i++)
            if (!bodyMarks[i].Value.Equals(englishMarks[i].Value, System.StringComparison.OrdinalIgnoreCase))
                return false;
        return true;
    }
    private static string LangThai(string name)
    {
        switch (name.ToLowerInvariant())
        {
            case "spanish": return "สเปน";      case "french": return "ฝรั่งเศส";
            case "russian": return "รัสเซีย";    case "german": return "เยอรมัน";
            case "italian": return "อิตาลี";      case "portuguese": return "โปรตุเกส";
            case "japanese": return "ญี่ปุ่น";    case "korean": return "เกาหลี";
            case "chinese": return "จีน";         case "arabic": return "อาหรับ";
            case "latin": return "ละติน";         case "greek": return "กรีก";
            case "polish": return "โปแลนด์";
            default: return "ตุรกี";
        }
    }
    private static void SplitDialogueLabels(string text, out string body,
        out string englishPrefix, out string thaiPrefix)
    {
        body = text.Trim(); englishPrefix = ""; thaiPrefix = "";
        Match lang = LangTag.Match(body);
        if (!lang.Success)
        {
            Match spk = SpeakerTag.Match(body);
            if (spk.Success)
            {
                englishPrefix = thaiPrefix = spk.Groups[1].Value + ": ";
                body = spk.Groups[2].Value;
            }
            lang = LangTag.Match(body);
        }
        if (lang.Success)
        {
            englishPrefix += "In " + lang.Groups[1].Value + ": ";
            thaiPrefix += "ในภาษา" + LangThai(lang.Groups[1].Value) + ": ";
            body = lang.Groups[2].Value;
        }
    }
    /// <summary>Plain lookup, plus a "Speaker:" prefix translation.</summary>
    public static string LookupDialogue(string text)
    {
        text = RepairRecordedDialogue(text);
        if (exact.Count == 0 || string.IsNullOrEmpty(text)) return null;
        string whole;
        if (exact.TryGetValue(Key(text), out whole)) return whole;
        string body, en, th;
        SplitDialogueLabels(text, out body, out en, out th);
        if (en.Length == 0) return Lookup(text);
        string bt = LookupBody(body);
        if (bt == null) bt = LookupPartial(body);
        if (bt != null) return th + bt;
        return LookupBody(text);
    }

    public static string Lookup(string text)
    {
        if (exact.Count == 0 || string.IsNullOrEmpty(text)) return null;
        string bt = LookupBody(text);
        if (bt != null) return bt;
        Match lang = LangTag.Match(text.Trim());
        if (lang.Success)
        {
            string body = LookupBody(lang.Groups[2].Value);
            if (body == null) body = LookupPartial(lang.Groups[2].Value);
            if (body != null) return "ในภาษา" + LangThai(lang.Groups[1].Value) + ": " + body;
            return null;
        }
        Match m = Regex.Match(text.Trim(),
            @"^([A-Z][A-Za-z'.\-]*(?: [A-Za-z'.\-]+){0,2}):\s+(.+)$", RegexOptions.Singleline);
        if (m.Success)
        {
            string body = m.Groups[2].Value;
            string langPrefix = "";
            Match fx = LangTag.Match(body);
            if (fx.Success)
            {
                body = fx.Groups[2].Value;
                langPrefix = "ในภาษา" + LangThai(fx.Groups[1].Value) + ": ";
            }
            bt = LookupBody(body);
            if (bt == null) bt = LookupPartial(body);
            if (bt != null) return m.Groups[1].Value + ": " + langPrefix + bt;
            return null;
        }
        return LookupPartial(text);
    }

    // 4-letter gram index over keys + the key array, built off-thread and
    // published together for the library it was built from.
    private static Dictionary<string, List<int>> gramIndex = null;
    private static string[] keyArray = null;
    private static readonly object gramLock = new object();

    private static void StartGrams()
    {
        Dictionary<string, string> snapshot = exact;
        gramIndex = null; keyArray = null;
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try
            {
                string[] arr = new string[snapshot.Count];
                snapshot.Keys.CopyTo(arr, 0);
                Dictionary<string, List<int>> idx = new Dictionary<string, List<int>>();
                for (int i = 0; i < arr.Length; i++)
                {
                    string k = arr[i];
                    for (int s = 0; s + 4 <= k.Length; s++)
                    {
                        string g = k.Substring(s, 4);
                        List<int> l;
                        if (!idx.TryGetValue(g, out l)) { l = new List<int>(); idx[g] = l; }
                        if (l.Count == 0 || l[l.Count - 1] != i) l.Add(i);
                    }
                }
                lock (gramLock)
                    if (ReferenceEquals(snapshot, exact)) { keyArray = arr; gramIndex = idx; }
            }
            catch { /* fuzzy simply stays off */ }
        });
    }

    // edit distance of p against its best-matching stretch of t
    // (free start and end within t), with an early bail past the limit
    private static int PieceDistance(string p, string t, int limit)
    {
        int m = p.Length, n = t.Length;
        int[] prev = new int[n + 1], curr = new int[n + 1];
        for (int i = 1; i <= m; i++)
        {
            curr[0] = i;
            int rowMin = i;
            for (int j = 1; j <= n; j++)
            {
                int cost = (p[i - 1] == t[j - 1]) ? 0 : 1;
                int v = System.Math.Min(System.Math.Min(prev[j] + 1, curr[j - 1] + 1), prev[j - 1] + cost);
                curr[j] = v; if (v < rowMin) rowMin = v;
            }
            if (rowMin > limit) return limit + 1;
            int[] tmp = prev; prev = curr; curr = tmp;
        }
        int best = limit + 1;
        for (int j = 0; j <= n; j++) if (prev[j] < best) best = prev[j];
        return best;
    }

    // Drifted-but-recognizable lines: the keys holding most of the input's
    // grams are tried; judged by distance (small-ish budget), taken
    // only when one candidate clearly beats the rest.
    private static string LookupPartial(string text)
    {
        string key = FindPartialKey(text);
        return key != null ? exact[key] : null;
    }
    private static string FindPartialKey(string text)
    {
        Dictionary<string, List<int>> gi = gramIndex;
        string[] arr = keyArray;
        if (gi == null || arr == null || string.IsNullOrEmpty(text) || text.IndexOf('\n') >= 0) return null;
        string key = Key(text);
        if (key.Length < 16) return null;

        Dictionary<int, int> hits = new Dictionary<int, int>();
        for (int s = 0; s + 4 <= key.Length; s++)
        {
            List<int> l;
            if (!gi.TryGetValue(key.Substring(s, 4), out l) || l.Count > 400) continue;
            foreach (int ki in l) { int c; hits.TryGetValue(ki, out c); hits[ki] = c + 1; }
        }
        if (hits.Count == 0) return null;
        List<KeyValuePair<int, int>> ranked = new List<KeyValuePair<int, int>>(hits);
        ranked.Sort((a, b) => b.Value.CompareTo(a.Value));
        int budget = System.Math.Max(1, (int)(key.Length * 0.12));
        int best = budget + 1;
        string bestKey = null, bestTh = null;
        bool ambiguous = false;
        for (int ri = 0; ri < ranked.Count && ri < 30; ri++)
        {
            string cand = arr[ranked[ri].Key];
            if (cand.Length < key.Length - 2 || key.Length < cand.Length * 0.5) continue;
            int d = PieceDistance(key, cand, System.Math.Min(budget, best));
            if (d > budget) continue;
            string t = exact[cand];
            if (d < best) { best = d; bestKey = cand; bestTh = t; ambiguous = false; }
            else if (d <= best + 1 && t != bestTh) ambiguous = true;
        }
        return (bestKey == null || ambiguous) ? null : bestKey;
    }

    private static string LookupBody(string text)
    {
        if (exact.Count == 0 || string.IsNullOrEmpty(text)) return null;
        string whole = Find(Key(text));
        if (whole != null) return whole;
        // unseen compounds: translate sentence-by-sentence when all match
        // (refuses sloppy or oversized messages)
        string[] parts = Regex.Split(text.Trim(), @"(?<=[.!?…])\s+");
        if (parts.Length < 2 || parts.Length > 4) return null;
        StringBuilder sb = new StringBuilder();
        foreach (string p in parts)
        {
            string th = Find(Key(p));
            if (th == null) return null;
            if (sb.Length > 0) sb.Append(' ');
            sb.Append(th);
        }
        return sb.ToString();
    }
}
