/*
 * Refreshes stored job statuses, for all jobs or for one content item, and passes an item's new
 * status up to its parents.
 */
using EPiServer.Core;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;

namespace TalbeRio.Translation.Repositories
{
    public interface ITranslationDashboardRepository
    {
        void UpdateTalbeRioJobStatus();

        void UpdateTalbeRioJobStatus(ContentReference contentReference);

        bool UpdateParentsFromTalbeRioJobITem(TalbeRioJobItem tranJobItem, TranslationStatus updatedStatus);
    }
}
