/*
 * Lists the configured target languages as selection items. Each value is Locale, a colon, then
 * TalbeRioLocale, the same shape the source-language factory uses.
 */
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using System.Collections.Generic;

namespace TalbeRio.Translation.Repositories
{
    public class TargetLanguagesSelectionFactory : ISelectionFactory
    {
        public Injected<ILanguageRepository> Repo { get; set; }

        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            foreach (var locale in Repo.Service.GetTargetLanguages())
                yield return new SelectItem() { Text = locale.Name, Value = locale.Locale + ":" + locale.TalbeRioLocale };
        }
    }
}
