/*
 * Adds a TalbeRio entry to the CMS global menu, with Dashboard and TalbeRio Config children whose
 * paths under /global/cms/talberio place them beneath it.
 */
namespace TalbeRio.Translation.Core
{
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using EPiServer.Shell.Navigation;
    using EPiServer.Shell.Modules;

    [MenuProvider]
    public class MenuProvider : IMenuProvider
    {
        private readonly ModuleTable _modules;
        const string menuPath = "/global/cms/talberio";
        public MenuProvider(ModuleTable modules)
        {
            _modules = modules;
        }

        public IEnumerable<MenuItem> GetMenuItems()
        {
            // Both access flags are fixed to true, so all three items are always available.
            bool hasAccessToDashboard = true;
            bool hasAccessToConfig = true;
            // View URLs are resolved through the module table for TalbeRio.Translation; the
            // dashboard gets the root page's ID as its id query value.
            var urlMainItem = new UrlMenuItem("TalbeRio", menuPath, _modules.ResolvePath("TalbeRio.Translation", "views/ui/Dashboard.aspx") + "?id=" + EPiServer.Core.ContentReference.RootPage.ID)
            {
 
                IsAvailable = request => { return hasAccessToDashboard; }
            };
            // Runs on every menu build, before the child items are created.
            TranslationExtensions.TestCmsUrl();
            var urlSubItem2 = new UrlMenuItem("TalbeRio Config", $"{menuPath}/main", _modules.ResolvePath("TalbeRio.Translation", "views/ui/Configuration.aspx"))
            {
                IsAvailable = request => { return hasAccessToConfig; },
                SortIndex = 110
            };
            // SortIndex 100 puts Dashboard ahead of TalbeRio Config at 110.
            var urlSubItem = new UrlMenuItem("Dashboard", $"{menuPath}/dashboard", _modules.ResolvePath("TalbeRio.Translation", "views/ui/Dashboard.aspx") + "?id=" + EPiServer.Core.ContentReference.RootPage.ID)
            {

                IsAvailable = request => { return hasAccessToDashboard; },
                SortIndex = 100
            };
            
            return new MenuItem[] { urlMainItem, urlSubItem, urlSubItem2 };
        }
    }
}
