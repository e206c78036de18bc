using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;

// The lexicon gate and the repair for the "speech" of a comic-book panel.
public static class ComicLexicon
{
    // One spell checker per thread, created there.
    //
    // The checker is an apartment-threaded COM object, so each worker thread has
    // to hold its own. [ThreadStatic] gives each thread its own cell, and Checker
    // creates the checker in that thread - so nothing is shared.
    [ThreadStatic] private static ComicSpellChecker checker; // per thread
    [ThreadStatic] private static bool tried;        // per thread
    [ThreadStatic] private static Dictionary<string, bool> cache;
    private static ComicSpellChecker Checker()
    {
        // tried is never reset, so a thread whose creation failed keeps getting null. On that
        // thread Valid, Repair and the scoring methods fall back to their no-checker answers.
        if (!tried)
        {
            // Record that we tried, so a failed creation is not repeated for every word.
            tried = true;
            try
            {
                Type type = Type.GetTypeFromCLSID(new Guid("7AB36653-1796-484B-BDFA-E74F1DB7C1DC"));
                object factoryObject = Activator.CreateInstance(type);
                try
                {
                    ComicSpellFactory factory = (ComicSpellFactory)factoryObject;
                    // The factory is released straight away. The checker it produced is kept for
                    // the life of the thread.
                    factory.Create("en-US", out checker);
                }
                finally
                {
                    Marshal.ReleaseComObject(factoryObject);
                }
            }
            catch
            {
            }
        }
        return checker;
    }
    public static bool Valid(string word)
    {
        if (!Regex.IsMatch(word, "^[A-Za-z]+$"))
        {
            return false;
        }
        if (Checker() == null)
        {
            return false;
        }
        // Cached per word (case-insensitive); the repair searches ask the same words
        // many times. The dictionary is consulted only through this one method, so
        // caching cannot change any answer.
        if (cache == null) cache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        bool hit;
        if (cache.TryGetValue(word, out hit)) return hit;
        ComicSpellErrors errors = null;
        object error = null;
        try
        {
            checker.Check(word.ToLowerInvariant(), out errors);
            // The contract is Next(out error) = S_OK plus an error: S_FALSE means the
            // enumeration is empty, and leaves error null - which is a valid word, not
            // an error. Test both.
            hit = errors.Next(out error) != 0 || error == null;
        }
        catch
        {
            // A failed check answers false and is not cached, so the same word is checked again
            // next time.
            return false;
        }
        finally
        {
            if (error != null)
            {
                Marshal.ReleaseComObject(error);
            }
            if (errors != null)
            {
                Marshal.ReleaseComObject(errors);
            }
        }
        // Bounded, so a long batch does not grow without end. Clearing is safe: an
        // evicted word is asked again and answers the same.
        if (cache.Count > 4096) cache.Clear();
        cache[word] = hit;
        return hit;
    }
    // Up to twelve spelling suggestions for a word.
    public static string[] Suggestions(string word)
    {
        List<string> found = new List<string>();
        if (Checker() == null)
        {
            return found.ToArray();
        }
        IEnumString suggestions = null;
        // Next requires a pointer for the fetched count; four bytes hold the ULONG it writes. The
        // memory is freed in the finally block.
        IntPtr attempts = Marshal.AllocCoTaskMem(4);
        try
        {
            checker.Suggest(word.ToLowerInvariant(), out suggestions);
            string[] candidate = new string[1];
            // Suggestions are fetched one at a time and stop at twelve, or at the first non-S_OK
            // return.
            while (found.Count < 12 && suggestions.Next(1, candidate, attempts) == 0)
            {
                found.Add(candidate[0]);
            }
        }
        catch
        {
        }
        finally
        {
            if (suggestions != null)
            {
                Marshal.ReleaseComObject(suggestions);
            }
            Marshal.FreeCoTaskMem(attempts);
        }
        return found.ToArray();
    }
    // Letter pairs read also as larger shapes.
    private static readonly string[,] shapes = new string[,]
    {
        { "&", "G" },
        { "LI", "U" },
        { "I(", "K" },
        { "L(", "K" },
        { "U", "BL" },
        { "W", "BU" },
        { "P", "D" },
        { "G", "B" },
        { "L", "I" },
        { "|", "I" },
        { "E", "G" },
        { "R", "T" },
        { "?", "D" },
        { "P", "R" },
        { "R", "P" },
        { "O", "D" },
        { "C", "G" },
        { "N", "M" }
    };
    // The letter confusions already repaired are more likely, because the
    // commonest confusions repeat from panel to panel. Each one is counted when a
    // misread word was repaired into a word, and the counts are saved to StorePath.
    private static readonly Dictionary<string, int> learned = new Dictionary<string, int>();
    private static bool learnedLoaded;
    private static int learnedChanges;
    public static string StorePath;
    private static void LoadLearned()
    {
        if (learnedLoaded) return;
        learnedLoaded = true;
        try
        {
            if (StorePath != null && File.Exists(StorePath))
            {
                foreach (string line in File.ReadAllLines(StorePath))
                {
                    int split = line.IndexOf('=');
                    int value;
                    // A key must be at least three characters before the '=', as in "P>R". Shorter
                    // or unparsable lines are skipped without error.
                    if (split > 2 && Int32.TryParse(line.Substring(split + 1), out value))
                    {
                        learned[line.Substring(0, split).Trim().ToUpperInvariant()] = value;
                    }
                }
            }
        }
        catch
        {
        }
    }
    private static void SaveLearned()
    {
        try
        {
            if (StorePath == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in learned)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            lines.Sort();
            File.WriteAllLines(StorePath, lines.ToArray());
        }
        catch
        {
        }
    }
    /// <summary>
    /// The key uses the same "X&gt;Y" upper-case form that Learn writes, so the shape table's
    /// letters must stay in upper case to match.
    /// </summary>
    private static int Weight(string from, string to)
    {
        lock (learned)
        {
            LoadLearned();
            int association;
            return learned.TryGetValue(from + ">" + to, out association) ? association : 0;
        }
    }
    private static void Learn(string word, string fixedWord)
    {
        // Confusions are counted position by position, so only repairs that keep the length are
        // learned. A repair such as "LI" to "U" teaches nothing.
        if (word.Length != fixedWord.Length) return;
        lock (learned)
        {
            LoadLearned();
            bool changed = false;
            for (int i = 0; i < word.Length; i++)
            {
                char from = char.ToUpperInvariant(word[i]);
                char to = char.ToUpperInvariant(fixedWord[i]);
                // Only A-Z to A-Z substitutions are counted. Marks such as '|' or '?' never enter
                // the store.
                if (from == to || from < 'A' || from > 'Z' || to < 'A' || to > 'Z') continue;
                string key = from + ">" + to;
                int count;
                learned.TryGetValue(key, out count);
                learned[key] = count + 1;
                changed = true;
            }
            // The store is written on each of the first four changing calls, then on every fourth
            // after that. Counts learned since the last write are lost if the process ends first.
            if (changed && (learnedChanges++ < 4 || learnedChanges % 4 == 0))
            {
                SaveLearned();
            }
        }
    }
    private static string FixWordCore(string word)
    {
        // Words of one letter, over 24 letters, or holding a digit are returned unchanged, which
        // keeps the up-to-three-pass search bounded.
        if (word.Length < 2 || word.Length > 24 || Regex.IsMatch(word, "[0-9]"))
        {
            return word;
        }
        if (Valid(word))
        {
            return word;
        }
        // Letter-level repair: every arrangement of the word's letters that up to
        // three misreads can reach, ranked by whether a word comes out.
        HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, int> weights = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        List<string> frontier = new List<string>();
        frontier.Add(word.ToUpperInvariant());
        seen.Add(frontier[0]);
        weights[frontier[0]] = 0;
        for (int pass = 0; pass < 3; pass++)
        {
            List<string> next = new List<string>();
            Dictionary<string, int> found = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (string current in frontier)
            {
                for (int shape = 0; shape < shapes.GetLength(0); shape++)
                {
                    string from = shapes[shape, 0];
                    string to = shapes[shape, 1];
                    int search = 0;
                    int at;
                    while ((at = current.IndexOf(from, search, StringComparison.Ordinal)) >= 0)
                    {
                        search = at + 1;
                        string candidate = current.Substring(0, at) + to + current.Substring(at + from.Length);
                        // A candidate already reached by an earlier pass or shape is skipped, so
                        // its weight stays the first one it was given. A later, heavier route to
                        // the same word is ignored.
                        if (!seen.Add(candidate)) continue;
                        // Only single-letter confusions carry a learned weight, since Learn only
                        // ever records keys of the form "X>Y". A two-letter shape such as "LI" to
                        // "U" adds nothing, so a candidate reached only through such shapes keeps
                        // its parent's weight.
                        int evidence = weights[current] + (from.Length == 1 && to.Length == 1 ? Weight(from, to) : 0);
                        weights[candidate] = evidence;
                        if (Valid(candidate))
                        {
                            found[candidate] = evidence;
                        }
                        // The frontier holds at most 128 candidates per pass. Candidates past the
                        // cap are still checked for validity in this pass, but they are never
                        // expanded further.
                        if (next.Count < 128) next.Add(candidate);
                    }
                }
            }
            // The search stops at the first pass that yields any valid word. A one-misread answer
            // always beats any reading that needs two or three misreads, whatever their weights.
            if (found.Count == 1)
            {
                foreach (KeyValuePair<string, int> one in found)
                {
                    return one.Key;
                }
            }
            if (found.Count > 1)
            {
                // Several words are reachable: choose the one whose confusions have
                // been learned most often, and give no answer when none leads clearly,
                // because a guess is worse than the misread.
                string chosen = null;
                int best = -1;
                int second = -1;
                foreach (KeyValuePair<string, int> one in found)
                {
                    if (one.Value > best)
                    {
                        second = best;
                        best = one.Value;
                        chosen = one.Key;
                    }
                    else if (one.Value > second)
                    {
                        second = one.Value;
                    }
                }
                // Answer only when the leader has a weight of at least 3 and at least
                // twice that of the next-best.
                if (best < 3 || best < 2 * Math.Max(1, second)) return word;
                return chosen;
            }
            frontier = next;
            if (frontier.Count == 0)
            {
                break;
            }
        }
        return word;
    }
    // The repair memo: a word is asked again every time it appears, so a saved
    // answer is the same one the search gives.
    [ThreadStatic] private static Dictionary<string, string> repairs;
    private static string FixWord(string word)
    {
        if (repairs == null)
        {
            repairs = new Dictionary<string, string>(StringComparer.Ordinal);
        }
        string saved;
        if (repairs.TryGetValue(word, out saved))
        {
            return saved;
        }
        string fixedWord = FixWordCore(word);
        // Only an actual repair is learned. Because the memo returns early, each distinct word
        // teaches the store at most once while it stays in the memo.
        if (fixedWord != word)
        {
            Learn(word, fixedWord);
        }
        // Bounded, so a long batch does not grow without end.
        if (repairs.Count > 1024)
        {
            repairs.Clear();
        }
        repairs[word] = fixedWord;
        return fixedWord;
    }
    // The share of the words recognised that are words.
    public static double ValidShare(string text)
    {
        if (String.IsNullOrEmpty(text) || Checker() == null) return 0.0;
        int words = 0;
        int right = 0;
        // Words here may contain apostrophes. ValidCount and Score instead take only runs of
        // letters of minimum length, so the three measures are not interchangeable.
        foreach (Match match in Regex.Matches(text, "[A-Za-z][A-Za-z']*"))
        {
            string one = match.Value;
            words++;
            if (one.IndexOf('\'') >= 0)
            {
                // A word with an apostrophe is counted as right.
                right++;
                continue;
            }
            if (one.Length == 1)
            {
                // A single letter is a word only when it should be.
                if (one == "I" || one == "A" || one == "a") right++;
                continue;
            }
            if (Valid(one)) right++;
        }
        return words == 0 ? 0.0 : (double)right / words;
    }
    // How many of the words in a text are words, the same way the repair counts them.
    private static int ValidCount(string text)
    {
        int count = 0;
        foreach (Match match in Regex.Matches(text, "\\b[A-Za-z]{2,}\\b"))
        {
            if (Valid(match.Value))
            {
                count++;
            }
        }
        return count;
    }
    // An R the OCR drew as P is read back as R everywhere it occurs, not only where
    // it begins a word. The text is kept only when that reading holds more words
    // than the one that was there.
    private static string GlobalShape(string text)
    {
        if (text.IndexOf('P') < 0 && text.IndexOf('p') < 0) return text;
        string reading = text.Replace('P', 'R').Replace('p', 'r');
        int before = ValidCount(text);
        int after = ValidCount(reading);
        // More real words, or as many with no R in the text at all.
        if (after > before
            || (after == before && after > 0 && text.IndexOf('R') < 0 && text.IndexOf('r') < 0))
        {
            MatchCollection oldWords = Regex.Matches(text, "[A-Za-z]+");
            MatchCollection newWords = Regex.Matches(reading, "[A-Za-z]+");
            // Learning is done only when both readings split into the same number of words, so the
            // words pair up index by index.
            if (oldWords.Count == newWords.Count)
            {
                for (int k = 0; k < oldWords.Count; k++)
                {
                    if (oldWords[k].Value != newWords[k].Value
                        && !Valid(oldWords[k].Value) && Valid(newWords[k].Value))
                    {
                        Learn(oldWords[k].Value, newWords[k].Value);
                    }
                }
            }
            return reading;
        }
        return text;
    }
    public static string Repair(string text)
    {
        if (String.IsNullOrEmpty(text) || Checker() == null)
        {
            return text;
        }
        int letters = 0;
        int caps = 0;
        foreach (char one in text)
        {
            if (char.IsLetter(one))
            {
                letters++;
                if (char.IsUpper(one)) caps++;
            }
        }
        // This is the speech; it is mostly capitals.
        if (letters < 3 || caps < letters * 0.65)
        {
            return text;
        }
        // "é" is the G as the OCR draws it, so it is set back first.
        text = GlobalShape(text.Replace((char)0xE9, 'G').Replace((char)0xC9, 'G'));
        return Regex.Replace(
            text,
            // A trailing "?" is taken with the word only before a word that cannot
            // follow a question.
            "(?<!['’])(?![A-Za-z]*['’](?:T|S|LL|RE|VE|D|M)\\b)[A-Za-z&][A-Za-z&(|0-9]*(?:\\?(?=\\s+(?:THE|THAT|THIS|A|AN|MY|YOUR)\\b))?",
            m => FixWord(m.Value),
            RegexOptions.IgnoreCase);
    }
    // Speech printed in capitals is rewritten in natural case: known words go to
    // lower case, except short ones outside the common list; unknown words longer
    // than three letters, other than a few technical terms, become title case.
    public static string NaturalCase(string text)
    {
        if (String.IsNullOrEmpty(text) || Checker() == null)
        {
            return text;
        }
        int letters = 0;
        int caps = 0;
        foreach (char one in text)
        {
            if (char.IsLetter(one))
            {
                letters++;
                if (char.IsUpper(one)) caps++;
            }
        }
        // This is the speech; it is mostly capitals.
        if (letters < 12 || caps < letters * 0.75)
        {
            return text;
        }
        return Regex.Replace(
            text,
            "\\b[A-Z]{2,}\\b",
            m =>
            {
                string word = m.Value;
                if (!Valid(word))
                {
                    // Not a word: a longer one is taken as a name and written in
                    // title case; a short one is kept as an acronym.
                    if (word.Length > 3
                        && !Regex.IsMatch(word, "^(HTTP|HTTPS|HTML|JSON|CTRL|SHIFT|SPACE|ENTER|ESCAPE)$"))
                    {
                        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(word.ToLowerInvariant());
                    }
                    return word;
                }
                // A known word of up to three letters stays in capitals unless it is in the common
                // list, so short known words outside it are left as written.
                if (word.Length <= 3
                    && !Regex.IsMatch(word, "^(THE|AND|BUT|YOU|ARE|WAS|FOR|TO|IN|IS|IT|OF|ON|AS|AT|BY|MY|ME|WE|HE|SHE|HIS|HER|NOT|NOW|ALL|CAN|GET|OUT|OUR|WHO|WHY|HOW)$"))
                {
                    return word;
                }
                return word.ToLowerInvariant();
            });
    }
    // Whether mostly-capital text still looks misread: a letter next to a mark or
    // run of figures, or a capitalised or mixed-case word the lexicon does not know.
    public static bool Suspect(string text)
    {
        if (String.IsNullOrEmpty(text))
        {
            return false;
        }
        int letters = 0;
        int caps = 0;
        foreach (char one in text)
        {
            if (char.IsLetter(one))
            {
                letters++;
                if (char.IsUpper(one)) caps++;
            }
        }
        if (letters < 6 || caps < letters * 0.6)
        {
            return false;
        }
        // A letter abutting a slash, a hash or a run of figures is a mark the type
        // drew; a real speech does not carry one.
        if (Regex.IsMatch(text, "[A-Za-z][/#][A-Za-z0-9]|[A-Za-z][0-9]{2,}[A-Za-z]"))
        {
            return true;
        }
        foreach (Match match in Regex.Matches(text, "\\b(?:[A-Z][a-z]{2,}|[a-z]+[A-Z]+[A-Za-z]*)\\b"))
        {
            if (!Valid(match.Value))
            {
                return true;
            }
        }
        return false;
    }
    // A single score for how well a repaired text reads: each word of three
    // letters or more adds 2 when it is a word and costs 1 when it is not.
    public static int Score(string text)
    {
        int score = 0;
        // Score repairs the text before counting, so it depends on the checker and on the learned
        // store. It can change as repairs are learned.
        foreach (Match match in Regex.Matches(Repair(text), "\\b[A-Za-z]{3,}\\b"))
        {
            score += Valid(match.Value) ? 2 : -1;
        }
        return score;
    }
}
// The Windows spell checker, used only through the ComicLexicon class.

[ComImport, Guid("8E018A9D-2415-4677-BF08-794EA61F94BB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ComicSpellFactory
{
    void Languages(out IEnumString result);
    void Supported([MarshalAs(UnmanagedType.LPWStr)] string lang, [MarshalAs(UnmanagedType.Bool)] out bool value);
    void Create([MarshalAs(UnmanagedType.LPWStr)] string lang, out ComicSpellChecker result);
}
[ComImport, Guid("B6FD0B71-E2BC-4653-8D05-F197E412770B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ComicSpellChecker
{
    void Language([MarshalAs(UnmanagedType.LPWStr)] out string value);
    void Check([MarshalAs(UnmanagedType.LPWStr)] string text, out ComicSpellErrors result);
    void Suggest([MarshalAs(UnmanagedType.LPWStr)] string text, out IEnumString result);
}
[ComImport, Guid("803E3BD4-2828-4410-8290-418D1D73C762"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ComicSpellErrors
{
    // Returns S_FALSE with a null error when the enumeration is empty, so the call
    // is declared to return int and the error read from the out parameter.
    [PreserveSig]
    int Next([MarshalAs(UnmanagedType.Interface)] out object result);
}
