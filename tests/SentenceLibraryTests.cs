/*
 * Drives the static SentenceLibrary through a temporary file that the constructor writes: two
 * English-tab-Thai lines and one English and Thai pair on labelled lines. Because the library's
 * state is static, Dispose clears it and deletes the file after every test. The write time is
 * pinned to Stamp so the reload test can change the content while keeping both length and time.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

public class SentenceLibraryTests : IDisposable
{
    /// <summary>
    /// A new Guid gives each test instance its own file, so tests never share one.
    /// </summary>
    readonly string path = Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N") + ".tsv");
    // A whole second, which every file system keeps exactly.
    static readonly DateTime Stamp = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public SentenceLibraryTests()
    {
        File.WriteAllText(path,
            "Hurry, the gates are closing!\tเร็วเข้า ประตูกำลังจะปิดแล้ว!\n" +
            "They invite you on the yacht and barfi!\tอะไรนะ\n" +
            "อังกฤษ: Where have you been?\n" +
            "ไทย: ไปไหนมา\n", new UTF8Encoding(false));
        // The time is set after writing, because writing the file moves it.
        File.SetLastWriteTimeUtc(path, Stamp);
        SentenceLibrary.Load(path);
    }

    public void Dispose() { SentenceLibrary.Clear(); File.Delete(path); }

    [Fact]
    public void LoadsTabAndLabelLinesAndLooksThemUp()
    {
        // The two tab lines and the labelled pair make three entries.
        Assert.Equal(3, SentenceLibrary.Count);
        Assert.Equal("ไปไหนมา", SentenceLibrary.Lookup("Where have you been?"));
        // One letter misread: found by edit distance.
        Assert.Equal("เร็วเข้า ประตูกำลังจะปิดแล้ว!", SentenceLibrary.Lookup("Hurry, the gatcs are closing!"));
        // A two-sentence input is looked up sentence by sentence and the Thai parts are joined
        // with a space.
        Assert.Equal("เร็วเข้า ประตูกำลังจะปิดแล้ว! ไปไหนมา", SentenceLibrary.Lookup("Hurry, the gates are closing! Where have you been?"));
        Assert.Null(SentenceLibrary.Lookup("Nothing like any line here at all."));
    }

    [Fact]
    public void DialogueKeepsSpeakerAndLanguage()
    {
        Assert.Equal("Lucia: ไปไหนมา", SentenceLibrary.LookupDialogue("Lucia: Where have you been?"));
        // A language prefix is replaced in the answer, while a speaker name stays as written.
        Assert.Equal("ในภาษาสเปน: ไปไหนมา", SentenceLibrary.LookupDialogue("In Spanish: Where have you been?"));
        // Plain Lookup handles a speaker and a language prefix together.
        Assert.Equal("Lucia: ในภาษาสเปน: ไปไหนมา", SentenceLibrary.Lookup("Lucia: In Spanish: Where have you been?"));
    }

    [Fact]
    public void CanonicalGivesTheRecordedSpelling()
    {
        Assert.Equal("Hurry, the gates are closing!", SentenceLibrary.Canonical("Hurry, the gatcs are closing!"));
        Assert.Equal("Lucia: Hurry, the gates are closing!", SentenceLibrary.CanonicalDialogue("Lucia: Hurry, the gatcs are closing!"));
        // A negation the recorded line lacks is never spelled away.
        Assert.Null(SentenceLibrary.CanonicalDialogue("Hurry, the gates are not closing!"));
    }

    [Fact]
    public void RecordedDialogueIsRepaired()
    {
        // The drifted recorded line was stored under its repaired English and Thai.
        Assert.Equal("พวกมันเชิญนายขึ้นเรือยอชต์ แล้วปัง!", SentenceLibrary.LookupDialogue("They invite you on the yacht and barp!"));
        // A cut-off recorded line is completed with the repaired ending it was stored under, while
        // a line that departs from it differs in wording and is returned unchanged.
        Assert.Equal("They invite you on the yacht and bam!", SentenceLibrary.RepairRecordedDialogue("They invite you on the yacht and"));
        Assert.Equal("They invite you on the yacht at 9!", SentenceLibrary.RepairRecordedDialogue("They invite you on the yacht at 9!"));
    }

    [Fact]
    public void UnchangedFileIsNotReloadedAndMissingFileClears()
    {
        // Same length, same time stamp: the library keeps what it has.
        File.WriteAllText(path, File.ReadAllText(path).Replace("ไปไหนมา", "ไปไหนนา"), new UTF8Encoding(false));
        File.SetLastWriteTimeUtc(path, Stamp);
        SentenceLibrary.Load(path);
        Assert.Equal("ไปไหนมา", SentenceLibrary.Lookup("Where have you been?"));
        // Only the one-minute change in time makes the next Load read the edited text.
        File.SetLastWriteTimeUtc(path, Stamp.AddMinutes(1));
        SentenceLibrary.Load(path);
        Assert.Equal("ไปไหนนา", SentenceLibrary.Lookup("Where have you been?"));

        // A missing file loads zero entries and also empties what was loaded before.
        Assert.Equal(0, SentenceLibrary.Load(path + ".missing"));
        Assert.Equal(0, SentenceLibrary.Count);
        Assert.Null(SentenceLibrary.Lookup("Where have you been?"));
    }
}
