using Xunit;

// The spell checker comes over Windows COM. Under Mono, creating it aborts the whole runtime
// (see README), so only the rules that need no checker are run here.
public class ComicLexiconTests
{
    [Fact]
    public void MarksInCapitalSpeechAreSuspect()
    {
        Assert.True(ComicLexicon.Suspect("WHERE H#AVE YOU BEEN"));
        Assert.True(ComicLexicon.Suspect("WHERE HA123VE YOU BEEN"));
        Assert.False(ComicLexicon.Suspect("where h#ave you been"));
        Assert.False(ComicLexicon.Suspect("H#A"));
    }
}
