/*
 * Builds the submission list from three dynamic data stores. Each translation job is joined with
 * the language map for its source locale and grouped with the project languages that reference it,
 * then filtered by name and ordered. Any failure is logged through Manager and the method returns
 * null instead of a list, so callers must handle both null and an empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Caching;
using System.Web;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.Packaging.ListItems;
using TalbeRio.Translation.Common;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.uidata;
using System.Web.UI.WebControls;
using System.Collections;

namespace TalbeRio.Translation.Core
{
    public class DBManager
    {

        public static IEnumerable<SubmissionListItem> getSubmissions(String search, String sort, SortDirection direction)
        {
            try
            {
                var translationJobStore = GetDBMethods.getStore("GLTranslationJob");
                var translationLanguageStore = GetDBMethods.getStore("GLProjectLanguage");
                var langMapStore = GetDBMethods.getStore("GLLanguageMap");

                // The inner join drops any job whose SourceLocale has no map entry, and repeats a
                // job once per matching map. The group join keeps jobs that have no languages,
                // giving them an empty projectLanguages sequence. Only the job store is
                // materialized here; the query runs lazily until the ToList below.
                IEnumerable<SubmissionListItem> items =
                    from TranslationJob project in translationJobStore.Items<TranslationJob>().ToList()
                    join LangMap lm in langMapStore.Items<LangMap>() on project.SourceLocale equals lm.EPiLanguageLocale 
                    select new {project, lm} into a
                    join ProjectLanguage language in translationLanguageStore.Items<ProjectLanguage>() on a.project.Id equals language.projectId into languages
                    select new SubmissionListItem
                               {
                                   id = a.project.Id.ToString(), 
                                   workId = a.project.workId,
                                   sourceLanguage = a.lm.EPiLanguage,
                                   name = a.project.JobName,
                                   creator = a.project.Creator,
                                   createdDate = a.project.createdDate,
                                   projectLanguages = languages
                               };
                if (!string.IsNullOrWhiteSpace(search))
                {
                    // Contains is a case-sensitive ordinal match. A job with a null name throws
                    // when the query is enumerated, and the catch below handles that exception.
                    items = items.Where(i => i.name.Contains(search));
                }

                if (!string.IsNullOrWhiteSpace(sort))
                {
                    switch (sort)
                    {
                        case "createdDate":
                            items = items.OrderBy(o => o.createdDate);
                            break;
                        case "subname":
                            items = items.OrderBy(o => o.name);
                            break;
                        // An unrecognised sort key falls back to ordering by creation date and
                        // overrides the caller's direction, so the result is newest first.
                        default:
                            items = items.OrderBy(o => o.createdDate);
                            direction = SortDirection.Descending;
                            break;
                    }
                }
                else
                {
                    // With no sort key the caller's direction is also ignored and the result is
                    // newest first.
                    items = items.OrderBy(o => o.createdDate);
                    direction = SortDirection.Descending;
                }
                if (SortDirection.Descending.Equals(direction))
                {
                    // Descending order comes from reversing the ascending sort. Because OrderBy is
                    // stable, items with equal keys also come out in reverse of their join order.
                    items = items.Reverse();
                }

                // The query is only enumerated here, so join, filter and sort errors surface
                // inside the try block.
                return items.ToList();
            }
            catch (Exception e)
            {
                Manager.log(4, "insertProjectItemData()", e);
            }

            return null;
        }

    }
}
