using System.Linq;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;

namespace TalbeRio.Translation.Core
{
    public class EPLangUtil
    {
        /// <summary>
        /// The languages enabled in the CMS, with their locales.
        /// </summary>
        public static LangPair[] GetLanaguagesWithLocale()
        {
            // Only enabled branches are listed; the branch Name becomes the display name and
            // LanguageID the locale.
            return ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled()
                .Select(l => new LangPair(l.Name, l.LanguageID)).ToArray();
        }
    }
}
