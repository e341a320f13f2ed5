/*
 * Lists the source, target and all languages as ProjectLanguageDetail entries.
 */
using System.Collections.Generic;

namespace TalbeRio.Translation.Repositories
{
    public interface ILanguageRepository
    {
        IEnumerable<ProjectLanguageDetail> GetSourceLanguages();

        IEnumerable<ProjectLanguageDetail> GetTargetLanguages();

        IEnumerable<ProjectLanguageDetail> GetAllLanguages();
    }
}
