/*
 * Tests LocalizeLanguage's lookup of a string by tag and language, given as an IETF tag or a
 * CultureInfo, and its fallbacks: a tag with no value for the language comes back unchanged, and
 * an empty or null tag gives an error marker. The last test writes the system locale into HKLM and
 * reads it back both as stored and as an IETF tag.
 */
using System.Globalization;
using Microsoft.Win32;
using Xunit;
using Loc = LocalizeLanguage.LocalizeLanguage;

namespace ClapTests
{
    [Collection("Registry")]
    public class LocalizeLanguageTests
    {
        [Fact]
        public void LocalizesATagForAnIetfTagAndACulture()
        {
            Assert.Equal("Playback", Loc.LocalizeString("IDS_PLAYBACK", "en-US"));
            Assert.Equal("Recording", Loc.LocalizeString("IDS_RECORDING", new CultureInfo("en-US")));
        }

        [Fact]
        public void GivesTheTagBackWithoutARowOrAColumn()
        {
            Assert.Equal("IDS_NO_SUCH_ROW", Loc.LocalizeString("IDS_NO_SUCH_ROW", "en-US"));
            // fr-FR and de-DE give the tag itself, no value being found for these tags in those
            // languages.
            Assert.Equal("IDS_PLAYBACK", Loc.LocalizeString("IDS_PLAYBACK", "fr-FR"));
            Assert.Equal("IDS_OK", Loc.LocalizeString("IDS_OK", "de-DE"));
        }

        [Fact]
        public void UnescapesAmpersands()
        {
            Assert.Equal("Noise suppression & echo cancelling", Loc.LocalizeString("IDS_NOISE_ECHO", "en-US"));
        }

        [Fact]
        public void ReportsEmptyAndNullTags()
        {
            Assert.Equal("** LocalizeError (empty tag)! **", Loc.LocalizeString("", "en-US"));
            Assert.Equal("** LocalizeError (null tag)! **", Loc.LocalizeString(null, "en-US"));
        }

        [Fact]
        public void ReadsTheSystemLocaleFromTheRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Locale"))
            {
                // The default value holds the locale id as 8 hex digits; 0x0407 is German
                // (Germany).
                key.SetValue("", "00000407");
            }
            Assert.Equal("00000407", Loc.GetSystemLocaleRegCultureCode());
            Assert.Equal("de-DE", Loc.GetSystemLocaleIetfLanguageCode());

            // Irish English.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Nls\Locale"))
            {
                key.SetValue("", "00001809");
            }
            Assert.Equal("en-IE", Loc.GetSystemLocaleIetfLanguageCode());
        }
    }
}
