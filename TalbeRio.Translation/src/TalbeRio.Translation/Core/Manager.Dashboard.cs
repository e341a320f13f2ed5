/*
 * Builds the translation dashboard's lists of targets from the TalbeRioJob and TalbeRioJobItem
 * stores. GetRelatedProjects picks items by the links of a content tree, collected into the shared
 * gridPages2 under a lock. GetRelatedProjectsWithPage picks items by the submissions that hold a
 * content item. Both pass a selector to getDashboardRows. It joins items to their jobs, drops
 * hidden statuses and the other view's statuses, applies the language, status, type and name
 * filters, and sorts by reflection. The CSV exports reuse GetRelatedProjects and flatten the rows
 * through toDataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        /// <summary>
        /// Statuses of the history view: getDashboardRows shows items with these statuses only when
        /// isHistory is true, and all other items only when it is false.
        /// </summary>
        private static readonly TranslationStatus[] historyStatuses = { TranslationStatus.Imported, TranslationStatus.Published, TranslationStatus.Cancelled };
        /// <summary>
        /// Statuses that neither view shows.
        /// </summary>
        private static readonly TranslationStatus[] hiddenStatuses = { TranslationStatus.Archived, TranslationStatus.Skipped };

        /// <summary>
        /// The version of the content in the language, as any version status allows.
        /// </summary>
        public static IContent getContentVersion(ContentReference contentReference, string language)
        {
            return getContentVersion(contentReference, language, "any");
        }

        /// <summary>
        /// One target (content item in one language) of a submission.
        /// </summary>
        public static TranslationJobItem getItemDataById(Guid id)
        {
            // If several items share the guid, FirstOrDefault keeps the first match.
            TalbeRioJobItem i = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(item => item.guid.Equals(id)).ToList().FirstOrDefault();
            if (i == null)
            {
                return null;
            }
            // Copies the stored record field by field. A field added to TalbeRioJobItem shows up
            // here only if it is added to this list.
            return new TranslationJobItem
            {
                Id = i.guid, projectLanguage = i.projectLanguage, remoteId = i.remoteId, status = i.status, sentDate = i.sentDate,
                receivedDate = i.receivedDate, importDate = i.importDate, subname = i.subname, cancelDate = i.cancelDate,
                lastModifiedBy = i.lastModifiedBy, epiVersion = i.epiVersion, pageType = i.pageType, pageLink = i.pageLink,
                baseLink = i.baseLink, parentLink = i.parentLink, workId = i.workId, pageName = i.pageName, userAgent = i.userAgent, error = i.error
            };
        }

        /// <summary>
        /// The targets (one per language) of the same content item in the same submission as the given target.
        /// </summary>
        public static List<Guid> getItemDatasFromOtherItem(Guid id)
        {
            // All items are loaded once, so the target and its siblings are found in the same
            // list.
            List<TalbeRioJobItem> items = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().ToList();
            TalbeRioJobItem target = items.FirstOrDefault(i => i.guid.Equals(id));
            // Siblings share the target's workId and pageLink. The result includes the target's
            // own guid, and it is empty when the id is unknown.
            return target == null ? new List<Guid>() : items.Where(i => i.workId.Equals(target.workId) && i.pageLink == target.pageLink).Select(i => i.guid).ToList();
        }

        /// <summary>
        /// The dashboard's targets of the content and its sub-items (to the configured dashboard level, or all of them),
        /// or of the whole site; active ones or the history (imported, published, cancelled), filtered and sorted.
        /// </summary>
        public static List<GridRow> GetRelatedProjects(ContentReference content, string language, int status, int pageType, bool isHistory,
            string pageName, bool allProjects, string sortExpression, SortDirection sortDirection, bool isPage, bool site)
        {
            // Stays null for site-wide calls or when there is no content, and the selector below
            // then accepts every item.
            HashSet<string> links = null;
            if (!site && content != null)
            {
                // gridPages2 is static and is filled by the sub-page walkers. The lock keeps
                // concurrent requests from mixing their links.
                lock (gridPages2)
                {
                    gridPages2.Clear();
                    string id = content.ToReferenceWithoutVersion().ID.ToString();
                    // Catalog content is stored with a suffix on its id, so the root must match
                    // that form: id 42 becomes "42__CatalogContent".
                    gridPages2.Add(isPage ? id : id + "__CatalogContent");
                    LanguageSelector master = (LanguageSelector)LanguageSelector.MasterLanguage();
                    if (allProjects)
                    {
                        // allProjects walks every descendant. Otherwise the walk starts at depth 1
                        // and stops at the configured dashboard level.
                        getAllSubPagesWithLanguage(content.ToReferenceWithoutVersion(), master);
                    }
                    else
                    {
                        getSubPagesWithLanguage(content.ToReferenceWithoutVersion(), getConfiguration().dashboardLevel, 1, master);
                    }
                    // The copy is taken inside the lock because the next request clears
                    // gridPages2.
                    links = new HashSet<string>(gridPages2);
                }
            }
            // Items match on baseLink, so only items whose link was collected pass.
            return getDashboardRows(i => links == null || links.Contains(i.baseLink), language, status, pageType, isHistory, pageName, sortExpression, sortDirection);
        }

        /// <summary>
        /// The dashboard's targets of every submission that holds the content.
        /// </summary>
        public static List<GridRow> GetRelatedProjectsWithPage(ContentReference content, string language, int status, int pageType, bool isHistory,
            string pageName, string sortExpression, SortDirection sortDirection, bool isPage)
        {
            string id = content.ToReferenceWithoutVersion().ID.ToString();
            // Collects the submissions that hold the content, as a page id or as catalog content.
            // Every target of those submissions then passes, including other content in them.
            HashSet<Guid> works = new HashSet<Guid>(GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().ToList()
                .Where(i => i.baseLink == id || i.baseLink == id + "__CatalogContent").Select(i => i.workId));
            return getDashboardRows(i => works.Contains(i.workId), language, status, pageType, isHistory, pageName, sortExpression, sortDirection);
        }

        /// <summary>
        /// The active targets of the content and its sub-items (or of the whole site without content), as a table for CSV export.
        /// </summary>
        public static DataSet ImportDashboardData(ContentReference content, string language, int status, int pageType, bool isPage)
        {
            // Uses the active view, no name filter and the default sort (createdDate, descending).
            // A null content means the whole site.
            return toDataSet(GetRelatedProjects(content, language, status, pageType, false, null, false, null, SortDirection.Descending, isPage, content == null));
        }

        /// <summary>
        /// The active targets of a catalog item and its sub-items, as a table for the commerce gadget's CSV export.
        /// </summary>
        public static DataSet ImportDashboardDataFromCommerce(string pageLink)
        {
            // Language "0" and status -1 turn those filters off, and type 7 keeps every type.
            // isPage false gives the root link its catalog form.
            return ImportDashboardData(ContentReference.Parse(pageLink), "0", -1, 7, false);
        }

        /// <summary>
        /// The history targets of the content and its sub-items (or of the whole site without content), as a table for CSV export.
        /// </summary>
        public static DataSet ImportCSVData(ContentReference content, string language, int status, int pageType, bool isPage)
        {
            return toDataSet(GetRelatedProjects(content, language, status, pageType, true, null, false, null, SortDirection.Descending, isPage, content == null));
        }

        /// <summary>
        /// Filters: target language ("0" all), status (-1 all), content type (1 page, 2 block, 3 node, 4 product,
        /// 5 variation, 6 any catalog content, 7 all), part of the content name.
        /// </summary>
        private static List<GridRow> getDashboardRows(Func<TalbeRioJobItem, bool> select, string language, int status, int pageType, bool isHistory,
            string pageName, string sortExpression, SortDirection sortDirection)
        {
            // Jobs are indexed by workId; if two jobs share a workId, the later one wins.
            Dictionary<Guid, TalbeRioJob> jobs = new Dictionary<Guid, TalbeRioJob>();
            foreach (TalbeRioJob job in GetDBMethods.getStore("TalbeRioJob").Items<TalbeRioJob>().ToList())
            {
                jobs[job.workId] = job;
            }
            // An item's position in this array plus one is the type code that the pageType filter
            // uses.
            string[] types = { "Page", "Block", "Node", "Product", "Variation" };
            List<GridRow> rows = new List<GridRow>();
            foreach (TalbeRioJobItem i in GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().ToList())
            {
                // A type name not in the list counts as 2 (block). For example, "Variation" is at
                // index 4 and gives 5, while "Folder" gives 2.
                int type = Array.IndexOf(types, i.pageType) < 0 ? 2 : Array.IndexOf(types, i.pageType) + 1;
                // Skips an item when the selector rejects it, its job is missing, its status is
                // hidden or belongs to the other view, or a filter fails. pageType 6 accepts types
                // 3 to 5, so a product (4) passes filter 6 but not filter 1.
                if (!select(i) || !jobs.ContainsKey(i.workId) || hiddenStatuses.Contains((TranslationStatus)i.status)
                    || historyStatuses.Contains((TranslationStatus)i.status) != isHistory
                    || (status >= 0 && i.status != status)
                    || (!String.IsNullOrEmpty(language) && language != "0" && !language.Equals(i.projectLanguage))
                    || (pageType != 7 && pageType != type && !(pageType == 6 && type >= 3))
                    || (!String.IsNullOrWhiteSpace(pageName) && (i.pageName ?? "").IndexOf(pageName.Trim(), StringComparison.CurrentCultureIgnoreCase) < 0))
                {
                    continue;
                }
                TalbeRioJob job = jobs[i.workId];
                int baseLink;
                // A baseLink such as "42__CatalogContent" does not parse, and the row gets 0.
                Int32.TryParse(i.baseLink, out baseLink);
                rows.Add(new GridRow
                {
                    sourceLanguage = job.SourceLocale, pageType = i.pageType, pageLink = i.pageLink, parentLink = i.parentLink, baseLink = baseLink,
                    pageName = i.pageName, projectLanguage = i.projectLanguage, status = i.status, createdBy = job.Creator, remoteId = i.remoteId,
                    subname = job.JobName, pkid = i.guid, subgiud = job.guid, workId = i.workId, lastModifiedBy = i.lastModifiedBy,
                    PostAction = job.getTranslationProject()?.PostTranslationAction,
                    createdDate = job.createdDate.ToString(), createdDateDate = job.createdDate,
                    dueDate = job.DueDate.ToString(), dueDateDate = job.DueDate,
                    sentDate = dateText(i.sentDate), sentDateDate = i.sentDate,
                    receivedDate = dateText(i.receivedDate), receivedDateDate = i.receivedDate,
                    importDate = dateText(i.importDate), importDateDate = i.importDate,
                    cancelDate = dateText(i.cancelDate), cancelDateDate = i.cancelDate
                });
            }
            // IgnoreCase lets an expression such as "CreatedDate" find the camel-case property.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            string expression = sortExpression ?? "createdDate";
            // Prefers the DateTime twin of a text column: "sentDate" finds sentDateDate, so that
            // column sorts by date and not by its text.
            PropertyInfo sortBy = typeof(GridRow).GetProperty(expression + "Date", flags) ?? typeof(GridRow).GetProperty(expression, flags);
            // Ties are broken by submission guid, so rows of one submission stay together.
            return (sortDirection == SortDirection.Ascending ? rows.OrderBy(r => sortBy.GetValue(r)) : rows.OrderByDescending(r => sortBy.GetValue(r)))
                .ThenBy(r => r.subgiud).ToList();
        }

        private static string dateText(DateTime date)
        {
            // DateTime.MinValue marks a date that was never set, and it shows as an empty cell.
            return date == DateTime.MinValue ? "" : date.ToString();
        }

        private static DataSet toDataSet(List<GridRow> rows)
        {
            DataTable table = new DataTable("Targets");
            // This column order must match the order of values in table.Rows.Add below.
            foreach (string column in new[] { "Submission", "Content", "Content link", "Type", "Source language", "Target language", "Status", "Created by", "Created", "Due", "Sent", "Received", "Cancelled" })
            {
                table.Columns.Add(column);
            }
            foreach (GridRow r in rows)
            {
                // The numeric status is written as its TranslationStatus name.
                table.Rows.Add(r.subname, r.pageName, r.pageLink, r.pageType, r.sourceLanguage, r.projectLanguage, ((TranslationStatus)r.status).ToString(),
                    r.createdBy, r.createdDate, r.dueDate, r.sentDate, r.receivedDate, r.cancelDate);
            }
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }
    }
}
