/*
 * Runs as an EPiServer scheduled job that moves content between the CMS and a remote translation
 * service reached through a GLExchange client: it uploads pending job items as documents, picks up
 * cancellations made on either side, and downloads and imports completed targets. Execute drives
 * three phases, send, cancel and retrieve, inside a static lock. The static isRunning flag also
 * makes doSendProject, a manual entry point for one job, wait until a scheduler run ends. doSend
 * groups a job's items per content link, nests block children under their parents with
 * joinParentChilds, uploads one document per group and then starts the submission. Counters,
 * result text and mail entries live in fields that every phase appends to; they feed the closing
 * summary and the notification mails.
 */
using TalbeRio.Connect;
using TalbeRio.Connect.Model;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Repositories;
using TalbeRio.Translation.ui;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Logging;
using EPiServer.PlugIn;
using EPiServer.Scheduler;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;
using EPiServer.Data;
using Project = TalbeRio.Connect.Model.Project;

namespace TalbeRio.Translation.Service
{
    /// <summary>
    /// ScheduledPlugIn registers the class with the EPiServer scheduler, which creates an instance
    /// and calls Execute on each run; the display name and description appear in admin mode.
    /// </summary>
    [ScheduledPlugIn(DisplayName = "Talberio Scheduler", Description = "This service updates translation task")]
    public class ScheduledJob : ScheduledJobBase
    {
        /// <summary>
        /// Set by Stop and polled after each job in the send loop and after each target in
        /// retrieval, so a stop takes effect only at those points; the cancel phases and doSend do
        /// not check it.
        /// </summary>
        private bool _stopSignaled;
        /// <summary>
        /// Static, so it is shared by every instance in the process: Execute returns at once while
        /// it is set, and doSendProject waits on it before sending. Both clear it in their finally
        /// blocks, and the stop paths clear it before returning.
        /// </summary>
        private static bool isRunning = false;
        /// <summary>
        /// Static lock object, so two Execute calls in the same process run their bodies one after
        /// the other; doSendProject does not take this lock and relies on isRunning alone.
        /// </summary>
        private static Object lockObject = new Object();
        /// <summary>
        /// Per-run tallies read by getJobResult: submissions started, targets imported, imports
        /// that failed, cancellations, and documents uploaded or counted as sent. initStatics
        /// zeroes them at the start of each Execute.
        /// </summary>
        private int submissionCount = 0, retrievalCount = 0, failCount = 0, cancelledCount = 0, prjDocCount = 0;
        /// <summary>
        /// Static text that getJobResult trims and appends to the result; initStatics clears it at
        /// each run start.
        /// </summary>
        private static String skippedLanguages = "";
        /// <summary>
        /// Millisecond totals from Stopwatch, written to the debug log near the end of Execute:
        /// elapsedSend covers the send loop, elapsedCancel wraps both cancel calls, elapsedCancel2
        /// covers doCancelInPD alone, elapsedRetrieve wraps doRetrieve and elapsedRetrieve2 sums
        /// the per-target import times.
        /// </summary>
        private long elapsedCancel = 0, elapsedCancel2 = 0, elapsedRetrieve = 0, elapsedRetrieve2 = 0, elapsedSend = 0;
        /// <summary>
        /// ret is the text Execute returns, starting with "OK " and ending with the counter
        /// summary; send and cancel errors append fragments to it. mailErrorMessage and
        /// mailSuccessMessage collect plain-text lines, and the success text's length decides
        /// whether SendReviewRequestEmail runs after retrieval.
        /// </summary>
        private StringBuilder ret = new StringBuilder("OK "), mailErrorMessage = new StringBuilder(), mailSuccessMessage = new StringBuilder();
        /// <summary>
        /// Structured entries with status, page name and job-plus-locale, gathered by every phase;
        /// Execute and doSendProject turn them into the HTML summary mail through ToEmailMessage.
        /// </summary>
        private List<NotifyEmailData> mailData = new List<NotifyEmailData>();
        /// <summary>
        /// Read from settings at each run: 0 cancels the targets of a group whose document text is
        /// empty, 1 or 2 create untranslated language copies in HandleEmptyDocument. A setting that
        /// does not parse leaves it at 0.
        /// </summary>
        private int createNTCopy = 0;
        /// <summary>
        /// Loaded at the start of Execute and doSendProject; doSend, SendDocToPd,
        /// HandleEmptyDocument, doRetrieve and doCancelInPD read it, so it must be loaded before
        /// any of them runs.
        /// </summary>
        private GLConfiguration config;
        /// <summary>
        /// Static four-character flag string: character 0 enables the send phase, character 1
        /// retrieval and character 2 the two cancel phases, each only when it is "1". initStatics
        /// sets "1111", and a manual trigger can replace it for one run.
        /// </summary>
        private static String jobs;

        public ScheduledJob()
        {
            // Lets admins stop a running job from admin mode; the scheduler then calls Stop.
            IsStoppable = true;

        }

        /// <summary>
        /// Called when a user clicks on Stop for a manually started job, or when ASP.NET shuts down.
        /// </summary>
        public override void Stop()
        {
            // Only raises the flag; work already inside doSend or a cancel phase carries on until
            // the next check point.
            _stopSignaled = true;

        }

        /// <summary>
        /// Called once near the end of Execute, after all phases and the summary, and only when no
        /// exception or early return cut the run short.
        /// </summary>
        private void UpdateJobStatus()
        {
            // Update all talberio jobs status
            var translationDashboardRepo = ServiceLocator.Current.GetInstance<ITranslationDashboardRepository>();
            translationDashboardRepo.UpdateTalbeRioJobStatus();
        }

        /// <summary>
        /// Called when a scheduled job executes
        /// </summary>
        /// <returns>A status message to be stored in the database log and visible from admin mode</returns>
        public override string Execute()
        {
            var translationProjectRepo = ServiceLocator.Current.GetInstance<ITranslationProjectRepository>();
            Manager.log(Constants.DEBUG, "Starting Scheduler. GLEPI12.1.3 270324", "Scheduler");

            // Checked before the lock, so a run that finds another in progress returns at once
            // instead of queueing on the lock, and leaves the flag set for that other run.
            if (isRunning)
            {
                Manager.log(Constants.DEBUG, "Another instance of the scheduler is already running in the background. Exiting.", "Scheduler");
                return "Another instance of the scheduler is already running in the background";
            }

            lock (lockObject)
            {
                // Resets counters, timings and result text and sets the phase flags to "1111"
                // before the manual override below may replace them.
                initStatics();
                isRunning = true;
                // The mail collectors are rebuilt here as well, so entries from a previous run of
                // this instance or from doSendProject do not reach this run's mails.
                ret = new StringBuilder("OK ");
                mailErrorMessage = new StringBuilder();
                mailSuccessMessage = new StringBuilder();
                mailData = new List<NotifyEmailData>();
                try
                {
                    TranslationExtensions.TestCmsUrl();
                    // A manual trigger is stored as settings: SCHEDULER_MANUAL "1" together with a
                    // four-character SCHEDULER_JOBS value replaces the phase flags for this run,
                    // so "1000" runs only the send phase. Both settings are cleared at once so the
                    // next scheduled run is back to all phases.
                    if (Manager.getGLSettingValue(Constants.SCHEDULER_MANUAL) == "1")
                    {
                        string s = Manager.getGLSettingValue(Constants.SCHEDULER_JOBS);
                        if (!string.IsNullOrWhiteSpace(s) && s.Trim().Length == 4)
                        {
                            jobs = s;
                            try
                            {
                                Manager.addOrUpdateGLSettings(Constants.SCHEDULER_MANUAL, "0");
                                Manager.addOrUpdateGLSettings(Constants.SCHEDULER_JOBS, "");
                            }
                            catch (Exception)
                            {
                                // A failure to clear the settings only logs a warning; the
                                // override still applies to this run and, because the settings
                                // stay set, to the next one too.
                                Manager.log(Constants.WARN, "IDatabaseExecutor Exception. Skipping for now", "Scheduler");
                            }
                        }
                    }

                    // Optional comma-separated list of job guids; when it is non-empty, the send
                    // loop skips every job whose guid text is not in the list. A value without a
                    // comma becomes a one-entry list.
                    string projects = Manager.getGLSettingValue(Constants.SCHEDULER_SEND_PROJECT);
                    List<string> lstProjects = new List<string>();
                    if (!string.IsNullOrWhiteSpace(projects))
                    {
                        if (projects.IndexOf(",") >= 0)
                        {
                            lstProjects = projects.Split(',').ToList<string>();
                        }
                        else
                        {
                            lstProjects.Add(projects);
                        }
                    }
                    // Raw send type; inside the loop "2" or "1" becomes sendTypeInt and any other
                    // value leaves 0. A value of 1 or 2 forces a send whatever the job status and
                    // also resends items in Error or ExportError.
                    string sendType = Manager.getGLSettingValue(Constants.SCHEDULER_SEND_TYPE);

                    int sendTypeInt = 0;
                    // Without a client nothing can be sent or fetched, so the run ends with a
                    // fixed message; the finally block still clears isRunning.
                    GLExchange pdClient = Manager.getPDWSClient();
                    if (pdClient == null)
                    {
                        return "Configuration is incorrect";
                    }

                    config = Manager.getConfiguration();
                    Int32.TryParse(Manager.getGLSettingValue(Constants.GLSETTING_NT_CREATE), out createNTCopy);
                    List<TalbeRioJob> datas = Manager.GetProjects();
                    // Upper bound on targets per run. An empty or null maxTargets becomes "0",
                    // which makes retrieval fetch nothing and stops CancelFromPD before its first
                    // batch; non-numeric text makes Convert.ToInt32 throw, and the outer catch
                    // turns that into the returned message.
                    int maxTargets = Convert.ToInt32(config.maxTargets != null && config.maxTargets.Length > 0 ? config.maxTargets : "0");
                    // Passed by ref to doRetrieve, which lowers it by one for each downloaded
                    // target it processes.
                    int targetsLeft = maxTargets;
                    Project[] pdProjects = pdClient.getProjects();
                    // An empty remote project list is treated as fatal: the exception jumps to the
                    // outer catch, whose message becomes the job result, and no phase runs.
                    if (pdProjects.Length == 0)
                    {
                        throw new Exception("Not able to get user projects. Configuration is incorrect or TalbeRio Server is not available");
                    }
                    // The remote projects are wrapped in GLProject and stored as JSON under
                    // GLSETTING_PROJECTS on every run, replacing the earlier value.
                    List<GLProject> projectList = new List<GLProject>();
                    foreach (Project p in pdProjects)
                    {
                        GLProject prj = new GLProject(p);
                        projectList.Add(prj);
                    }
                    string prjJson = JsonConvert.SerializeObject(projectList);
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_PROJECTS, prjJson);
                    // Send phase over every local job from Manager.GetProjects; the body does work
                    // only when the first phase flag is "1", but the stop check at the end of the
                    // loop runs for every job either way.
                    foreach (TalbeRioJob data in datas)
                    {
                        TalbeRioJob project = null;
                        if (jobs != null && jobs.Substring(0, 1).Equals("1"))
                        {
                            // When a send list is set, the list setting and send type are cleared
                            // as soon as a listed job is met, so the request is used once;
                            // lstProjects, already in memory, still selects the other listed jobs
                            // in this loop.
                            if (lstProjects.Count > 0)
                            {
                                if (!lstProjects.Contains(data.guid.ToString()))
                                {
                                    continue;
                                }
                                else if (!string.IsNullOrWhiteSpace(sendType))
                                {
                                    if (sendType.Trim().Equals(2.ToString()))
                                    {
                                        sendTypeInt = 2;
                                    }
                                    else if (sendType.Trim().Equals(1.ToString()))
                                    {
                                        sendTypeInt = 1;
                                    }
                                }
                                Manager.log(Constants.DEBUG, "Sending single project " + data.JobName + "(" + data.guid.ToString() + "). SendType:" + sendTypeInt.ToString(), "Scheduler");
                                Manager.addOrUpdateGLSettings(Constants.SCHEDULER_SEND_PROJECT, "");
                                Manager.addOrUpdateGLSettings(Constants.SCHEDULER_SEND_TYPE, 0.ToString());
                            }
                            // Linear scan for the remote project whose ticket equals the job's
                            // ProjectTicket.
                            Project pdProject = null;
                            foreach (Project p in pdProjects)
                            {
                                if (data.ProjectTicket.Equals(p.ticket))
                                {
                                    pdProject = p;
                                    break;
                                }
                            }
                            // A job whose project ticket has no remote match is skipped. The
                            // IndexOf check adds only one mail line per ticket even when several
                            // jobs share it.
                            if (pdProject == null)
                            {
                                Manager.log(Constants.ERROR, "TalbeRioJob with ticket " + data.ProjectTicket + " not found. Submission:" + data.JobName, "Send()");
                                if (mailErrorMessage.ToString().IndexOf(data.ProjectTicket) < 0)
                                {
                                    mailErrorMessage.Append("\n TalbeRioJob with ticket " + data.ProjectTicket + " not found");
                                }
                                continue;
                            }
                            Stopwatch t = Stopwatch.StartNew();
                            // Statuses are compared as ints, so this depends on the enum order: a
                            // job whose status comes before Sent is sent on every run, and a job
                            // at Sent or later is sent only when sendTypeInt is 1 or 2.
                            if ((int)(data.Status) < (int)(TranslationStatus.Sent) || sendTypeInt > 0)
                            {
                                project = data;
                                doSend(project, pdProject, pdClient, sendTypeInt);
                            }
                            t.Stop();
                            // Only jobs that reached the send step add time here; skipped jobs add
                            // close to nothing.
                            this.elapsedSend += t.ElapsedMilliseconds;
                        }
                        // Checked after each job, including skipped ones; returning here skips
                        // cancellation and retrieval, while the finally block still runs.
                        if (_stopSignaled)
                        {
                            Manager.log("Scheduler forced stop 1");
                            isRunning = false;
                            return "Job stopped. " + getJobResult();
                        }
                    }
                    Manager.log(Constants.DEBUG, "Finished Sending Job", "Scheduler()");

                    Stopwatch t1 = Stopwatch.StartNew();
                    // CancelFromPD runs first and CancelInPD second, and both run before
                    // retrieval, which does not download items whose status is ToCancel or
                    // Cancelled.
                    if (jobs != null && jobs.Substring(2, 1).Equals("1"))
                    {
                        Manager.log(Constants.DEBUG, "Starting CancelFromPD Job", "Scheduler()");
                        doCancelFromPD(pdClient, maxTargets);
                        Manager.log(Constants.DEBUG, "Finished CancelFromPD Job. Starting CancelInPD", "Scheduler()");
                        doCancelInPD(pdClient);
                        Manager.log(Constants.DEBUG, "Finished CancelInPD Job", "Scheduler()");
                    }
                    t1.Stop();
                    this.elapsedCancel += t1.ElapsedMilliseconds;

                    Stopwatch t2 = Stopwatch.StartNew();
                    if (jobs != null && jobs.Substring(1, 1).Equals("1"))
                    {
                        Manager.log(Constants.DEBUG, "Starting Retrieve Job", "Scheduler()");
                        // targetsLeft is shared by ref, so the budget from maxTargets bounds what
                        // retrieval requests. A non-null result with isRunning already cleared
                        // means a stop was seen inside doRetrieve, and that text becomes the job
                        // result.
                        String result = doRetrieve(pdClient, ref targetsLeft);

                        Manager.log(Constants.WARN, "Finished Retrieve Job", "Scheduler");
                        if (!isRunning && result != null)
                        {
                            return result;
                        }
                    }
                    t2.Stop();
                    this.elapsedRetrieve += t2.ElapsedMilliseconds;
                    Manager.log(Constants.DEBUG, "Time elapsed: Send:" + elapsedSend.ToString() + ". CancelInPD:" + elapsedCancel2.ToString() + ". CancelFromPD: " + elapsedCancel.ToString() + ". Retrieve:" + elapsedRetrieve.ToString() + ". Import:" + elapsedRetrieve2.ToString(), "Scheduler");
                    ret.Append(getJobResult());
                    Manager.log(Constants.DEBUG, "Finished. Updating job statuses.", "Scheduler");
                    UpdateJobStatus();

                    // handle email sending
                    if (mailData.Count() > 0)
                    {
                        // Error entries count toward a mail only when config.mailSendErrors is on,
                        // and other entries only when GLSETTING_SEND_SUCCESS_MAILS is "1" or
                        // "true". toSend only decides whether a mail goes out; the body is built
                        // from the whole mailData list.
                        var toSend = new List<NotifyEmailData>();
                        var gLNotificationEnabled = Manager.getGLSettingValue(Constants.GLSETTING_SEND_SUCCESS_MAILS);
                        // don't send error mails if notification is disabled.
                        if (config.mailSendErrors)
                        {
                            toSend.AddRange(mailData.Where((m) => m.Status.Equals("Error", StringComparison.CurrentCultureIgnoreCase)));
                        }
                        if (!string.IsNullOrWhiteSpace(gLNotificationEnabled))
                        {
                            if ("1".Equals(gLNotificationEnabled) || "true".Equals(gLNotificationEnabled, StringComparison.CurrentCultureIgnoreCase))
                            {
                                toSend.AddRange(mailData.Where((m) => !m.Status.Equals("Error", StringComparison.CurrentCultureIgnoreCase)));
                            }
                        }
                        if (toSend.Count > 0)
                        {
                            string dashUrl = GetDashboardUrl();
                            string body = $"<p>Hi,<br/>\r\n<br/>\r\nPlease find below summary of Scheduler results:<br/>\r\n{ToEmailMessage(mailData)}\r\n<br/>\r\nPlease Visit {dashUrl} for more details.<br/>\r\n<br/>\r\nRegards,<br/>\r\nTalbeRio Team.</p>";
                            // Manager.sendErrorMail also carries the summary mail; only the
                            // subject tells it apart from error mails.
                            Manager.sendErrorMail("TalbeRio adaptor scheduler results", body);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the phases replaces the whole result text with its message,
                    // so counts gathered so far are not returned; the message is also appended to
                    // mailErrorMessage.
                    Manager.log(5, "Scheduler", ex);
                    ret = new StringBuilder(ex.Message);
                    mailErrorMessage.Append("\n Fatal:" + ex.Message);
                }
                finally
                {
                    isRunning = false;
                    Manager.log(Constants.DEBUG, "Exiting Scheduler. Setting Lock to False.", "Scheduler");
                }
            }
            isRunning = false;
            return ret.ToString();
        }

        /// <summary>
        /// Builds the HTML summary grouped by status in first-seen order. For entries Sent A, Error
        /// B, Sent C it writes a Sent heading with A and C, then an Error heading with B, each line
        /// as the status, page name, "from" and the quoted job-and-locale text with a trailing
        /// break. Trim drops the final blank line.
        /// </summary>
        private static string ToEmailMessage(List<NotifyEmailData> mailData)
        {
            var builder = new StringBuilder();
            foreach (var status in mailData.Select(m => m.Status).Distinct())
            {
                builder.AppendLine($"<br/>{status}:<br/>");
                foreach (var m in mailData.Where(m => m.Status == status).Select(d => $"{d.Status} {d.PageName} from \"{d.JobNameLocale}\"<br/>"))
                {
                    builder.AppendLine(m);
                }
                builder.AppendLine();
            }
            return builder.ToString().Trim();
        }

        /// <summary>
        /// Builds the plain summary from the counters; the failure part appears only when failCount
        /// is positive and the cancel part only when cancelledCount is. With 3 imported, 1 failed,
        /// none cancelled, 2 documents and 1 submission it reads "Failed to import 1 targets. 3
        /// Completed target(s) imported.  2 documents(s) sent for translation. 1 submission(s)
        /// started."
        /// </summary>
        private string getJobResult()
        {
            string result = "";
            if (this.failCount > 0)
            {
                result = "Failed to import " + failCount.ToString() + " targets. ";
            }
            result += this.retrievalCount.ToString() + " Completed target(s) imported. ";
            if (this.cancelledCount > 0)
            {
                result += " " + this.cancelledCount.ToString() + " document(s) cancelled.";
            }
            result += " " + this.prjDocCount.ToString() + " documents(s) sent for translation. " + submissionCount.ToString() + " submission(s) started.";
            // skippedLanguages loses its last two characters before being added, so "de, fr, "
            // becomes "de, fr".
            if (skippedLanguages.Length > 1)
            {
                skippedLanguages = skippedLanguages.Substring(0, skippedLanguages.Length - 2);
                result += " Skipped languages: " + skippedLanguages + ".";
            }
            Manager.log(Constants.WARN, "submissionCount: " + submissionCount.ToString() + " retrievalCount: " + retrievalCount.ToString() + " failCount:" + failCount.ToString() + " cancelledCount: " + this.cancelledCount.ToString(), "Scheduler");
            return result;
        }

        /// <summary>
        /// Zeroes the per-run state and sets all phase flags at the start of each Execute;
        /// doSendProject does not call it, so the counts it raises add to whatever the instance
        /// already holds.
        /// </summary>
        void initStatics()
        {
            skippedLanguages = "";
            submissionCount = 0;
            retrievalCount = 0;
            failCount = 0;
            cancelledCount = 0;
            prjDocCount = 0;
            elapsedCancel = 0;
            elapsedCancel2 = 0;
            elapsedRetrieve = 0;
            elapsedRetrieve2 = 0;
            elapsedSend = 0;
            ret = new StringBuilder("OK ");
            mailErrorMessage = new StringBuilder();
            jobs = "1111";
        }

        /// <summary>
        /// Retrieval phase: fetches completed targets, matches each to local items by document
        /// ticket, downloads the translated file once per matching item, imports it and confirms
        /// the target remotely at most once. Returns null normally, or a "Job stopped" text when a
        /// stop is seen between targets. SendReviewRequestEmail runs at the end once any success
        /// line exists.
        /// </summary>
        public String doRetrieve(GLExchange pdClient, ref int targetsLeft)
        {
            Target[] tgts = new Target[0];
            // When GLSETTING_USERAGENT_AS_IDENTIFIER is "1" or "true", the local user agent limits
            // both which tickets are requested and which local items may take an import; otherwise
            // useragent stays null and neither filter applies.
            string useragentAsIden = Manager.getGLSettingValue(Constants.GLSETTING_USERAGENT_AS_IDENTIFIER);
            // Action for a completed target without local items: "cancel" cancels the remote
            // document, "confirm" only confirms the download, "import" imports it through the
            // target-only ImportPage overload, and any other value, including the default "skip",
            // only logs.
            string notFoundAction = Manager.getGLSettingValue(Constants.GLSETTING_TICKET_NOT_FOUND);
            if (string.IsNullOrWhiteSpace(notFoundAction))
            {
                notFoundAction = "skip";
            }
            bool useAgentIfIdentifier = "1".Equals(useragentAsIden, StringComparison.CurrentCultureIgnoreCase) || "true".Equals(useragentAsIden, StringComparison.CurrentCultureIgnoreCase);
            string useragent = null;
            if (useAgentIfIdentifier)
            {
                useragent = Manager.getUserAgent();
            }
            // With no budget left, tgts stays empty and the method returns null without further
            // work.
            if (targetsLeft > 0)
            {
                string retrieveType = Manager.getGLSettingValue(Constants.GLSETTING_RETRIEVE_TYPE);
                // "all" asks for every completed target up to the budget; otherwise only tickets
                // of items sent from here are queried, and nothing is requested when there are
                // none.
                if (retrieveType != null && retrieveType.Equals("all"))
                {
                    Manager.log(Constants.WARN, "Starting Retrieve TalbeRioJob iteration.", "Scheduler");
                    tgts = pdClient.getCompletedTargets(targetsLeft);
                }
                else
                {
                    //check for all sent datas in epi which uses the useragent (based on global settings) and get their tickets
                    List<string> sentDatasTickets = Manager.getSentDatasTickets(useragent, targetsLeft);
                    if (sentDatasTickets.Count > 0)
                    {
                        Manager.log(Constants.WARN, "Starting Retrieve TalbeRioJob iteration for " + sentDatasTickets.Count.ToString() + " document tickets", "Scheduler");
                        tgts = pdClient.getCompletedTargetsByDocuments(sentDatasTickets.ToArray(), targetsLeft);
                    }
                    else
                    {
                        Manager.log(Constants.DEBUG, "No document tickets found, nothing to retrieve", "Scheduler");
                    }
                }
            }
            // A result whose first element is null is handled like an empty one.
            if (tgts != null && tgts.Length > 0 && tgts[0] != null)
            {
                List<TalbeRioJobItem> fullData = new List<TalbeRioJobItem>();
                Manager.log(Constants.DEBUG, tgts.Length.ToString() + " Completed target(s) found on PD", "Scheduler");
                for (int targetIdx = 0; targetIdx < tgts.Length; targetIdx++)
                {
                    Manager.log(Constants.DEBUG, "Processing " + (targetIdx + 1).ToString() + " of " + tgts.Length.ToString() + " targets.", "Scheduler");

                    try
                    {
                        // Created fresh for each target, so a target's download is confirmed at
                        // most once even when several local items share its ticket.
                        HashSet<string> confirmedTickets = new HashSet<string>();
                        String confirmResponse = string.Empty;
                        // A null list means no local item for this document ticket; that branch
                        // always ends with continue.
                        List<TalbeRioJobItem> datas = Manager.getDatasFromRemoteId(tgts[targetIdx].documentTicket, useragent);
                        if (datas == null)
                        {
                            Manager.log(Constants.WARN, "Ticket " + tgts[targetIdx].documentTicket + "(" + tgts[targetIdx].documentName + ":" + tgts[targetIdx].ticket + ":" + tgts[targetIdx].submissionName + ") not found", "Scheduler");
                            if (notFoundAction.Equals("cancel"))
                            {
                                // The cancel action works on the document ticket, while the
                                // confirm action below uses the target ticket.
                                String cancelState = pdClient.cancelDocument(tgts[targetIdx].documentTicket);
                                Manager.log(Constants.WARN, "Cancelled target: " + cancelState + " for content: " + tgts[targetIdx].documentName, "Scheduler");
                                this.mailSuccessMessage.Append("Cancelled non existing target " + tgts[targetIdx].documentTicket + "(" + tgts[targetIdx].documentName + ":" + tgts[targetIdx].ticket + ":" + tgts[targetIdx].submissionName + ") \n");
                                mailData.Add(new NotifyEmailData { Status = "Cancelled", PageName = tgts[targetIdx].documentName, JobNameLocale = tgts[targetIdx].submissionName + " [" + tgts[targetIdx].targetLocale + "]" });

                            }
                            else if (notFoundAction.Equals("confirm"))
                            {
                                String confirmState = pdClient.sendDownloadConfirmation(tgts[targetIdx].ticket);
                                Manager.log(Constants.WARN, "Download Confirmation sent: " + confirmState + " for content: " + tgts[targetIdx].documentName, "Scheduler");
                                this.mailSuccessMessage.Append("Confirmed non existing target " + tgts[targetIdx].documentTicket + "(" + tgts[targetIdx].documentName + ":" + tgts[targetIdx].ticket + ":" + tgts[targetIdx].submissionName + ") \n");
                                mailData.Add(new NotifyEmailData { Status = "Confirmed", PageName = tgts[targetIdx].documentName, JobNameLocale = tgts[targetIdx].submissionName + " [" + tgts[targetIdx].targetLocale + "]" });
                            }
                            else if (notFoundAction.Equals("import"))
                            {
                                Manager.log(Constants.DEBUG, "Downloading Target with ticket:" + tgts[targetIdx].ticket, "Scheduler");
                                try
                                {
                                    MemoryStream ms = pdClient.downloadCompletedTarget(tgts[targetIdx].ticket);
                                    if (ms == null)
                                    {
                                        String errorMsg = "Exception while downloading target " + tgts[targetIdx].ticket + "; Language:" + tgts[targetIdx].targetLocale;
                                        Manager.log(Constants.ERROR, errorMsg, "Scheduler");
                                        mailErrorMessage.Append("\n " + errorMsg);
                                        continue;
                                    }
                                    else
                                    {
                                        Manager.log(Constants.DEBUG, "Target downloaded ", "Scheduler");
                                    }
                                    byte[] data = ms.ToArray();
                                    Stopwatch t4 = Stopwatch.StartNew();

                                    Manager.log(Constants.DEBUG, "Importing non existing target " + tgts[targetIdx].documentName + " for lang: " + tgts[targetIdx].targetLocale, "Scheduler");
                                    int outDatasToImport = 0;
                                    try
                                    {
                                        // The target-only overload returns a status code and
                                        // writes its messages into the two mail builders passed by
                                        // ref.
                                        outDatasToImport = Manager.ImportPage(tgts[targetIdx], data, ref mailErrorMessage, ref mailSuccessMessage);
                                    }
                                    catch (Exception e)
                                    {
                                        Manager.log(Constants.ERROR, "Error when importing " + tgts[targetIdx].documentName + " with ticket: " + tgts[targetIdx].ticket, "Scheduler", e);
                                    }
                                    // Only a return value of 9 counts as imported and triggers
                                    // confirmation. Any other value, including the 0 left when
                                    // ImportPage throws, adds to failCount, and 15 or 17 also add
                                    // an Error mail entry.
                                    if (outDatasToImport == 9)
                                    {
                                        retrievalCount++;
                                        mailData.Add(new NotifyEmailData { Status = "Imported", PageName = tgts[targetIdx].documentName, JobNameLocale = tgts[targetIdx].submissionName + " [" + tgts[targetIdx].targetLocale + "]" });
                                        if (!confirmedTickets.Contains(tgts[targetIdx].ticket))
                                        {
                                            confirmedTickets.Add(tgts[targetIdx].ticket);
                                            confirmResponse = pdClient.sendDownloadConfirmation(tgts[targetIdx].ticket);
                                        }
                                        Manager.log(Constants.WARN, "Download Confirmation: " + confirmResponse + " for content: " + tgts[targetIdx].documentName + " Retrieval Count: " + retrievalCount.ToString(), "Scheduler");
                                        mailSuccessMessage.Append("Retrieved " + tgts[targetIdx].documentName + " in language " + tgts[targetIdx].targetLocale + " from submission " + tgts[targetIdx].submissionName + " \n");
                                      
                                        mailData.Add(new NotifyEmailData { Status = "Retrieved", PageName = tgts[targetIdx].documentName, JobNameLocale = tgts[targetIdx].submissionName + " [" + tgts[targetIdx].targetLocale + "]" });
                                    }
                                    else
                                    {
                                        failCount++;
                                        Manager.log(Constants.DEBUG, "Not imported, not sending confirmation. Fail count: " + failCount.ToString(), "Scheduler");
                                        if (outDatasToImport == 15 || outDatasToImport == 17)
                                        {
                                            mailData.Add(new NotifyEmailData { Status = "Error", PageName = "occurred while importing non existing target " + tgts[targetIdx].documentName, JobNameLocale = tgts[targetIdx].submissionName + " [" + tgts[targetIdx].targetLocale + "]" });
                                        }
                                    }
                                    t4.Stop();
                                    elapsedRetrieve2 += t4.ElapsedMilliseconds;

                                    // The budget is spent for each processed download whether or
                                    // not the import succeeded; a null stream or a download
                                    // exception skips this step.
                                    targetsLeft = targetsLeft - 1;
                                }
                                catch (Exception e)
                                {
                                    String msg = "Exception while downloading target " + tgts[targetIdx].documentTicket + "; EX:" + e.Message + "; Language:" + tgts[targetIdx].targetLocale + "; Target:" + tgts[targetIdx].ticket;
                                    Manager.log(Constants.ERROR, msg, "Scheduler");
                                    mailErrorMessage.Append("\n " + msg);
                                    mailData.Add(new NotifyEmailData { Status = "Error", PageName = "occurred while retriving " + tgts[targetIdx].documentName, JobNameLocale = tgts[targetIdx].submissionName + " [" + tgts[targetIdx].targetLocale + "]" });
                                    continue;
                                }
                            }
                            else
                            {
                                Manager.log(Constants.WARN, "Skipping target " + tgts[targetIdx].documentTicket + "(" + tgts[targetIdx].documentName + ":" + tgts[targetIdx].ticket + ":" + tgts[targetIdx].submissionName + ")", "Scheduler");
                            }
                            continue;
                        }
                        // project is cached across items and reloaded only when the workId differs
                        // from the previous item's, so consecutive items of one job need one
                        // lookup.
                        TalbeRioJob project = null;
                        foreach (TalbeRioJobItem data in datas)
                        {
                            if (project == null || !data.workId.Equals(project.workId))
                            {
                                project = Manager.getProjectByWorkId(data.workId);
                            }
                            // A mapped language shorter than two characters means the item's
                            // language is not in the map, and that item is skipped.
                            string epiTargetLang = Manager.getPDLanguage(data.projectLanguage);
                            if (epiTargetLang.Length < 2)
                            {
                                Manager.log(3, "TalbeRioJob's target language '" + data.projectLanguage + "' not found in language map. Targets will be skipped", "Scheduler");
                                continue;
                            }
                            // An item carrying a non-null user agent different from the current
                            // one is skipped; when either value is null the check passes.
                            if (useragent != null && data.userAgent != null && !data.userAgent.Equals(useragent))
                            {
                                Manager.log(3, "Item's userAgent '" + data.userAgent + "' is not equal to current " + useragent, "Scheduler");
                                continue;
                            }
                            // Underscores in the target locale become hyphens, so "de_DE" matches
                            // the mapped "de-DE"; only items for this target's language are
                            // imported.
                            if (epiTargetLang.Equals(tgts[targetIdx].targetLocale.Replace("_", "-")))
                            {
                                // Added before any status check, so items that are later skipped
                                // as cancelled or that fail to import are still passed to
                                // SendReviewRequestEmail.
                                fullData.Add(data);
                                try
                                {
                                    // Items waiting for or already in cancellation are neither
                                    // downloaded nor imported.
                                    if (data.status != (int)(TranslationStatus.ToCancel) && data.status != (int)(TranslationStatus.Cancelled))
                                    {
                                        Manager.log(Constants.WARN, "Iterations for translation  " + data.pageType + ": " + data.pageName + ". Lang:" + data.projectLanguage + "@" + epiTargetLang + "; RemoteId:" + data.remoteId, "Scheduler");
                                        Manager.log(Constants.DEBUG, "Downloading Target with ticket:" + tgts[targetIdx].ticket, "Scheduler");
                                        try
                                        {
                                            // The same target file is downloaded again for each
                                            // local item matching it.
                                            MemoryStream ms = pdClient.downloadCompletedTarget(tgts[targetIdx].ticket);
                                            if (ms == null)
                                            {
                                                String errorMsg = "Exception while downloading target " + tgts[targetIdx].ticket + "; Language:" + data.projectLanguage + "; Target:" + data.asString();
                                                Manager.log(Constants.ERROR, errorMsg, "Scheduler");
                                                mailErrorMessage.Append("\n " + errorMsg);
                                                continue;
                                            }
                                            else
                                            {
                                                Manager.log(Constants.DEBUG, "Target downloaded ", "Scheduler");
                                            }
                                            byte[] data1 = ms.ToArray();
                                            Stopwatch t3 = Stopwatch.StartNew();

                                            Manager.log(Constants.DEBUG, "Importing " + data.pageType + ": " + data.pageName + " with id: " + data.pageLink + " for lang: " + data.projectLanguage, "Scheduler");
                                            TalbeRioJobItem updatedData = null;
                                            try
                                            {
                                                TranslationProjectSerialized transProj = project.getTranslationProject();
                                                // The job's PostTranslationAction text is parsed
                                                // into the enum by name, and the enum's zero value
                                                // is used when the job has none. An unknown name
                                                // throws, which the catch below logs, leaving
                                                // updatedData null.
                                                updatedData = Manager.ImportPage(project, data, data1, transProj != null && !string.IsNullOrWhiteSpace(transProj.PostTranslationAction) ? (PostTranslationAction)Enum.Parse(typeof(PostTranslationAction), transProj.PostTranslationAction) : 0, ref mailErrorMessage, ref mailSuccessMessage);
                                            }
                                            catch (Exception e)
                                            {
                                                Manager.log(Constants.ERROR, "Error when importing " + data.pageType + ": " + data.pageName + " with id: " + data.pageLink, "Scheduler", e);
                                            }

                                            // Success means the returned item's status is
                                            // Imported; only then is the target confirmed and
                                            // retrievalCount raised.
                                            if (updatedData != null && updatedData.status == (int)(TranslationStatus.Imported))
                                            {
                                                retrievalCount++;
                                                mailData.Add(new NotifyEmailData { Status = "Imported", PageName = data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                                                if (!confirmedTickets.Contains(tgts[targetIdx].ticket))
                                                {
                                                    confirmedTickets.Add(tgts[targetIdx].ticket);
                                                    confirmResponse = pdClient.sendDownloadConfirmation(tgts[targetIdx].ticket);
                                                }
                                                Manager.log(Constants.WARN, "Download Confirmation: " + confirmResponse + " for content: " + data.pageName + " Retrieval Count: " + retrievalCount.ToString(), "Scheduler");
                                                mailSuccessMessage.Append("Retrieved " + data.pageName + " (" + data.pageLink + ") in language " + data.projectLanguage + " from submission " + data.subname + " \n");
                                                mailData.Add(new NotifyEmailData { Status = "Retrieved", PageName = data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                                            }
                                            else
                                            {
                                                failCount++;
                                                Manager.log(Constants.DEBUG, "Not imported, not sending confirmation. Fail count: " + failCount.ToString(), "Scheduler");
                                                Manager.updateSentItemData2(updatedData, updatedData.status, config.scheduleruser);
                                                mailData.Add(new NotifyEmailData { Status = "Error", PageName = "occurred while importing " + data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                                            }
                                            t3.Stop();
                                            elapsedRetrieve2 += t3.ElapsedMilliseconds;

                                            targetsLeft = targetsLeft - 1;
                                        }
                                        catch (Exception e)
                                        {
                                            String msg = "Exception while downloading target " + tgts[targetIdx].documentTicket + "; EX:" + e.Message + "; Language:" + data.projectLanguage + "; Target:" + data.asString();
                                            Manager.log(Constants.ERROR, msg, "Scheduler");
                                            mailErrorMessage.Append("\n " + msg);
                                            // After a download exception the item's status is
                                            // written as 0 under the scheduler user, and
                                            // processing moves to the next item.
                                            Manager.updateSentItemData2(data, 0, config.scheduleruser);
                                            mailData.Add(new NotifyEmailData { Status = "Error", PageName = "occurred while retriving " + data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                                            continue;
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failure outside the download step is also noted in ret, so
                                    // it shows up in the job result.
                                    ret.Append(" " + data.pageName + " error while downloading.");
                                    String msg = "Exception while working with target; EX:" + e.Message + "; Language:" + data.projectLanguage + "; Target:" + data.asString();
                                    Manager.log(Constants.ERROR, msg, "Scheduler", e);
                                    Manager.updateSentItemData2(data, 0, config.scheduleruser);
                                    mailErrorMessage.Append("\n " + msg);
                                    mailData.Add(new NotifyEmailData { Status = "Error", PageName = "occurred while retriving " + data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.log(Constants.ERROR, "Scheduler", ex);
                    }
                    // Stop is checked after each target; returning here also skips
                    // SendReviewRequestEmail for targets already imported.
                    if (_stopSignaled)
                    {
                        Manager.log("Scheduler forced stop 4");
                        isRunning = false;
                        return "Job stopped. " + getJobResult();
                    }
                }

                // A length above 5 means at least one success line was recorded, whether by this
                // method or by the send and cancel phases earlier in the run.
                if (mailSuccessMessage.Length > 5)
                {
                    SendReviewRequestEmail(fullData);
                }
            }
            return null;
        }

        /// <summary>
        /// Sends one mail per job and target language listing the distinct page lines for those
        /// items. Recipients are the comma-separated Reviewers of the language mapping whose
        /// isTarget is "true" and whose locale equals the language ignoring case; languages without
        /// such a mapping or without addresses get no mail.
        /// </summary>
        static void SendReviewRequestEmail(List<TalbeRioJobItem> fullData)
        {
            // Each distinct workId is resolved to its job once; the query is lazy, so the lookups
            // happen while the loop below enumerates it.
            var projects = fullData.Select((TalbeRioJobItem d) => d.workId).Distinct().Select((Guid workId) => Manager.getProjectByWorkId(workId));

            var mailContent = new StringBuilder();
            foreach (TalbeRioJob project in projects)
            {
                var jItems = fullData.Where((TalbeRioJobItem d) => d.workId == project.workId);
                foreach (string lang in jItems.Select((TalbeRioJobItem d) => d.projectLanguage).Distinct())
                {
                    var langItems = jItems.Where((TalbeRioJobItem j) => j.projectLanguage == lang);
                    var itemList = string.Join(Environment.NewLine,
                        langItems.Select((TalbeRioJobItem d) => (string)$"{d.pageName} from \"{project.JobName} [{lang}]\"<br/>").Distinct());
                    var emailBody =
                        $"<p>Dear,<br/>\r\n<br/>\r\nBelow are the pages sent to TalbeRio for translations are now ready for your review.<br/>\r\n<br/>\r\n{itemList}\r\n<br/>\r\n<br/>\r\nPlease visit {GetDashboardUrl()} for futher actions.<br/>\r\n<br/>\r\nThanks,<br/>\r\nTalbeRio team.</p>";
                    var targetLangMapping = Manager.getTargetLanguages().FirstOrDefault(l => l.isTarget.Equals("true", StringComparison.OrdinalIgnoreCase) && l.EPiLanguageLocale.Equals(lang, StringComparison.OrdinalIgnoreCase));
                    if (targetLangMapping != null && targetLangMapping.Reviewers != null)
                    {
                        // Empty entries between commas are dropped; spaces around addresses are
                        // kept as they are.
                        var toEmails = targetLangMapping.Reviewers.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        if (toEmails.Count() > 0)
                        {
                            var emailService = new EmailService();
                            emailService.Send("Your translations are now ready for review", emailBody, toEmails);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Cancels remotely every local item in ToCancel, one call per item with its mapped remote
        /// language. Items without a remoteId are marked Cancelled with no remote call. A null
        /// reply from cancelDocument puts the item back to Sent, and an exception still marks it
        /// Cancelled locally while the error is mailed.
        /// </summary>
        public void doCancelInPD(GLExchange pdClient)
        {
            Stopwatch t = Stopwatch.StartNew();
            List<TalbeRioJobItem> datasMarkedForCancel = Manager.GetProjectDatasByStatus((int)TranslationStatus.ToCancel);
            foreach (TalbeRioJobItem data in datasMarkedForCancel)
            {
                try
                {

                    Manager.log(Constants.DEBUG, "Cancelling target " + data.remoteId + " from submission " + data.subname, "Scheduler");
                    if (data.remoteId == null)
                    {
                        Manager.setItemDataStatus(data, TranslationStatus.Cancelled, config.scheduleruser);
                        cancelledCount++;
                        Manager.log(Constants.WARN, "Cancelled target " + data.pageName + " (" + data.pageLink + "," + data.remoteId + ") from submission " + data.subname + ". No remoteId. Cancelled Count: " + cancelledCount.ToString(), "Scheduler");
                        mailSuccessMessage.Append("Cancelled target " + data.pageName + " (" + data.pageLink + "," + data.remoteId + ") from submission " + data.subname + ". No remoteId \n");
                        mailData.Add(new NotifyEmailData { Status = "Cancelled", PageName = data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                        continue;
                    }
                    if (pdClient.cancelDocument(data.remoteId, Manager.getPDLanguage(data.projectLanguage)) != null)
                    {
                        
                        Manager.setItemDataStatus(data, TranslationStatus.Cancelled, config.scheduleruser);
                        cancelledCount++;
                        Manager.log(Constants.WARN, "Cancelled target " + data.pageName + "(" + data.pageLink + ", " + data.remoteId + ") from submission " + data.subname + " in PD. Cancelled Count: " + cancelledCount.ToString(), "Scheduler");
                        mailSuccessMessage.Append("Cancelled target " + data.pageName + " (" + data.pageLink + "," + data.remoteId + ") from submission " + data.subname + " in PD \n");
                        mailData.Add(new NotifyEmailData { Status = "Cancelled", PageName = data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                    }
                    else
                    {
                        Manager.log(Constants.WARN, "Target " + data.pageName + "(" + data.pageLink + ", " + data.remoteId + ") from submission " + data.subname + " cannot be cancelled in PD", "Scheduler");
                        ret.Append(" " + data.pageLink + " cannot be cancelled in TalbeRio");
                        // A refused cancel is noted in the job result and the item returns to
                        // Sent, so it no longer counts as waiting for cancellation.
                        Manager.setItemDataStatus(data, TranslationStatus.Sent, config.scheduleruser);
                    }
                }
                catch (Exception e)
                {
                    String msg = "Exception cancelling target. EX:" + e.Message + ". Target:" + data.asString();
                    Manager.log(3, msg, "doCancel()");
                    mailErrorMessage.Append("\n " + msg);
                    // Even when the remote call throws, the item ends as Cancelled locally.
                    Manager.setItemDataStatus(data, TranslationStatus.Cancelled, config.scheduleruser);
                }
            }
            t.Stop();
            this.elapsedCancel2 += t.ElapsedMilliseconds;
        }

        /// <summary>
        /// Collects local language jobs in Sent, Error or ImportError, maps them to their parent
        /// jobs' remote submission ids, and asks the service for cancelled targets of those
        /// submissions in batches of ten. Each returned target goes to
        /// Manager.cancelTargetByRemoteId, and only targets it accepts raise cancelledCount.
        /// </summary>
        public void doCancelFromPD(GLExchange pdClient, int maxTargets)
        {
            TranslationStatus[] sent_created = new TranslationStatus[] { TranslationStatus.Created, TranslationStatus.Sent };
            {
                using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
                {
                    // Guid.Parse throws on a TalbeRioJobId that is not a guid, which ends the run
                    // through Execute's catch.
                    List<Guid> sentJobIds = store.Items<TalbeRioLanguageJob>().Where(x => x.Status == TranslationStatus.Sent || x.Status == TranslationStatus.Error 
                    || x.Status == TranslationStatus.ImportError).ToList().Distinct().Select(x => Guid.Parse(x.TalbeRioJobId)).ToList();

                    if (sentJobIds != null && sentJobIds.Count() > 0)
                    {
                        using (var jobstore = GetDBMethods.getStore("TalbeRioJob"))
                        {
                            // Only jobs with a remoteId take part, and that remoteId is sent as
                            // the submission ticket.
                            List<String> sentProjectTickets = jobstore.Items<TalbeRioJob>().Where(x => sentJobIds.Contains(x.guid) && x.remoteId != null).Select(x => x.remoteId).ToList();
                            if (sentProjectTickets != null && sentProjectTickets.Count() > 0)
                            {
                                Manager.log(Constants.WARN, sentProjectTickets.Count.ToString() + " sent jobs to check for cancelled targets", "Scheduler");
                                // With 25 tickets, batches start at 0, 10 and 20. Each request
                                // asks for at most maxTargets minus the cancellations counted so
                                // far, and the loop ends once cancelledCount reaches maxTargets;
                                // cancelledCount may already hold cancellations from the send
                                // phase, which shrinks this budget.
                                int BATCHSIZE = 10;
                                int pil = 0;
                                while (pil < sentProjectTickets.Count && cancelledCount < maxTargets)
                                {
                                    IEnumerable<String> subset = sentProjectTickets.Skip(pil).Take(BATCHSIZE);
                                    pil = pil + BATCHSIZE;
                                    Target[] tgts = pdClient.getCancelledTargetsBySubmissions(subset.ToArray(), maxTargets - cancelledCount);
                                    if (tgts != null && tgts.Length > 0 && tgts[0] != null)
                                    {
                                        Manager.log(Constants.WARN, tgts.Length.ToString() + " Cancelled target(s) found on PD for " + subset.Count().ToString() + " submissions out of " + sentProjectTickets.Count().ToString() + " total", "Scheduler");
                                        int tCount = 0;
                                        for (int i = 0; i < tgts.Length; i++)
                                        {
                                            // A target counts only when the local cancel reports
                                            // success, so targets without local items do not use
                                            // the budget.
                                            if (Manager.cancelTargetByRemoteId(tgts[i].documentTicket, tgts[i].targetLocale))
                                            {
                                                tCount++;
                                                this.mailSuccessMessage.Append("Cancelled target " + tgts[i].documentName + " (" + tgts[i].documentTicket + ") in locale " + tgts[i].targetLocale + " from PD \n");
                                            }
                                        }
                                        Manager.log(Constants.DEBUG, tCount.ToString() + " Targets cancelled", "Scheduler");
                                        cancelledCount += tCount;
                                    }
                                    else
                                    {
                                        Manager.log(Constants.WARN, "No cancelled target(s) found on PD for " + subset.Count().ToString() + " submissions out of " + sentProjectTickets.Count().ToString() + " total", "Scheduler");
                                    }
                                }
                            }
                            else
                            {
                                Manager.log(Constants.DEBUG, "No Sent jobs to check for cancelled targets", "Scheduler");
                            }
                        }
                    }
                    else
                    {
                        Manager.log(Constants.DEBUG, "No Sent language jobs to check for cancelled targets", "Scheduler");
                    }
                }
            }
        }

        /// <summary>
        /// Use this method to manually trigger the sending of your TalbeRioJob
        /// </summary>
        /// <param name="projectId">ID (guid) of the TalbeRioJob</param>
        /// <returns>TalbeRioJob info that was executed</returns>
        public TalbeRioJob doSendProject(Guid projectId, int sendType, bool isSendInBackground = false, List<TalbeRioJobItemWithData> itemsToCreate = null)
        {
            int MAXRETRIES = 90;
            int idx = 0;
            while (isRunning && idx < MAXRETRIES)
            {
                Thread.Sleep(20000);
                idx++;
                Manager.log(Constants.WARN, "Waiting for job to finish (" + idx.ToString() + "/" + MAXRETRIES.ToString() + ")", "doSendProject(" + projectId.ToString() + ")");
            }
            if (isRunning)
            {
                Manager.log(Constants.DEBUG, "Project " + projectId.ToString() + " cannot be sent. Scheduled job is still running (waited for 30 mins). Submission will be sent with next scheduler run", "doSendProject(" + projectId.ToString() + ")");
                return null;
            }
            // From here until the finally block clears the flag, Execute returns at once with its
            // "already running" message.
            isRunning = true;
            mailErrorMessage = new StringBuilder();
            mailSuccessMessage = new StringBuilder();
            mailData = new List<NotifyEmailData>();
            TalbeRioJob project = null;
            try
            {
                project = Manager.GetTranslationProject2(projectId);
                // Jobs in other statuses are only logged and returned unchanged.
                if (project.Status == TranslationStatus.Created || project.Status == TranslationStatus.WaitingToSend || project.Status == TranslationStatus.ExportError)
                {
                    GLExchange pdClient = Manager.getPDWSClient();
                    if (pdClient != null)
                    {
                        config = Manager.getConfiguration();
                        Int32.TryParse(Manager.getGLSettingValue(Constants.GLSETTING_NT_CREATE), out createNTCopy);
                        Project[] pdProjects = pdClient.getProjects();
                        Project pdProject = null;
                        foreach (Project p in pdProjects)
                        {
                            if (project.ProjectTicket.Equals(p.ticket))
                            {
                                pdProject = p;
                                break;
                            }
                        }
                        if (pdProject == null)
                        {
                            Manager.log(3, "TalbeRioJob with ticket " + project.ProjectTicket + " not found. Submission:" + project.JobName, "Send()");
                            if (mailErrorMessage.ToString().IndexOf(project.ProjectTicket) < 0)
                            {
                                mailErrorMessage.Append("\n TalbeRioJob with ticket " + project.ProjectTicket + " not found");
                            }
                            // Returning here skips the error and summary mails below, though
                            // finally still clears isRunning.
                            return null;
                        }
                        doSend(project, pdProject, pdClient, sendType, itemsToCreate);
                    }
                }
                else
                {
                    Manager.log(Constants.DEBUG, "Project " + project.JobName + " is already processed. Status:" + project.Status.ToString(), "doSendProject(" + projectId.ToString() + ")");
                }
            }
            catch (Exception e)
            {
                String msg = "Exception sending targets of project " + projectId.ToString() + ". EX:" + e.Message;
                Manager.log(3, msg, "doSendProject()", e);
                mailErrorMessage.Append("\n " + msg);
                // A failed send returns null, while the error text is still mailed below.
                project = null;
            }
            finally
            {
                isRunning = false;
            }
            // A length above 5 is taken as at least one error line having been recorded.
            if (mailErrorMessage.Length > 5)
            {
                Manager.sendErrorMail("Errors in TalbeRio adaptor", mailErrorMessage.ToString());
            }
            if (mailData.Any())
            {
                string body = $"<p>Hi,<br/>\r\n<br/>\r\nPlease find below summary of Scheduler results:<br/>\r\n{ToEmailMessage(mailData)}\r\n<br/>\r\nPlease Visit {ScheduledJob.GetDashboardUrl()} for more details.<br/>\r\n<br/>\r\nRegards,<br/>\r\nTalbeRio Team.</p>";
                // Only the subject differs between foreground and background sends.
                if (!isSendInBackground)
                {
                    Manager.sendErrorMail("TalbeRio adaptor scheduler results", body);
                }
                else
                {
                    Manager.sendErrorMail("TalbeRio Adapter Background job results", body);
                }
            }
            return project;
        }

        /// <summary>
        /// Turns per-link item lists into send groups. With either grouping flag on, Block items
        /// that have a parentLink are held back as children; everything else becomes a group keyed
        /// by baseLink. Up to depth passes then attach each held block: to its parent's group when
        /// the parent is a Block and groupParentBlocks is on, or a Page and groupBlocks is on;
        /// otherwise it becomes a group of its own, and blocks whose parent was placed earlier
        /// follow into that parent's target group.
        /// </summary>
        public Dictionary<string, GroupedSubmissionTarget> joinParentChilds(Dictionary<string, List<TalbeRioJobItem>> groupedItems, bool groupBlocks, bool groupParentBlocks, int depth)
        {
            Dictionary<string, GroupedSubmissionTarget> joinedItems = new Dictionary<string, GroupedSubmissionTarget>();
            Dictionary<string, List<TalbeRioJobItem>> controlChilds = new Dictionary<string, List<TalbeRioJobItem>>();
            foreach (string k in groupedItems.Keys)
            {
                List<TalbeRioJobItem> v = groupedItems[k];
                // The list's first item stands for all items grouped under that link.
                if ((groupBlocks || groupParentBlocks) && v[0].pageType.Equals("Block") && !string.IsNullOrWhiteSpace(v[0].parentLink))
                {
                    controlChilds.Add(v[0].baseLink, groupedItems[k]);
                }
                else
                {
                    GroupedSubmissionTarget st = new GroupedSubmissionTarget { parent = v[0], groupWithSameLinks = v };
                    joinedItems.Add(v[0].baseLink, st);
                }
            }
            Dictionary<string, String> markProcessed = new Dictionary<string, string>();
            // Repeated passes let chains resolve in any dictionary order: for page P, block B
            // under P and block C under B, if C comes first it finds neither parent and waits, B
            // joins P's group, and the next pass attaches C to P's group through markProcessed.
            // Passes stop early once every held block is placed.
            for (int idx = 0; idx < depth; idx++)
            {
                foreach (string k in controlChilds.Keys)
                {
                    if (!markProcessed.ContainsKey(k))
                    {
                        TalbeRioJobItem dt = controlChilds[k][0];
                        if (joinedItems.ContainsKey(dt.parentLink))
                        {
                            if (groupParentBlocks && joinedItems[dt.parentLink].parent.pageType.Equals("Block"))
                            {
                                joinedItems[dt.parentLink].childItems.Add(controlChilds[k][0].baseLink, controlChilds[k]);
                                joinedItems[dt.parentLink].childNames.Add(controlChilds[k][0].pageName);
                                markProcessed.Add(controlChilds[k][0].baseLink, dt.parentLink);
                            }
                            else if (groupBlocks && joinedItems[dt.parentLink].parent.pageType.Equals("Page"))
                            {
                                joinedItems[dt.parentLink].childItems.Add(controlChilds[k][0].baseLink, controlChilds[k]);
                                joinedItems[dt.parentLink].childNames.Add(controlChilds[k][0].pageName);
                                markProcessed.Add(controlChilds[k][0].baseLink, dt.parentLink);
                            }
                            else
                            {
                                GroupedSubmissionTarget block = new GroupedSubmissionTarget { parent = dt, groupWithSameLinks = controlChilds[k] };
                                joinedItems.Add(dt.baseLink, block);
                                markProcessed.Add(controlChilds[k][0].baseLink, dt.parentLink);
                            }
                        }
                        else if (markProcessed.ContainsKey(dt.parentLink))
                        {
                            joinedItems[markProcessed[dt.parentLink]].childItems.Add(controlChilds[k][0].baseLink, controlChilds[k]);
                            joinedItems[markProcessed[dt.parentLink]].childNames.Add(controlChilds[k][0].pageName);
                            markProcessed.Add(controlChilds[k][0].baseLink, markProcessed[dt.parentLink]);
                        }
                    }
                }
                if (markProcessed.Count == controlChilds.Count)
                {
                    break;
                }
            }
            // Blocks still unplaced after depth passes, such as those whose parent is not in this
            // send, become groups of their own; with a depth of 0 no pass runs and every held
            // block ends up here.
            if (markProcessed.Count != controlChilds.Count)
            {
                foreach (string k in controlChilds.Keys)
                {
                    if (!markProcessed.ContainsKey(k) && !joinedItems.ContainsKey(k))
                    {
                        GroupedSubmissionTarget block = new GroupedSubmissionTarget { parent = controlChilds[k][0], groupWithSameLinks = controlChilds[k] };
                        joinedItems.Add(controlChilds[k][0].baseLink, block);
                    }
                }
            }
            return joinedItems;
        }

        /// <summary>
        /// Actual logic for what to do when you click 'send'
        /// </summary>
        /// <param name="project">talberio project</param>
        /// <param name="pdProject">PD project</param>
        /// <param name="pdClient">PD Exchange client</param>
        /// <param name="sendType">Type of send: 0 - new items only, 1 or 2 - also resend items with errors.</param>
        /// <param name="itemsToCreate">Items to create manually</param>
        /// <returns>The processed project</returns>
        public TalbeRioJob doSend(TalbeRioJob project, Project pdProject, GLExchange pdClient, int sendType = 0, List<TalbeRioJobItemWithData> itemsToCreate = null)
        {
            int numItems = 0;
            Manager.log(Constants.DEBUG, "Sending targets from submission " + project.JobName, "Scheduler(" + sendType + ")");
            IContentRepository rep = ServiceLocator.Current.GetInstance<IContentRepository>();
            IContentVersionRepository icvr = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            // Due date, name and project are set here; custom attributes and instructions are
            // added below before initSubmission.
            Submission submission = new Submission();
            submission.dueDate = project.DueDate;
            submission.name = project.JobName;
            submission.project = pdProject;
            TranslationProjectSerialized transProj = project.getTranslationProject();

            // Custom attributes come from the job's saved settings. Mandatory COMBO attributes of
            // the remote project that are absent or empty get the first listed value, so values
            // "A,B,C" yield "A" and a single "A" stays "A".
            if (transProj != null)
            {
                List<CustomAttribute> pdAttrs = pdProject.customAttributes != null ? pdProject.customAttributes.ToList() : new List<CustomAttribute>();
                List<GLCustomAttribute> glAttrs = JsonConvert.DeserializeObject<GLCustomAttribute[]>(string.IsNullOrWhiteSpace(transProj.CustomAttributes) ? "[]" : transProj.CustomAttributes).ToList();
                foreach (CustomAttribute pdA in pdAttrs)
                {
                    if (pdA.mandatory && pdA.type.Equals("COMBO", StringComparison.CurrentCultureIgnoreCase))
                    {
                        GLCustomAttribute glA = glAttrs.Where((GLCustomAttribute a) => a.name.Equals(pdA.name)).FirstOrDefault();
                        if (glA == null)
                        {
                            GLCustomAttribute newAttr = new GLCustomAttribute(true, pdA.name, pdA.type, "");
                            newAttr.value = (pdA.values.IndexOf(",")) > 0 ? pdA.values.Split(',')[0] : pdA.values;
                            glAttrs.Add(newAttr);
                        }
                        else if (string.IsNullOrWhiteSpace(glA.value))
                        {
                            glA.value = (pdA.values.IndexOf(",")) > 0 ? pdA.values.Split(',')[0] : pdA.values;
                        }
                    }
                }
                // An attribute is passed on only if the remote project defines it and it has a
                // value. Among those, non-COMBO and mandatory ones always pass, and an optional
                // COMBO value passes when the project lists no values or the list contains it as a
                // substring; a repeated name keeps its first value.
                Dictionary<string, string> cAttrs = new Dictionary<string, string>();
                foreach (GLCustomAttribute a in glAttrs)
                {
                    CustomAttribute pdA = pdAttrs.Where((CustomAttribute c) => c.name.Equals(a.name)).FirstOrDefault();
                    if (pdA != null && !string.IsNullOrWhiteSpace(a.value))
                    {
                        if (pdA == null || !pdA.type.Equals("COMBO", StringComparison.CurrentCultureIgnoreCase) || pdA.mandatory
                            || !string.IsNullOrWhiteSpace(a.value) && (string.IsNullOrWhiteSpace(pdA.values) || pdA.values.IndexOf(a.value) >= 0))
                        {
                            if (!cAttrs.ContainsKey(a.name))
                            {
                                cAttrs.Add(a.name, a.value);
                            }
                            else
                            {
                                Manager.log(Constants.DEBUG, "CustomAttribute " + a.name + " already present in dict with value " + cAttrs[a.name], "Scheduler(" + a.value + ")");
                            }
                        }
                    }
                }
                submission.customAttributes = cAttrs;
            }
            if (project.remoteId != null)
            {
                submission.addTicket(project.remoteId);
            }
            bool submissionCreated = false;
            string userAgent = Manager.getUserAgent();
            string pdSourceLanguage = Manager.getPDLanguage(project.SourceLocale);
            List<LangMap> langMapping = Manager.getLanguageMapping();
            // anythingToSend turns false when a group fails with targets unsent, unless the export
            // error policy is "skipall", and that keeps the submission from starting;
            // sentSomething records that it did start.
            bool anythingToSend = true;
            bool sentSomething = false;
            Dictionary<string, List<TalbeRioJobItem>> groupedItems = new Dictionary<string, List<TalbeRioJobItem>>();
            List<TalbeRioJobItem> datas = Manager.GetProjectDatasByWorkId(project.workId);

            foreach (TalbeRioJobItem data in datas)
            {
                // Grouping by pageLink puts all language items of one content item into one list,
                // which becomes one document.
                if (data.status == (int)TranslationStatus.Created || data.status == (int)TranslationStatus.WaitingToSend)
                {
                    if (!groupedItems.ContainsKey(data.pageLink))
                    {
                        groupedItems[data.pageLink] = new List<TalbeRioJobItem>();
                    }
                    groupedItems[data.pageLink].Add(data);
                }
                else if (data.status == (int)TranslationStatus.Error || data.status == (int)TranslationStatus.ExportError)
                {
                    if (sendType == 2 || sendType == 1)
                    {
                        if (!groupedItems.ContainsKey(data.pageLink))
                        {
                            groupedItems[data.pageLink] = new List<TalbeRioJobItem>();
                        }
                        groupedItems[data.pageLink].Add(data);
                    }
                }
            }

            IContentRepository rep2 = ServiceLocator.Current.GetInstance<IContentRepository>();
            string exportError = Manager.getGLSettingValue(Constants.GLSETTING_EXPORT_ERRORS);
            string group_blocks = Manager.getGLSettingValue(Constants.GLSETTING_GROUP_BLOCKS);
            string group_parent_blocks = Manager.getGLSettingValue(Constants.GLSETTING_GROUP_PARENT_BLOCKS);
            // An absent group setting counts as on; a present value other than "1" or "true"
            // counts as off.
            bool config_blocks = group_blocks != null ? (group_blocks.Equals("1") || group_blocks.Equals("true", StringComparison.CurrentCultureIgnoreCase)) : true;
            bool config_parent_blocks = group_parent_blocks != null ? (group_parent_blocks.Equals("1") || group_parent_blocks.Equals("true", StringComparison.CurrentCultureIgnoreCase)) : true;
            // The default policy "fail" lets any group error block the submission start. "skipall"
            // sets sendType to 1 only after grouping, so it changes error handling below, not
            // which items are picked up.
            if (string.IsNullOrWhiteSpace(exportError))
            {
                exportError = "fail";
            }
            if (exportError.Equals("skipall"))
            {
                sendType = 1;
            }
            // Without saved job settings, nesting is resolved over up to 10 passes.
            int depth = transProj != null ? transProj.ReferenceDepth : 10;
            Dictionary<string, GroupedSubmissionTarget> joinedItems = joinParentChilds(groupedItems, config_blocks, config_parent_blocks, depth);
            Manager.log(Constants.DEBUG, "Iterating " + joinedItems.Keys.Count().ToString() + " groups", "Scheduler()");
            foreach (string k in joinedItems.Keys)
            {
                int datasToSend = 0;
                bool errorOccurred = false;
                // Only the group's own link items are checked for languages; child items ride
                // along in cItems.
                List<TalbeRioJobItem> itemDatas = joinedItems[k].groupWithSameLinks;
                List<string> epiTargetLocales = new List<string>();

                if (itemDatas.Count == 0)
                {
                    continue;
                }
                TalbeRioJobItem pageInfo = itemDatas[0];
                Dictionary<string, List<TalbeRioJobItem>> cItems = joinedItems[k].childItems;
                // The group's own items are added to its childItems under the group key, so cItems
                // holds parent and children alike, and fullData flattens them for status updates
                // and mail entries.
                cItems.Add(k, joinedItems[k].groupWithSameLinks);
                List<TalbeRioJobItem> fullData = new List<TalbeRioJobItem>();
                foreach (string cab in cItems.Keys)
                {
                    fullData.AddRange(cItems[cab]);
                }
                try
                {
                    // Cancels items whose language has no mapping or whose direction the remote
                    // project lacks, counts the rest in datasToSend and collects their locales.
                    CancelWhenInvalidLanguageMapping(project, pdProject, pdSourceLanguage, langMapping, ref anythingToSend, ref datasToSend, itemDatas, epiTargetLocales);
                    if (epiTargetLocales.Count > 0)
                    {
                        Manager.log(Constants.DEBUG, "Submitting " + pageInfo.pageName + ". TalbeRioJob: " + pdProject.shortcode + ". Source language: " + project.SourceLocale, "Scheduler");
                        // The submission is opened once, on the first group that has valid target
                        // languages. The instructions join the job's text, "Submitter:" with the
                        // creator and, for a Page, its path: instructions "Urgent" and path
                        // "/en/about" give "Urgent. Submitter:" then the creator, then ".
                        // Path:/en/about".
                        if (!submissionCreated)
                        {
                            string instr = project.Instructions + (project.Instructions.Length > 0 ? ". " : "") + "Submitter:" + project.Creator;
                            try
                            {
                                if (pageInfo.pageType != null && pageInfo.pageType.Equals("Page"))
                                {
                                    String path = Manager.getPagePath(ContentReference.Parse(pageInfo.pageLink));
                                    if (path != null && path.Length > 0)
                                    {
                                        instr += ". Path:" + path;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A path lookup failure is logged and the submission still opens
                                // without the path.
                                Manager.log(3, "Problem getting page path.", "doSend()", e);
                            }
                            submissionCreated = true;
                            submission.instructions = instr;
                            // Called before any upload in this method; uploadTranslatable,
                            // startSubmission and getSubmissionTickets below are called on the
                            // same client afterwards.
                            pdClient.initSubmission(submission);

                        }
                        if (joinedItems[k].childNames != null && joinedItems[k].childNames.Count > 0)
                        {
                            Manager.log(Constants.DEBUG, "Submitting " + pageInfo.pageName + " with children '" + string.Join("; ", joinedItems[k].childNames) + "'. TalbeRioJob: " + pdProject.name + ". Source language: " + project.SourceLocale, "Scheduler");
                        }
                        else
                        {
                            Manager.log(Constants.DEBUG, "Submitting " + pageInfo.pageName + " with no children. TalbeRioJob: " + pdProject.name + ". Source language: " + project.SourceLocale, "Scheduler");
                        }
                        // The helper returns the document text for the group and its children; an
                        // empty result goes to HandleEmptyDocument instead of being uploaded.
                        string docTicket = ScheduleHelper.GenerateXmlForOneItem(project, pdProject, rep, icvr, pdSourceLanguage, langMapping, anythingToSend, cItems, k, this);

                        if (string.IsNullOrEmpty(docTicket))
                        {
                            HandleEmptyDocument(project, rep, icvr, datasToSend, fullData, epiTargetLocales, pageInfo);
                        }
                        else
                        {
                            Manager.log(Constants.WARN, "Source xml:", "Scheduler", docTicket);
                            string[] tgtLangsPD = Manager.getPDLanguages(epiTargetLocales, true).ToArray();
                            Manager.log(Constants.WARN, "tgtLangs: " + (tgtLangsPD == null ? "null" : tgtLangsPD.Count().ToString()) + ":" + pageInfo, "Scheduler");
                            // When none of the locales maps to a remote language the group is
                            // skipped with an error before anything is uploaded, and its items
                            // keep their status.
                            if (tgtLangsPD.Length == 0)
                            {
                                String mdsg = "No mapped target languages found. " + pageInfo.pageType + ": " + pageInfo.pageName + "(" + pageInfo.pageLink.ToString() + ").";
                                this.ret.Append("; ERROR : " + mdsg);
                                Manager.log(Constants.ERROR, "Error during adding to submission: " + mdsg, "Scheduler");
                                mailErrorMessage.Append("\n Error during adding to submission: " + mdsg);
                                continue;
                            }
                            else
                            {
                                // A result that parses as a content reference with a non-zero ID
                                // is not uploaded, yet still counts toward prjDocCount and
                                // numItems.
                                ContentReference cr;
                                ContentReference.TryParse(docTicket, out cr);
                                if (cr == null || cr.ID == 0)
                                {
                                    byte[] bytedata = System.Text.Encoding.UTF8.GetBytes(docTicket);
                                    // The characters ; \ / : * ? " < > | & ' in the page name
                                    // become spaces before it is used in the document name.
                                    Regex rgx = new Regex("[;\\/:*?\"<>|&']");
                                    String pageName = rgx.Replace(pageInfo.pageName, " ");
                                    try
                                    {
                                        Manager.log(Constants.WARN, "Sending to PD. " + project + ":" + pdClient + ":" + datasToSend + ":" + epiTargetLocales + ":" + pageInfo + ":" + pageName, "Scheduler");
                                        // SendDocToPd lowers datasToSend by the number of locales
                                        // after uploading, so a later exception in this group sees
                                        // 0 and does not block the submission.
                                        String state = SendDocToPd(project, pdClient, pdSourceLanguage, ref datasToSend, epiTargetLocales, pageInfo, tgtLangsPD, bytedata, pageName, fullData);
                                        // The returned upload ticket is stored on every
                                        // non-cancelled item of the group, children included, and
                                        // they are set to Sent.
                                        SetStatusToSent(project, userAgent, fullData, state);
                                    }
                                    catch (Exception e)
                                    {
                                        // With sendType 1, including the "skipall" policy, a
                                        // failed upload is not treated as blocking because
                                        // datasToSend is zeroed; the rethrow still marks the
                                        // group's items ExportError below.
                                        if (sendType == 1)
                                        {
                                            datasToSend = 0;
                                        }
                                        throw new Exception("Exception in sendDocToPD", e);
                                    }
                                    prjDocCount++;
                                    numItems++;
                                }
                                else
                                {
                                    prjDocCount++;
                                    numItems++;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every item in the group, children included, is set to ExportError with the
                    // message. errorOccurred is set only when targets remain unsent; two valid
                    // locales and a failure before upload leave datasToSend at 2.
                    Manager.log(Constants.ERROR, "Exception sending parent " + pageInfo.pageName + " in sub " + project.JobName + " (" + pageInfo.pageLink + "," + pageInfo.guid.ToString() + "). Setting status to ExportError. " + (datasToSend == 0 ? "Ignoring" : "Submission will not be sent"), "doSend()", e);
                    errorOccurred = datasToSend != 0;
                    foreach (TalbeRioJobItem data in fullData)
                    {
                        data.error = "Exception sending " + data.pageName + "(" + data.pageLink + "). " + e.Message;
                        Manager.updateSentItemData2(data, (int)(TranslationStatus.ExportError), project.Creator);
                        mailErrorMessage.Append("\n Exception sending " + data.pageName + " in sub " + project.JobName + " (" + data.pageLink + "," + data.guid.ToString() + "). EX:" + e.Message);
                        mailData?.Add(new NotifyEmailData { Status = "Error", PageName = "occurred while sending "+data.pageName, JobNameLocale = data.subname + " [" + data.projectLanguage + "]" });
                    }
                }
                // Under "skipall" an error only logs; under any other policy it stops the
                // submission from starting at the end.
                if (errorOccurred)
                {
                    if (exportError != null && exportError.Equals("skipall"))
                    {
                        Manager.log(Constants.DEBUG, datasToSend.ToString() + " targets not sent. Ignoring errors", "doSend(" + pageInfo.pageName + "," + pageInfo.pageLink + "," + project.JobName + "," + pageInfo.guid.ToString() + ")");
                    }
                    else
                    {
                        anythingToSend = false;
                        Manager.log(Constants.DEBUG, datasToSend.ToString() + " targets not sent", "doSend(" + pageInfo.pageName + "," + pageInfo.pageLink + "," + project.JobName + "," + pageInfo.guid.ToString() + ")");
                    }
                }
            }
            // The submission starts only if some document counted and no blocking error happened;
            // its first returned state becomes the job's remote status and submissionCount rises.
            // If a group blocked the start, the job is set to Sending with the first submission
            // ticket, when there is one.
            if (numItems > 0)
            {
                if (anythingToSend)
                {
                    string projectName = project.JobName;
                    Manager.log(Constants.DEBUG, "Starting submission: " + projectName, "Scheduler");
                    String startState = pdClient.startSubmission()[0];
                    this.mailSuccessMessage.Append("Submission '" + projectName + "' started successfully\n\n");
                    submissionCount++;
                    sentSomething = true;
                    Manager.updateProjectStatus(project, TranslationStatus.Sent, startState, pdClient);
                    Manager.log(Constants.DEBUG, $"Started submission: {projectName} successfully. Job GUID: {project.guid}, Job Submission ID: {project.submissionId}", "Scheduler");
                }
                else
                {
                    if (pdClient.getSubmissionTickets() != null
                    && pdClient.getSubmissionTickets().Count() > 0)
                    {
                        string submTicket = pdClient.getSubmissionTickets()[0];
                        Manager.updateProjectStatus(project, TranslationStatus.Sending, submTicket, pdClient);
                    }
                    Manager.log(Constants.DEBUG, "Not all content sent", "Scheduler");
                }
            }
            else
            {
                Manager.log(Constants.DEBUG, "Nothing sent", "Scheduler");
            }
            // When nothing started, the job status is rolled up from the item list loaded at the
            // start, with statuses changed in memory during this call counted as changed. With no
            // created or error items Sent wins over Imported, then Cancelled, so 2 imported and 1
            // cancelled give Imported; any error item gives ExportError, and remaining created
            // items without errors leave the status as it is.
            if (!sentSomething)
            {
                int createdItems = 0;
                int sentItems = 0;
                int cancelledItems = 0;
                int importedItems = 0;
                int errorItems = 0;
                foreach (TalbeRioJobItem data in datas)
                {
                    if (data.status == (int)TranslationStatus.WaitingToSend || data.status == (int)TranslationStatus.Created)
                    {
                        createdItems++;
                    }
                    else if (data.status == (int)TranslationStatus.Sent)
                    {
                        sentItems++;
                    }
                    else if (data.status == (int)TranslationStatus.Cancelled)
                    {
                        cancelledItems++;
                    }
                    else if (data.status == (int)TranslationStatus.Imported)
                    {
                        importedItems++;
                    }
                    else if (data.status == (int)TranslationStatus.Error || data.status == (int)TranslationStatus.ExportError)
                    {
                        errorItems++;
                    }
                }
                if (createdItems == 0 && errorItems == 0)
                {
                    if (sentItems > 0)
                    {
                        Manager.updateProjectStatus(project, TranslationStatus.Sent, project.remoteId, pdClient);
                    }
                    else if (importedItems > 0)
                    {
                        Manager.updateProjectStatus(project, TranslationStatus.Imported, project.remoteId, pdClient);
                    }
                    else if (cancelledItems > 0)
                    {
                        Manager.updateProjectStatus(project, TranslationStatus.Cancelled, project.remoteId, pdClient);
                    }
                }
                else if (errorItems > 0)
                {
                    Manager.updateProjectStatus(project, TranslationStatus.ExportError, project.remoteId, pdClient);
                }
            }
            return project;
        }
        /// <summary>
        /// True only for versionable content whose StopPublish lies before the current local time;
        /// content without StopPublish, or that is not versionable, counts as not expired.
        /// </summary>
        private static bool IsContentExpired(IContentData content)
        {
            bool expired = false;
            if (content is IVersionable versionableContent)
            {
                if (versionableContent.StopPublish != null)
                {
                    // has a stop publish value
                    if (versionableContent.StopPublish != null)
                    {
                        if (versionableContent.StopPublish.Value < DateTime.Now)
                        {
                            // the page has expired
                            expired = true;
                        }
                    }
                }
            }
            return expired;
        }

        /// <summary>
        /// Cancelled items keep their status and get no remote id; every other item gets the ticket
        /// and user agent and is marked Sent under the job creator.
        /// </summary>
        private static void SetStatusToSent(TalbeRioJob project, string userAgent, List<TalbeRioJobItem> itemDatas, string docTicket)
        {
            foreach (TalbeRioJobItem data in itemDatas)
            {
                if (data.status == (int)TranslationStatus.Cancelled)
                {
                    continue;
                }
                Manager.SetRemoteID2(data, docTicket, userAgent);
                Manager.log(Constants.WARN, "Setting status: " + data.pageName + " to SentAhead", "Scheduler");
                Manager.updateSentItemData2(data, (int)(TranslationStatus.Sent), project.Creator);
            }
        }

        /// <summary>
        /// For each item of the group's own link, looks up the mapping by exact, case-sensitive CMS
        /// locale and requires a remote language direction from the source to the mapped target.
        /// Items failing either test are cancelled in storage and in memory; passing items add
        /// their locale and raise datasToSend by one. anythingToSend is set to true for every item
        /// visited.
        /// </summary>
        public static void CancelWhenInvalidLanguageMapping(TalbeRioJob project, Project pdProject, string pdSourceLanguage, List<LangMap> langMapping, ref bool anythingToSend, ref int datasToSend, List<TalbeRioJobItem> itemDatas, List<string> epiTargetLocales)
        {
            foreach (TalbeRioJobItem itemData in itemDatas)
            {
                anythingToSend = true;
                Boolean languageMatch = false;
                LangMap mapping = langMapping.Find(delegate (LangMap item) { return item.EPiLanguageLocale.Equals(itemData.projectLanguage); });
                if (mapping == null)
                {
                    Manager.log(3, "Language " + itemData.projectLanguage + " of item " + itemData.pageName + "(" + itemData.pageLink + "," + itemData.guid.ToString() + ") doesnt exist in language mapping. Cancelling", "doSend");
                    Manager.SetLanguagePageStatus2(itemData.guid, TranslationStatus.Cancelled, Manager.getConfiguration().scheduleruser);
                    itemData.status = (int)TranslationStatus.Cancelled;
                    continue;
                }
                string pdTargetLanguage = mapping.PDLanguageLocale;
                foreach (LanguageDirection p in pdProject.languageDirections)
                {
                    if (p.sourceLanguage.Equals(pdSourceLanguage)
                   && p.targetLanguage.Equals(pdTargetLanguage))
                    {
                        epiTargetLocales.Add(itemData.projectLanguage);
                        languageMatch = true;
                        break;
                    }
                }
                if (!languageMatch)
                {
                    Manager.log(Constants.DEBUG, "TalbeRioJob " + pdProject.name + " is not configured for language direction " + pdSourceLanguage + "->" + pdTargetLanguage + ". Skipping this language direction", "Scheduler()");
                    Manager.SetLanguagePageStatus2(itemData.guid, TranslationStatus.Cancelled, Manager.getConfiguration().scheduleruser);
                    itemData.status = (int)TranslationStatus.Cancelled;
                    continue;
                }
                else
                {
                    datasToSend++;
                }
            }
        }

        /// <summary>
        /// Handles a group whose document text came back empty. With createNTCopy 0 its pending
        /// items are cancelled and one cancellation is counted per document; with 1 or 2 each
        /// pending item gets a new language branch copied from the source and is marked Imported;
        /// other values change nothing. An exception marks every item ExportError, and the return
        /// value is datasToSend minus the locale count.
        /// </summary>
        public int HandleEmptyDocument(TalbeRioJob project, IContentRepository rep, IContentVersionRepository icvr, int datasToSend, List<TalbeRioJobItem> itemDatas, List<string> epiTargetLocales, TalbeRioJobItem pageInfo)
        {
            foreach (String lang in epiTargetLocales)
            {
                // Lowers the count once per target locale, the same amount SendDocToPd subtracts
                // after an upload.
                datasToSend--;
            }
            String msg = "Document is empty. " + pageInfo.pageType + ": " + pageInfo.pageName + "(" + pageInfo.pageLink.ToString() + ").";
            Manager.log(Constants.DEBUG, "Not adding to submission: " + msg, "Scheduler");
            String addr = Manager.getGLSettingValue(Constants.GLSETTING_SIMPLE_ADDRESS);
            try
            {
                if (createNTCopy == 0)
                {
                    foreach (TalbeRioJobItem item in itemDatas)
                    {
                        if (item.status == (int)(TranslationStatus.Created) || item.status == (int)(TranslationStatus.WaitingToSend))
                        {
                            Manager.SetLanguagePageStatus2(item.guid, TranslationStatus.Cancelled, Manager.getConfiguration().scheduleruser);
                            item.status = (int)(TranslationStatus.Cancelled);
                        }
                    }
                    cancelledCount++;
                    Manager.log(Constants.DEBUG, "Target cancelled", "Scheduler");
                }
                else
                {
                    if (createNTCopy == 1 || createNTCopy == 2)
                    {
                        // page is the source item at pageLink; page2 is the content whose
                        // properties are copied, and with createNTCopy 2 it becomes the newest
                        // saved version in the target language.
                        IContent page = rep.Get<IContent>(ContentReference.Parse(pageInfo.pageLink));
                        SaveAction action = SaveAction.Save;
                        TranslationProjectSerialized transProj = project.getTranslationProject();
                        // The save action is Save unless the job sets a post-translation action:
                        // AUTO_PUBLISH publishes, and otherwise config.saveStatus "ready" checks
                        // in.
                        if (transProj != null && !string.IsNullOrWhiteSpace(transProj.PostTranslationAction))
                        {
                            if (PostTranslationAction.AUTO_PUBLISH.ToString().Equals(transProj.PostTranslationAction))
                            {
                                action = SaveAction.Publish;
                            }
                            else if ("ready".Equals(config.saveStatus))
                            {
                                action = SaveAction.CheckIn;
                            }
                            else
                            {
                                action = SaveAction.Save;
                            }
                        }
                        foreach (TalbeRioJobItem item in itemDatas)
                        {
                            if (item.status == (int)(TranslationStatus.Created) || item.status == (int)(TranslationStatus.WaitingToSend))
                            {
                                IContent page2 = (IContent)page;
                                String versionRef2 = null;
                                String versionRef3 = null;
                                DateTime saved = DateTime.MinValue;
                                // Scans the target-language versions: versionRef2 ends as the
                                // latest saved one and versionRef3 as the first published one in
                                // list order.
                                IEnumerable<ContentVersion> cvs = icvr.List(page2.ContentLink.ToReferenceWithoutVersion(), item.projectLanguage);
                                foreach (ContentVersion cv in cvs)
                                {
                                    if (cv != null && saved < cv.Saved)
                                    {
                                        versionRef2 = cv.ContentLink.ToString();
                                        saved = cv.Saved;
                                    }
                                    if (versionRef3 == null && cv.Status.Equals(VersionStatus.Published))
                                    {
                                        versionRef3 = cv.ContentLink.ToString();
                                    }
                                }
                                if (createNTCopy == 2 && versionRef2 != null)
                                {
                                    page2 = rep.Get<IContent>(ContentReference.Parse(versionRef2));
                                }
                                // A new language branch is created from the source link and made
                                // writable before its properties are set.
                                ContentData newData = (ContentData)rep.CreateLanguageBranch<IContent>(ContentReference.Parse(pageInfo.pageLink), new LanguageSelector(item.projectLanguage).Language);
                                newData = (ContentData)newData.CreateWritableClone();
                                String urlSeg = null;
                                String extUrl = null;
                                // URL segment source: 1 takes the source page, 2 the newest
                                // target-language version, 3 the published target version with the
                                // newest as fallback; other values, or no version, leave it null.
                                if (config.copyUrl == 1)
                                {
                                    if (page.Property["PageURLSegment"] != null)
                                    {
                                        urlSeg = (page.Property["PageURLSegment"].Value)?.ToString() ?? "";
                                    }
                                }
                                else if (config.copyUrl == 2 && versionRef2 != null)
                                {
                                    IContent versionPage = rep.Get<IContent>(ContentReference.Parse(versionRef2));
                                    if (versionPage != null && versionPage.Property["PageURLSegment"] != null)
                                    {
                                        urlSeg = (versionPage.Property["PageURLSegment"].Value)?.ToString() ?? "";
                                    }
                                }
                                else if (config.copyUrl == 3)
                                {
                                    if (versionRef2 != null || versionRef3 != null)
                                    {
                                        IContent versionPage = rep.Get<IContent>(ContentReference.Parse(versionRef3 != null ? versionRef3 : versionRef2));
                                        if (versionPage.Property["PageURLSegment"] != null)
                                        {
                                            urlSeg = (versionPage.Property["PageURLSegment"].Value)?.ToString() ?? "";
                                        }
                                    }
                                }
                                // The external URL setting follows the same scheme: "1" the source
                                // page, "2" the newest target-language version, "3" the published
                                // version with the newest as fallback.
                                if (addr != null)
                                {
                                    if (addr.Equals(1.ToString()))
                                    {
                                        if (page.Property["PageExternalURL"] != null)
                                        {
                                            extUrl = (page.Property["PageExternalURL"].Value)?.ToString() ?? "";
                                        }
                                    }
                                    else if (addr.Equals(2.ToString()) && versionRef2 != null)
                                    {
                                        IContent versionPage = rep.Get<IContent>(ContentReference.Parse(versionRef2));
                                        if (versionPage.Property["PageExternalURL"] != null)
                                        {
                                            extUrl = (versionPage.Property["PageExternalURL"].Value)?.ToString() ?? "";
                                        }
                                    }
                                    else if (addr.Equals(3.ToString()))
                                    {
                                        if (versionRef2 != null || versionRef3 != null)
                                        {
                                            IContent versionPage = rep.Get<IContent>(ContentReference.Parse(versionRef3 != null ? versionRef3 : versionRef2));
                                            if (versionPage.Property["PageExternalURL"] != null)
                                            {
                                                extUrl = (versionPage.Property["PageExternalURL"].Value)?.ToString() ?? "";
                                            }
                                        }
                                    }
                                }

                                // Manager.copyPageProperties returns the properties to set on the
                                // new branch, built from the source, the chosen version and the
                                // URL values.
                                foreach (PropertyData p in Manager.copyPageProperties(page.Property, page2.Property, newData.Property, config, urlSeg, extUrl, null, 0))
                                {
                                    newData.Property[p.Name].Value = p.Value;
                                }
                                IContent newl = (IContent)(object)newData;
                                newl.Name = page.Name;

                                // The saved version's reference is stored on the item, which is
                                // then marked Imported in storage and in memory so the roll-up in
                                // doSend sees it.
                                Manager.SetPageVersion2(rep.Save(newl, action, AccessLevel.NoAccess).ToString(), item.guid);
                                Manager.SetLanguagePageStatus2(item.guid, TranslationStatus.Imported, Manager.getConfiguration().scheduleruser);
                                item.status = (int)(TranslationStatus.Imported);
                                Manager.log(Constants.DEBUG, "Created copy of " + item.pageName + "(" + page2.ContentLink + ") in '" + item.projectLanguage + "'", "doSend()");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A copy failure also adds to the job result text.
                ret.Append("; ERROR copying " + pageInfo.pageName);
                Manager.log(Constants.ERROR, "Error copying  " + pageInfo.pageName + "(" + pageInfo.pageLink + "). EX:" + ex.Message, "Scheduler", ex);
                this.mailErrorMessage.Append("\n Error copying  " + pageInfo.pageName + "(" + pageInfo.pageLink + "). EX:" + ex.Message);
                foreach (TalbeRioJobItem data in itemDatas)
                {
                    data.error = "Error handling empty xml. " + ex.Message;
                    Manager.updateSentItemData2(data, (int)(TranslationStatus.ExportError), project.Creator);
                }
                return datasToSend;
            }
            return datasToSend;
        }

        /// <summary>
        /// Uploads one group as a document named after the cleaned page name and link, so page
        /// "About us" at link "42" gives "About us_42.xml". The commerce types Product, Variation,
        /// Bundle, Package and Node use config.commerceFileFormat when set, else config.fileFormat.
        /// After the upload datasToSend drops by the locale count and one Sent entry is added per
        /// group item, or one for pageInfo when the list is empty.
        /// </summary>
        string SendDocToPd(TalbeRioJob project, GLExchange pdClient, string pdSourceLanguage, ref int datasToSend, List<string> epiTargetLocales, TalbeRioJobItem pageInfo, string[] tgtLangsPD, byte[] bytedata, string pageName, List<TalbeRioJobItem> itemDatas)
        {
            Document doc = new Document();
            doc.clientIdentifier = pageInfo.pageLink;
            doc.data = bytedata;
            doc.encoding = "UTF-8";
            string usedFormat = config.fileFormat;
            if (pageInfo.pageType != null)
            {
                if (pageInfo.pageType.Equals("Product") || pageInfo.pageType.Equals("Variation") || pageInfo.pageType.Equals("Bundle") || pageInfo.pageType.Equals("Package") || pageInfo.pageType.Equals("Node"))
                {
                    if (!string.IsNullOrWhiteSpace(config.commerceFileFormat))
                    {
                        usedFormat = config.commerceFileFormat;
                    }
                }
            }
            doc.fileformat = usedFormat;
            doc.name = pageName + "_" + pageInfo.pageLink + ".xml";
            doc.sourceLanguage = pdSourceLanguage;
            doc.targetLanguages = tgtLangsPD;
            // A page name containing this marker throws before the upload, as the exception text
            // states, so the send error path can be run on purpose.
            if (pageName.Contains("qa_test_send_ex"))
            {
                throw new Exception("qa_test_send_ex is resever for QA to test exception during sending");
            }
            String state = pdClient.uploadTranslatable(doc);
            datasToSend -= epiTargetLocales.Count;
            Manager.log(Constants.DEBUG, "Added to submission: " + pageInfo.pageName + "(" + doc.name + ") Ticket: " + state, "Scheduler");
            this.mailSuccessMessage.Append(pageInfo.pageType + " " + pageInfo.pageName + " (" + pageInfo.pageLink + ") added to submission " + project.JobName + "\n ");
            if (itemDatas != null && itemDatas.Count > 0)
            {
                foreach (TalbeRioJobItem ilt in itemDatas)
                {
                    this.mailData?.Add(new NotifyEmailData { Status = "Sent", PageName = ilt.pageName, JobNameLocale = project.JobName + " [" + ilt.projectLanguage + "]" });
                }
            }
            else if (pageInfo != null)
            {
                this.mailData?.Add(new NotifyEmailData { Status = "Sent", PageName = pageInfo.pageName, JobNameLocale = project.JobName + " [" + pageInfo.projectLanguage + "]" });
            }

            return state;
        }

        /// <summary>
        /// Builds the absolute dashboard address from the current site URL and the CMS path for the
        /// dashboard; without a site URL the plain word "Dashboard" is put into mails instead.
        /// </summary>
        public static string GetDashboardUrl()
        {
            Uri siteUrl = SiteDefinition.Current.SiteUrl;
            if (siteUrl != null)
            {
                Uri dashboardUrl = new Uri(siteUrl, TranslationExtensions.GetCmsUrl("TalbeRio.Translation/Dashboard"));
                return dashboardUrl.AbsoluteUri;
            }
            else
            {
                return "Dashboard";
            }
        }
    }
}
