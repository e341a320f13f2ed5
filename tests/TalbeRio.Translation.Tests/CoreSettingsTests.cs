/*
 * Checks against the site's store that the add-on's configuration record and its named settings
 * survive a write and read back through Manager. It also checks that the language map converts
 * locales in both directions and splits source from target languages. Each test changes shared
 * store state and puts it back or deletes it in a finally block, so later tests see the original
 * configuration and no leftover mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    public class CoreSettingsTests : SiteTest
    {
        [Fact]
        public void Configuration_and_settings_are_kept_and_read_back()
        {
            // The site holds one configuration record of type "default" at the current database
            // version. It is read first so that the original URL and prefix can be written back
            // afterwards.
            GLConfiguration config = Manager.getConfiguration();
            Assert.Equal("default", config.type);
            Assert.Equal(GetDBMethods.CURRENT_DB_VERSION, config.dbVersion);
            string url = config.pdurl;
            string prefix = config.submissionPrefix;
            try
            {
                config.pdurl = "http://127.0.0.1:8091/";
                config.submissionPrefix = "Core";
                Manager.updateConfiguration(config);

                GLConfiguration read = Manager.getConfiguration();
                // The URL is written with a trailing slash and expected back without one. The
                // store must still hold exactly one configuration record, so the update replaces
                // the record rather than adding another.
                Assert.Equal("http://127.0.0.1:8091", read.pdurl);
                Assert.Equal("Core", read.submissionPrefix);
                Assert.Single(GetDBMethods.getStore("GLConfig").LoadAll<GLConfiguration>());
            }
            finally
            {
                // Restores the original values even when an assertion above throws, because other
                // tests read the same configuration record.
                config.pdurl = url;
                config.submissionPrefix = prefix;
                Manager.updateConfiguration(config);
            }

            // A fresh GUID suffix gives a setting name that no earlier run left in the store, so
            // the first read returns null.
            string name = "coreTest" + Guid.NewGuid().ToString("N");
            Assert.Null(Manager.getGLSettingValue(name));
            // Two writes to one name must leave a single entry holding the last value, "20".
            Manager.addOrUpdateGLSettings(name, "10");
            Manager.addOrUpdateGLSettings(name, "20");
            Assert.Equal("20", Manager.getGLSettingValue(name));
            Assert.Single(Manager.getGLSettings(), s => s.name == name);
            // The bool overload is expected to store "1" for true and "0" for false. The lookup is
            // tried both with a preloaded settings list and with null.
            Manager.addOrUpdateGLSettings(name, true);
            Assert.Equal("1", Manager.getGLSettingValue(name, Manager.getGLSettings()));
            Manager.addOrUpdateGLSettings(name, false);
            Assert.Equal("0", Manager.getGLSettingValue(name, null));
        }

        [Fact]
        public void Language_map_is_kept_read_back_both_ways_and_removed()
        {
            // The two mappings differ in their two flag strings: cx is expected among the source
            // languages only, and cy among the target languages only.
            Manager.addToLangMap("Core Swedish", "cx", "Core Swedish (Sweden)", "cx-CX", "True", "False", "reviewer@example.com");
            Manager.addToLangMap("Core German", "cy", "Core German (Germany)", "cy-CY", "False", "True", "");
            // Keeps just this test's rows, so that the finally block deletes exactly these by Id.
            List<LangMap> mine = Manager.getLanguageMapping().Where(m => m.EPiLanguageLocale == "cx" || m.EPiLanguageLocale == "cy").ToList();
            try
            {
                Assert.Equal(2, mine.Count);
                Assert.Equal("cx-CX", Manager.getPDLanguage("cx"));
                Assert.Equal("cy", Manager.getEPiLanguage("cy-CY"));
                // cz has no mapping and is dropped in both calls. The flag picks whether the
                // mapped server locale or the CMS locale comes back, in input order.
                Assert.Equal(new[] { "cx-CX", "cy-CY" }, Manager.getPDLanguages(new List<string> { "cx", "cz", "cy" }, true));
                Assert.Equal(new[] { "cx", "cy" }, Manager.getPDLanguages(new List<string> { "cx", "cz", "cy" }, false));
                Assert.Contains(Manager.getSourceLanguages(), m => m.EPiLanguageLocale == "cx");
                Assert.DoesNotContain(Manager.getSourceLanguages(), m => m.EPiLanguageLocale == "cy");
                Assert.Contains(Manager.getTargetLanguages(), m => m.EPiLanguageLocale == "cy");
                Assert.DoesNotContain(Manager.getTargetLanguages(), m => m.EPiLanguageLocale == "cx");
                Assert.Equal("reviewer@example.com", mine.Single(m => m.EPiLanguageLocale == "cx").Reviewers);
                // A pair whose locale is already mapped is expected to be filtered out of the
                // result.
                Assert.DoesNotContain(Manager.removeConfiguredLanguages(new[] { new LangPair("Core Swedish", "cx"), new LangPair("Other", "cz") }), p => p.Locale == "cx");
            }
            finally
            {
                mine.ForEach(m => Manager.deleteFromLanguageMap(m.Id));
            }

            // a language that is not mapped: the CMS language passes through, a server language has no CMS language
            Assert.Equal("cx", Manager.getPDLanguage("cx"));
            // After deletion an unmapped server locale yields an empty string, not null, and an
            // unmapped CMS locale adds nothing to getPDLanguages.
            Assert.Equal("", Manager.getEPiLanguage("cy-CY"));
            Assert.Empty(Manager.getPDLanguages(new List<string> { "cx" }, true));
        }
    }
}
