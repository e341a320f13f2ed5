/*
 * Wraps a single connect-model Project so it can be passed to a view.
 */
using TalbeRio.Connect.Model;

namespace TalbeRio.Translation.Repositories
{
    public class ProjectTicketViewModel
    {
        public Project Project { get; }

        public ProjectTicketViewModel(Project project)
        {
            Project = project;
        }
    }
}
