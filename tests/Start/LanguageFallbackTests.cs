using Xunit;

namespace DisplayWidgetCenter.Tests.Start
{
    public class LanguageFallbackTests
    {
        // The language handed to the VirtualScreen program: a dictionary's own culture stays, another
        // region of a known language takes that language's dictionary, and anything else is English.
        [Fact]
        public void CultureNamesFallBackToASupportedDictionary()
        {
            Assert.Equal("de-DE", LanguageManager.NormalizeSupportedCultureName("DE-de"));
            Assert.Equal("fr-FR", LanguageManager.NormalizeSupportedCultureName("fr-CA"));
            Assert.Equal("zh-TW", LanguageManager.NormalizeSupportedCultureName("zh-Hant-HK"));
            Assert.Equal("zh-CN", LanguageManager.NormalizeSupportedCultureName("zh-SG"));
            Assert.Equal("en-US", LanguageManager.NormalizeSupportedCultureName("sv-SE"));
            Assert.Equal("en-US", LanguageManager.NormalizeSupportedCultureName(null));
        }
    }
}
