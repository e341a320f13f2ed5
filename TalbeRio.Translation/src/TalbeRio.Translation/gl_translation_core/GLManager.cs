/*
 * Static maintenance routines on the Manager class that remove or archive translation records held
 * in EPiServer Dynamic Data Store stores, which GetDBMethods.getStore opens by name. The cleaning
 * methods delete job item rows first, remembering their work and language-job ids, and only
 * afterwards delete the parent language jobs and jobs that no remaining item still points to. The
 * date and id based deletes work the other way round: they pick jobs, then remove each job's items
 * and archive rows before the job itself. Archive does not delete but marks matching items as
 * Archived and lets the dashboard repository update their parents. Every method keeps its state in
 * locals, catches any exception, logs through log (level 2 for progress, 3 with the exception on
 * error) and returns a message string for the caller.
 */
using TalbeRio.Translation.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EPiServer.Data.Dynamic;
using TalbeRio.Translation.Common.Database;
namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Class to manage cleaning of database items
    /// </summary>
    public partial class Manager
    {

        /// <summary>
        /// Deletes active jobs which will probably never complete
        /// </summary>
        /// <returns></returns>
        public static string cleanActiveSubmissions()
        {
            // Kept when no item matches, because the summary below only replaces it when at least
            // one item was deleted.
            string returnStr = "INFO: No active submissions deleted";
            log(2, "Deleting active submissions", "cleanActiveSubmissions()");

            // Counters for deleted job items, language jobs and jobs, in that order; they feed the
            // summary string.
            int ji_cntr = 0;
            int lj_cntr = 0;
            int j_cntr = 0;

            // Caps each query so a large backlog is removed a hundred rows per pass instead of
            // being loaded all at once.
            int batch_size = 100;//Get 100 items per batch
            try
            {
                DynamicDataStore itemStore = GetDBMethods.getStore("TalbeRioJobItem");
                DynamicDataStore jobStore = GetDBMethods.getStore("TalbeRioJob");
                DynamicDataStore langJobStore = GetDBMethods.getStore("TalbeRioLangJob");

                // Ids gathered from the deleted items; the parent records are checked against them
                // only after every item is gone.
                List<System.Guid> langIds = new List<System.Guid>();
                List<System.Guid> workIds = new List<System.Guid>();

                // Each pass deletes what it read, so the next query returns the following rows and
                // no offset is needed.
                while (true)//We use a while True loop because we are deleting the queryd items
                {
                    // The set is status below 10 plus 13, 15, 17 and 18; the extra != 9 clause
                    // removes 9 from it. For example, status 4 matches, while 9 and 10 do not.
                    List<TalbeRioJobItem> items = itemStore.Items<TalbeRioJobItem>().Where(items => ((items.status < 10)
                || (items.status == 13) || (items.status == 15)
                || (items.status == 17)  || (items.status == 18)) && (items.status != 9)).Take(batch_size).ToList();

                    // ToList yields an empty list rather than null, so the loop ends on the first
                    // pass that returns no rows.
                    if ((items == null) || (items.Count <= 0))//Exit when nothing is found
                        break;


                    // A LanguageJobId that is not a valid GUID makes Guid.Parse throw; the catch
                    // block then reports an error, and the items already deleted stay deleted.
                    foreach (TalbeRioJobItem item in items)
                    {
                        //getlangId
                        if(!string.IsNullOrWhiteSpace(item.LanguageJobId))
                            langIds.Add(System.Guid.Parse(item.LanguageJobId));
                        //getworkid
                        workIds.Add(item.workId);
                        itemStore.Delete(item);
                        ji_cntr++;
                    }
                    // Logs the fixed batch size, not the count removed in this pass.
                    log(1, "Deleted " + batch_size.ToString() + " itemdatas", "cleanActive");
                }

                // Several items often share one work id; deduplicating avoids repeated store
                // queries. langIds is not deduplicated, but a repeated id finds its language job
                // already deleted, so lj_cntr counts it once.
                workIds = workIds.Distinct().ToList();
                //Delete Languages, first Lang. then work, so we can skip lang jobs which re not connected
                foreach (System.Guid langId in langIds)
                {
                    // A language job is deleted only when no item anywhere in the store still
                    // refers to it, including items outside the active status set.
                    if (itemStore.Items<TalbeRioJobItem>().Where(items => langId.ToString().Equals(items.LanguageJobId)).FirstOrDefault() == null)
                    {
                        // LanguageJobId is stored as a string, so the store is queried with the
                        // Guid value matched against the language job's guid field.
                        IList<TalbeRioLanguageJob> tmpItems = langJobStore.Items<TalbeRioLanguageJob>().Where(items => langId.Equals(items.guid)).ToList();
                        foreach (TalbeRioLanguageJob item in tmpItems)
                        {
                            langJobStore.Delete(item);
                            lj_cntr++;
                        }
                    }

                }

                //Delete Jobs
                foreach (System.Guid workId in workIds)
                {
                    // Jobs are kept while any item with the same workId remains, so a job that
                    // also holds items of other statuses survives this run.
                    if (itemStore.Items<TalbeRioJobItem>().Where(items => workId.Equals(items.workId)).FirstOrDefault() == null)
                    {
                        List<TalbeRioJob> allJobs = jobStore.Items<TalbeRioJob>().Where(items => workId.Equals(items.workId)).ToList();
                        foreach (TalbeRioJob project in allJobs)
                        {
                            jobStore.Delete(project);
                            j_cntr++;
                        }
                    }
                }

                // Language jobs and jobs are deleted only as a result of deleted items, so their
                // counts can be non-zero only when ji_cntr is.
                if (ji_cntr > 0)
                {
                    returnStr = ji_cntr.ToString() + " items were deleted";
                    if (lj_cntr > 0)
                        returnStr = returnStr + lj_cntr.ToString() + " langjobs were deleted";
                    if (j_cntr > 0)
                        returnStr = returnStr + j_cntr.ToString() + " jobs were deleted";
                }
                log(2, returnStr, "cleanActiveSubmissions");

            }
            catch (Exception e)
            {
                // Only the exception message goes into the returned string; the full exception is
                // passed to log.
                returnStr = "ERROR: " + e.Message;
                log(3, returnStr, "cleanActiveSubmissions",e);
            }

            return returnStr;
        }

        /// <summary>
        /// Clean submissions which are no longer active
        /// </summary>
        /// <returns></returns>
        public static string cleanHistorySubmissions()
        {


            string returnStr = "INFO: No history submissions deleted";
            log(2, "Deleting history submissions", "cleanHistorySubmissions()");

            int ji_cntr = 0;
            int lj_cntr = 0;
            int j_cntr = 0;

            // Batch size for each re-query of the item store.
            int batch_size = 100;//Get 100 items per batch
            try
            {
                DynamicDataStore itemStore = GetDBMethods.getStore("TalbeRioJobItem");
                DynamicDataStore jobStore = GetDBMethods.getStore("TalbeRioJob");
                DynamicDataStore langJobStore = GetDBMethods.getStore("TalbeRioLangJob");

                List<System.Guid> langIds = new List<System.Guid>();
                List<System.Guid> workIds = new List<System.Guid>();

                // Relies on the deletes inside the loop; items that are not removed would be read
                // again on the next pass.
                while (true)//We use a while True loop because we are deleting the queryd items
                {
                    // An item with status 9 is picked here, while cleanActiveSubmissions excludes
                    // it explicitly.
                    List<TalbeRioJobItem> items = itemStore.Items<TalbeRioJobItem>()
                        .Where(items => (items.status == 9) 
                    || (items.status == 10) 
                    || (items.status == 14) 
                    || (items.status == 16)
                    )
                        .Take(batch_size).ToList();
                    if ((items == null) || (items.Count <= 0))//Exit when nothing is found
                        break;

                    foreach (TalbeRioJobItem item in items)
                    {
                        //getlangId
                        if (!string.IsNullOrWhiteSpace(item.LanguageJobId))
                            langIds.Add(System.Guid.Parse(item.LanguageJobId));
                        //getworkid
                        workIds.Add(item.workId);
                        itemStore.Delete(item);
                        ji_cntr++;
                    }
                    log(1, "Deleted " + batch_size.ToString() + " itemdatas", "cleanHistory");
                }

                // Distinct work ids keep the job check below to one query per work id.
                workIds = workIds.Distinct().ToList();
                //Delete Languages, first Lang. then work, so we can skip lang jobs which re not connected
                foreach (System.Guid langId in langIds)
                {
                    // Checked after all matching items are gone, so a language job that still has
                    // items in other statuses is kept.
                    if (itemStore.Items<TalbeRioJobItem>().Where(items => langId.ToString().Equals(items.LanguageJobId)).FirstOrDefault() == null)
                    {
                        IList<TalbeRioLanguageJob> tmpItems = langJobStore.Items<TalbeRioLanguageJob>().Where(items => langId.Equals(items.guid)).ToList();
                        if ((tmpItems != null) && (tmpItems.Count > 0))
                        {
                            foreach (TalbeRioLanguageJob item in tmpItems)
                            {
                                langJobStore.Delete(item);
                                lj_cntr++;
                            }
                        }
                    }
                }

                //Delete Jobs
                foreach (System.Guid workId in workIds)
                {
                    if (itemStore.Items<TalbeRioJobItem>().Where(items => workId.Equals(items.workId)).FirstOrDefault() == null)
                    {
                        List<TalbeRioJob> allJobs = jobStore.Items<TalbeRioJob>().Where(items => workId.Equals(items.workId)).ToList();

                        // The count test only skips the loop for an empty result; an empty list
                        // would delete nothing anyway.
                        if ((allJobs != null) && (allJobs.Count > 0))
                        {
                            foreach (TalbeRioJob project in allJobs)
                            {
                                jobStore.Delete(project);
                                j_cntr++;
                            }
                        }
                    }
                }

                // The summary replaces the INFO text only when at least one item was removed.
                if (ji_cntr > 0)
                {
                    returnStr = ji_cntr.ToString() + " items were deleted";
                    if (lj_cntr > 0)
                        returnStr = returnStr + lj_cntr.ToString() + " langjobs were deleted";
                    if (j_cntr > 0)
                        returnStr = returnStr + j_cntr.ToString() + " jobs were deleted";
                }
                log(2, returnStr, "cleanHistorySubmissions");

            }
            catch (Exception e)
            {
                // Unlike the other methods, this error message ends with a period and a space.
                returnStr = "ERROR: " + e.Message + ". ";
                log(3, returnStr,"cleanHistorySubmissions", e);
            }

            return returnStr;
        }

        /// <summary>
        /// Clean submissions with data after a specified date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string cleanSubmissionsAfterDate(DateTime date)
        {
            string returnStr = "INFO: No submissions deleted";
            log(2, "Deleting submissions after " + date.ToString(), "cleanSubmissionsAfterDate()");


            // Counts jobs only; the items and archive rows deleted with them are not counted.
            int cntr = 0;
            try
            {

                DynamicDataStore itemStore = GetDBMethods.getStore("TalbeRioJobItem");
                // Archive rows are read from the store named "GLProjectItem" as
                // ArchiveTranslationJobItem records.
                DynamicDataStore projectItemStore = GetDBMethods.getStore("GLProjectItem");
                DynamicDataStore submissionStore = GetDBMethods.getStore("TalbeRioJob");

                // Each pass loads every matching job with no batch limit; since they are all
                // deleted, the second query normally returns none and ends the loop.
                while (true)//We use a while True loop because we are deleting the queryd items
                {
                    // The comparison is strict, so a job whose createdDate equals the argument is
                    // kept.
                    List<TalbeRioJob> projects = submissionStore.Items<TalbeRioJob>().Where(items => items.createdDate > date).ToList();
                    if ((projects == null) || (projects.Count <= 0))//Exit when nothing is found
                        break;

                    foreach (TalbeRioJob project in projects)
                    {
                        // Children are matched on workId and deleted before their job, so no item
                        // is left whose job has already been removed.
                        List<TalbeRioJobItem> jobItems = itemStore.Items<TalbeRioJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                        if (jobItems != null)
                        {
                            foreach (TalbeRioJobItem jobItem in jobItems)
                            {
                                itemStore.Delete(jobItem);
                            }
                        }

                        List<ArchiveTranslationJobItem> archiveItems = projectItemStore.Items<ArchiveTranslationJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                        if (archiveItems != null)
                        {
                            foreach (ArchiveTranslationJobItem archiveItem in archiveItems)
                            {
                                projectItemStore.Delete(archiveItem);
                            }
                        }

                        // The job goes last, after both kinds of child rows.
                        submissionStore.Delete(project);
                        cntr++;
                    }
                }
                if (cntr > 0)
                    returnStr = cntr.ToString() + " submissions were deleted";
                // Uses the single-argument log overload, unlike the error path, which passes level
                // 3 and the exception.
                log(returnStr);

            }
            catch (Exception e)
            {
                returnStr = "ERROR: " + e.Message;
                log(3, returnStr, "cleanSubmissionsAfterDate", e);
            }

            return returnStr;
        }

        /// <summary>
        /// Delete submissions created before the specified date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string cleanSubmissionsBeforeDate(DateTime date)
        {
            string returnStr = "INFO: No submissions deleted";
            log(2, "Deleting submissions before " + date.ToString(), "cleanSubmissionsBeforeDate()");


            int cntr = 0;
            try
            {

                DynamicDataStore itemStore = GetDBMethods.getStore("TalbeRioJobItem");
                DynamicDataStore projectItemStore = GetDBMethods.getStore("GLProjectItem");
                DynamicDataStore submissionStore = GetDBMethods.getStore("TalbeRioJob");

                while (true)//We use a while True loop because we are deleting the queryd items
                {
                    // Strict less-than: the boundary moment itself is not deleted.
                    List<TalbeRioJob> projects = submissionStore.Items<TalbeRioJob>().Where(items => items.createdDate < date).ToList();
                    if ((projects == null) || (projects.Count <= 0))//Exit when nothing is found
                        break;

                    foreach (TalbeRioJob project in projects)
                    {
                        // Items of the job are matched through the shared workId.
                        List<TalbeRioJobItem> jobItems = itemStore.Items<TalbeRioJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                        if (jobItems != null)
                        {
                            foreach (TalbeRioJobItem jobItem in jobItems)
                            {
                                itemStore.Delete(jobItem);
                            }
                        }

                        // Archive rows of the same job, held in the "GLProjectItem" store.
                        List<ArchiveTranslationJobItem> archiveItems = projectItemStore.Items<ArchiveTranslationJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                        if (archiveItems != null)
                        {
                            foreach (ArchiveTranslationJobItem archiveItem in archiveItems)
                            {
                                projectItemStore.Delete(archiveItem);
                            }
                        }

                        // Deleted after its children, which keeps the same order as the other job
                        // deletes.
                        submissionStore.Delete(project);
                        cntr++;
                    }
                }
                // With no matching jobs the INFO text is returned unchanged.
                if (cntr > 0)
                    returnStr = cntr.ToString() + " submissions were deleted";
                log(returnStr);

            }
            catch (Exception e)
            {
                returnStr = "ERROR: " + e.Message;
                log(3, returnStr, "cleanSubmissionsBeforeDate",e);
            }

            return returnStr;
        }

        /// <summary>
        /// Delete a project with a specified ID
        /// </summary>
        /// <param name="guidStr"></param>
        /// <returns></returns>
        public static string deleteProject(string guidStr)
        {
            Guid guid;
            TalbeRio.Translation.Common.Database.TalbeRioJob project;
            // Returned unchanged when no job matches, so the caller can tell that nothing was
            // removed.
            String returnStr = "INFO: TalbeRioJob with id " + guidStr + " was NOT deleted";
            log(2, "Deleting project with id  " + guidStr, "deleteProject()");
            try
            {
                // The TryParse result is not checked; a string that is not a GUID can still match
                // through the JobName comparison below.
                System.Guid.TryParse(guidStr, out guid);
                DynamicDataStore itemStore = GetDBMethods.getStore("TalbeRioJobItem");
                DynamicDataStore projectItemStore = GetDBMethods.getStore("GLProjectItem");
                DynamicDataStore submissionStore = GetDBMethods.getStore("TalbeRioJob");

                // Only the first match is deleted, even if several jobs share the same name.
                project = submissionStore.Items<TalbeRioJob>().Where(items => items.guid.Equals(guid) || items.JobName.Equals(guidStr)).ToList().FirstOrDefault();

                if (project != null)
                {
                    // Child rows are located through the job's workId, not through the guid or
                    // name used to find the job.
                    List<TalbeRioJobItem> jobItems = itemStore.Items<TalbeRioJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                    if (jobItems != null)
                    {
                        foreach (TalbeRioJobItem item in jobItems)
                        {
                            itemStore.Delete(item);
                        }
                    }

                    List<ArchiveTranslationJobItem> archiveItems = projectItemStore.Items<ArchiveTranslationJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                    if (archiveItems != null)
                    {
                        foreach (ArchiveTranslationJobItem archiveItem in archiveItems)
                        {
                            projectItemStore.Delete(archiveItem);
                        }
                    }

                    submissionStore.Delete(project);
                    // The success text echoes the caller's input, whether a GUID or a name.
                    returnStr = "TalbeRioJob with id " + guidStr + " deleted";
                }
                log(returnStr);
            }
            catch(Exception e)
            {
                returnStr = "ERROR: " + e.Message;
                log(3, returnStr, "deleteProject",e);
            }


            return returnStr;
        }
        /// <summary>
        /// Delete all project with the specified status
        /// </summary>
        /// <param name="statusStr"></param>
        /// <returns></returns>
        public static string deleteByStatus(string statusStr)
        {
            
            String returnStr = "INFO: TalbeRioJobs with status " + statusStr + " was NOT deleted";
            log(2, "Deleting projects with status  " + statusStr, "deleteByStatus()");

            try
            {
                // Enum.Parse accepts a member name (case sensitive) or a numeric string; an
                // unknown name throws, which the catch turns into an "ERROR:" result.
                TranslationStatus status = (TranslationStatus)Enum.Parse(typeof(TranslationStatus), statusStr);
                DynamicDataStore itemStore = GetDBMethods.getStore("TalbeRioJobItem");
                GetDBMethods.getStore("GLProjectItem");
                DynamicDataStore projectStore = GetDBMethods.getStore("TalbeRioJob");
                DynamicDataStore langJOBStore = GetDBMethods.getStore("TalbeRioLangJob");

                // The filter is on the language job's Status, not on item status, so items are
                // removed because their language job matched.
                var langJobs = langJOBStore.Items<TalbeRioLanguageJob>().Where(items => items.Status == status).ToList();

                if (langJobs != null)
                {
                    // Counts language jobs, not items or jobs.
                    int cntr = 0;
                    List<System.Guid> workIds = new List<System.Guid>();
                    foreach (TalbeRioLanguageJob job in langJobs)
                    {
                        // Items point to their language job by the string form of its guid, so the
                        // Guid is converted with ToString before comparing.
                        List<TalbeRioJobItem> jobItems = itemStore.Items<TalbeRioJobItem>().Where(items => items.LanguageJobId.Equals(job.guid.ToString())).ToList();
                        if (jobItems != null)
                        {
                            foreach (TalbeRioJobItem item in jobItems)
                            {
                                itemStore.Delete(item);
                            }
                        }

                        // The work id is kept so the parent job can be checked once all of its
                        // language jobs have been processed.
                        workIds.Add(job.workId);
                        langJOBStore.Delete(job);

                        log(2, "Deleted job " + job.EpiProjectName, "deleteByStatus(" + statusStr + ")");
                        cntr++;
                    }

                    // Both outcomes overwrite the default INFO text with a message that includes
                    // the count or the status string.
                    if (cntr > 0)
                        returnStr = cntr.ToString() + " job(s) were deleted";
                    else
                        returnStr = "No jobs with status '"+statusStr+"' were deleted";

                    // Several language jobs often belong to one job; deduplication gives one check
                    // per job.
                    workIds = workIds.Distinct().ToList();
                    //Delete projects which have no items left
                    foreach (System.Guid workId in workIds)
                    {
                        // A job is deleted only if no items at all remain for its workId, so
                        // language jobs in other statuses keep it alive.
                        if (itemStore.Items<TalbeRioJobItem>().Where(items => workId.Equals(items.workId)).FirstOrDefault() == null)
                        {
                            List<TalbeRioJob> allJobs = projectStore.Items<TalbeRioJob>().Where(items => workId.Equals(items.workId)).ToList();
                            if ((allJobs != null) && (allJobs.Count > 0))
                            {
                                foreach (TalbeRioJob project in allJobs)
                                {
                                    projectStore.Delete(project);
                                    // Logs the job's own status, which can differ from the
                                    // language job status that was requested.
                                    log(2, "Deleted project " + project.Status.ToString(), "deleteByStatus(" + statusStr + ")");
                                }
                            }
                        }
                    }
                }
                
                log(returnStr);
            }
            catch (Exception e)
            {
                returnStr = "ERROR: " + e.Message;
                log(3, returnStr, "deleteByStatus",e);
            }


            return returnStr;
        }

        /// <summary>
        /// Archives job items imported, received or cancelled up to the date (M/d/yyyy), and their jobs
        /// </summary>
        /// <param name="date"></param>
        /// <returns>message for the user</returns>
        public static string Archive(string date)
        {
            log(2, "Archiving submissions before date " + date, "Archive");
            // rows counts archived items; subs counts the calls for which the repository reported
            // that a parent was updated.
            int rows = 0;
            int subs = 0;
            try
            {
                DateTime dateDueDate;
                // Only dates later than twenty years before now are considered, which excludes
                // unset values such as the DateTime default.
                var minimalDate = DateTime.Now.AddYears(-20);
                // The repository is resolved from the EPiServer service locator on every call; it
                // updates the parent records of each archived item.
                var translationRepo = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<Repositories.ITranslationDashboardRepository>();
                // The date must be month/day/four-digit year without leading zeros required; any
                // other format throws FormatException, which is caught and gives "Nothing
                // archived". The parsed value is midnight at the start of that day.
                dateDueDate = DateTime.ParseExact(date, "M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

                var store = GetDBMethods.getStore("TalbeRioJobItem");
                // An item matches when any one of its three dates lies inside the window
                // (minimalDate, dateDueDate]; items already Archived are skipped, so running twice
                // archives nothing new.
                var itemList = store.Items<TalbeRioJobItem>().Where(items => items.status != (int)TranslationStatus.Archived && ((items.importDate > minimalDate && items.importDate <= dateDueDate) || (items.cancelDate > minimalDate && items.cancelDate <= dateDueDate) || (items.receivedDate > minimalDate && items.receivedDate <= dateDueDate))).ToList();
                foreach (var item in itemList)
                {
                    item.status = (int)TranslationStatus.Archived;
                    // Each item is saved on its own, so an exception part way through leaves the
                    // earlier items archived.
                    store.Save(item);
                    rows++;
                    // Called after the item is saved, so the repository sees the item in its
                    // Archived status.
                    if (translationRepo.UpdateParentsFromTalbeRioJobITem(item, TranslationStatus.Archived))
                    {
                        subs++;
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only logged; the counts gathered before the exception are still
                // returned.
                log(3, "Archive(" + date + ")", "Archive", e);
            }
            // The message reports both counts when either is non-zero, for example 3 jobs and 12
            // job items.
            return (subs > 0 || rows > 0) ? "Archived " + subs + " jobs and " + rows + " jobItems" : "Nothing archived";
        }
    }
}
