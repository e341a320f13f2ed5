/*
 * Lists the GLProject entries and looks up a project's name by ticket.
 */
using System.Collections.Generic;
using TalbeRio.Translation.ui;

namespace TalbeRio.Translation.Repositories
{
    public interface ITalbeRioProjectRepository
    {
        IEnumerable<GLProject> GetProjects();

        string GetProjectName(string projectTicket);
    }
}
