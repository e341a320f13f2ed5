/*
 * Offers the configured source languages as selection items. Each value joins the two locale codes
 * with a colon, so locale "de" and TalbeRio locale "de-DE" give "de:de-DE".
 */
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using System.Collections.Generic;

namespace TalbeRio.Translation.Repositories
{
    public class SourceLanguagesSelectionFactory : ISelectionFactory
    {
        public Injected<ILanguageRepository> Repo { get; set; }

        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            foreach (ProjectLanguageDetail locale in Repo.Service.GetSourceLanguages())
                yield return new SelectItem() { Text = locale.Name, Value = locale.Locale + ":" + locale.TalbeRioLocale };
        }
    }

    public class LanguageSelectItem : SelectItem
    {
        public string TalbeRioLocale { get; set; }
    }
}
