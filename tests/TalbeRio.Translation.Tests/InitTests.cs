/*
 * Checks that start-up left exactly one TranslationRoot below the CMS root page, with the expected
 * name, and that TranslationProjectService.TranslationRoot points at it; Single fails on none or
 * several.
 */
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    public class InitTests : SiteTest
    {
        [Fact]
        public void Start_up_creates_the_translation_root_under_the_root_page()
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var root = repository.GetChildren<IContent>(ContentReference.RootPage).OfType<TranslationRoot>().Single();
            Assert.Equal("TalbeRio Translations", root.Name);
            Assert.Equal(root.ContentLink, TranslationProjectService.TranslationRoot);
        }
    }
}
