/*
 * Serves the project list, reading it first from a cached settings value and falling back to a
 * live request through the client from Manager. GetProjects chains the two sources, and
 * GetProjectName looks up a ticket in whatever list that returns. Failures in either source are
 * logged as warnings and become an empty list rather than an exception.
 */
using TalbeRio.Connect.Model;
using TalbeRio.Connect;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.ui;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TalbeRio.Translation.Repositories
{
    public class TalbeRioProjectRepository : ITalbeRioProjectRepository
    {
        public IEnumerable<GLProject> GetProjects()
        {
            IEnumerable<GLProject> glProjects = GetProjectsFromCache();

            // If the cache is empty, get them from TalbeRio
            if (glProjects == null || glProjects.Count() == 0)
            {
                glProjects = GetProjectsInternal();
            }

            // The fetched list is not written back to the cache here, so while the cache stays
            // empty every call repeats the remote request. An empty result from both sources comes
            // back as an empty sequence.
            return glProjects;
        }

        private IEnumerable<GLProject> GetProjectsFromCache()
        {
            try
            {
                var json = Manager.getGLSettingValue(Constants.GLSETTING_PROJECTS);
                return JsonConvert.DeserializeObject<GLProject[]>(json);
            }
            catch (Exception e)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Warning,
                    "Exception getting cached projects",
                    "GetProjectsFromCache()",
                    e);
            }

            return new List<GLProject>();
        }

        private static IEnumerable<GLProject> GetProjectsInternal()
        {
            GLExchange client = Manager.getPDWSClient();
            // Get the list of projects defined in PD
            if (client != null)
            {
                try
                {
                    var result = new List<GLProject>();
                    var projectsResult = client.getProjects();
                    // Any exception while reading projects discards the partial list and returns
                    // an empty one.
                    foreach (Project project in projectsResult)
                    {
                        var p = new GLProject(project);
                        result.Add(p);
                    }
                    return result;
                }
                catch (Exception e)
                {
                    Manager.log(Microsoft.Extensions.Logging.LogLevel.Warning,
                        "Exception getting projects",
                        "BindValues()",
                        e);
                }
            }

            return new List<GLProject>();
        }

        public string GetProjectName(string projectTicket)
        {
            var projects = GetProjects();
            // Returns null when no project has an exactly equal ticket, since string == is an
            // ordinal, case-sensitive comparison.
            var project = projects.FirstOrDefault(x => x.Ticket == projectTicket);
            return project?.Name;
        }
    }
}
