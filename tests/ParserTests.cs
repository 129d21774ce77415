using Xunit;

// parser.Txt: the current language's text, English for a language without texts, the key when missing.
public class ParserTests : IDisposable
{
    public void Dispose()
    {
        globals.iSettingsLanguage = 0;
    }

    [Theory]
    [InlineData(1, "_BACK", "Takaisin")]
    [InlineData(2, "_BACK", "Back")]
    [InlineData(5, "_BACK", "Back")]        // Danish has no texts
    [InlineData(2, "_NO_SUCH_KEY", "_NO_SUCH_KEY")]
    public void Lookup(int iLanguage, string sKey, string sText)
    {
        globals.iSettingsLanguage = iLanguage;
        Assert.Equal(sText, parser.Txt(sKey));
    }
}
