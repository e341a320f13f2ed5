/*
 * An ASP.NET Core MVC controller that serves the admin dashboard of the TalbeRio translation
 * connector inside EPiServer. It renders the dashboard, configurator and configuration views, and
 * it streams log and database downloads. A single POST Config action chooses what a form
 * submission does. A "saveaction" value sends it to one helper action, such as language mapping,
 * cleanup, manual job start, archiving, test mail or log fetch. Page "4" without a "saveaction"
 * goes to the field settings save. Any other post binds a UIConfig from the form, restores masked
 * secrets, validates by page number, writes everything through the static Manager, and then runs
 * page-specific follow-ups such as connection tests. Almost every action answers with
 * Config.cshtml, built from a UIConfig that carries a page number and a success or error text.
 */
using EPiServer.Security;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer.Data.Dynamic;
using Newtonsoft.Json.Serialization;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.ui;
using TalbeRio.Translation.Repositories;
using EPiServer.ServiceLocation;
using EPiServer.DataAbstraction;
using TalbeRio.Translation.uidata;
using Newtonsoft.Json;
using EPiServer.Scheduler;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace TalbeRio.Translation.Controllers
{
    /// <summary>
    /// NoStore with location None tells browsers and proxies never to cache these responses, so
    /// each page and form result is rebuilt per request.
    /// </summary>
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class DashboardController : Controller
    {
        #region Fields
        /// <summary>
        /// Set once by the constructor from dependency injection.
        /// </summary>
        private readonly ITranslationDashboardRepository _translationDashboardRepository;
        #endregion
        #region Properties
        /// <summary>
        /// Current TalbeRioProjectRepository
        /// </summary>
        public Injected<ITalbeRioProjectRepository> Repo { get; set; } // public so it can be set in unit tests.
        /// <summary>
        /// UIConfig used in View
        /// </summary>
        private static UIConfig config { get; set; }
        #endregion
        public DashboardController(ITranslationDashboardRepository translationDashboardRepository)
        {
            _translationDashboardRepository = translationDashboardRepository;
        }
        #region Actions
        /// <summary>
        /// Two checks guard this action: the TalbeRioAuthorize attribute, and a dashboard
        /// credential check on the current principal inside the body.
        /// </summary>
        [TalbeRioAuthorize("rwc")]
        public ActionResult Index()
        {
            ViewBag.Title = "Dashboard - TalbeRio Translation";

            // On a failed credential check the request gets a bare 403 status code, not the
            // NotAuthorized view.
            if (!TranslationExtensions.IsValidTalbeRioCredentialDashboard(PrincipalInfo.CurrentPrincipal))
            {
                return new StatusCodeResult(StatusCodes.Status403Forbidden);
            }
            return View("/Views/Dashboard/Index.cshtml");
        }
        /// <summary>
        /// Only the attribute guards this action; unlike Index, the body runs no extra credential
        /// check.
        /// </summary>
        [TalbeRioAuthorize("rwc")]
        public ActionResult TranslationConfigurator()
        {
            ViewBag.Title = "TranslationConfigurator - TalbeRio Translation";
            return View("/Views/Dashboard/TranslationConfigurator.cshtml");
        }

        /// <summary>
        /// Carries no TalbeRioAuthorize attribute, and returns the same view and title as
        /// TranslationConfigurator.
        /// </summary>
        public ActionResult Navigation()
        {
            ViewBag.Title = "TranslationConfigurator - TalbeRio Translation";
            return View("/Views/Dashboard/TranslationConfigurator.cshtml");
        }
        public ActionResult NotAuthorized()
        {
            ViewBag.Title = "NotAuthorized to view the Dashboard!";
            return View("/Views/Dashboard/NotAuthorized.cshtml");
        }

        /// <summary>
        /// Whatever Manager.getLogsArchive returns is sent as a generic binary attachment named
        /// TalbeRio.logs.zip; passing a file name to File makes the browser download it rather than
        /// display it.
        /// </summary>
        [TalbeRioAuthorize("admin")]
        public FileResult DownloadLogs()
        {
            var fileDownload = Manager.getLogsArchive();
            return File(fileDownload, "application/octet-stream", "TalbeRio.logs.zip");
        }
        
        [TalbeRioAuthorize("admin")]
        public FileResult DumpDb()
        {
            // Sent as an attachment named TalbeRio.db.log with the generic binary content type.
            var fileDownload = Manager.downloadDB();
            return File(fileDownload, "application/octet-stream", "TalbeRio.db.log");
        }
        #endregion
        #region Config
        /// <summary>
        /// If user is authorized it will get information from the db or the site.
        /// If user is not authorized then it will retrun a message.
        /// </summary>
        /// <returns>A viewModel of the Configuration</returns>
        [TalbeRioAuthorize("admin")]
        public ActionResult Config()
        {
            ViewBag.Title = "TalbeRio Configuration";

            // A second, config-specific credential check runs after the admin attribute; a failure
            // ends in a bare 403 status code.
            if (!TranslationExtensions.IsValidTalbeRioCredentialConfig(PrincipalInfo.CurrentPrincipal))
            {
                return new StatusCodeResult(StatusCodes.Status403Forbidden);
            }
            // The parameterless constructor supplies the model for the first view of the config
            // page; a POST instead builds a UIConfig with a page number and messages.
            UIConfig model = new UIConfig();

            return View("/Views/Dashboard/Config.cshtml", model);
        }
        #endregion
        #region Ajax Calls
        /// <summary>
        /// Also reachable through the Config POST dispatcher when "saveaction" contains
        /// "deleteLangMap"; there, an exception thrown here is caught and shown as an error on the
        /// page.
        /// </summary>
        [HttpPost]
        [TalbeRioAuthorize("admin")]
        public IActionResult deleteLangMap(IFormCollection collection)
        {
            // Each checked checkbox posts its own "delete" value, so this array holds one id per
            // checked row and is empty when nothing is checked.
            var langMapIds = collection["delete"].ToArray();

            foreach (var id in langMapIds) {
                // Guid.Parse throws FormatException on a value that is not a GUID. Ids before the
                // bad one are already deleted by then.
                Manager.deleteFromLanguageMap(Guid.Parse(id));
            }
                // Exactly one message slot is filled. Two checked ids give "Language Mapping
                // deleted" as success; none gives the error text. The first argument, 2, is the
                // config page to show.
                var config = new UIConfig(2, (langMapIds.Length > 0 ? "Language Mapping deleted" : null), (langMapIds.Length == 0 ? "Please check items you would like to delete" : null));
                return View("/Views/Dashboard/Config.cshtml", config);
        }

        /// <summary>
        /// Actions archives old jobitems. Posts archiveDateHidden with checked date
        /// </summary>
        /// <param name="collection">FormCollection with values</param>
        /// <returns>Config 15 page with values</returns>
        [TalbeRioAuthorize("admin")]
        public IActionResult archiveSub(IFormCollection collection)
        {
            // The raw posted date is logged before any parsing, so malformed input still shows in
            // the log.
            Manager.log(LogLevel.Information, "Archiving submissions before date " + collection["archiveDateHidden"], "archiveSub");
            var dataToSave = collection["archiveDateHidden"].ToString();

            int rows = 0;
            int subs = 0;
            try
            {
                DateTime dateDueDate;
                // Dates at or below twenty years before now never count in the filters below, so
                // an unset DateTime (MinValue) cannot make an item look old enough to archive.
                var minimalDate = DateTime.Now.AddYears(-20);

                var translationRepo = ServiceLocator.Current.GetInstance<ITranslationDashboardRepository>();
                // The date must be month/day/year in the invariant culture; one- or two-digit
                // month and day both parse. Bad input throws FormatException, which the outer
                // catch logs, and the page then reports "Nothing archived".
                dateDueDate = DateTime.ParseExact(dataToSave, "M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);

                // Job items come from the EPiServer dynamic data store named "TalbeRioJobItem".
                var store = GetDBMethods.getStore("TalbeRioJobItem");
                // Selects items not yet archived where any of the import, cancel or received dates
                // falls strictly between the twenty-year floor and the entered date. ToList runs
                // the query once, before any item is changed.
                var itemList = store.Items<TalbeRioJobItem>().Where(items => items.status != (int)TranslationStatus.Archived && ((items.importDate > minimalDate && items.importDate < dateDueDate) || (items.cancelDate > minimalDate && items.cancelDate < dateDueDate) || (items.receivedDate > minimalDate && items.receivedDate < dateDueDate))).ToList();
                Manager.log(LogLevel.Debug, "Archiving " + (itemList != null ? itemList.Count.ToString() : "-1")+" jobitems", "archiveSub");
                foreach (var item in itemList)
                {
                    try
                    {
                        // Re-checks the same three date windows on each item before changing its
                        // status; the upper bound is inclusive here.
                        if (
                                (item.importDate > minimalDate && item.importDate.CompareTo(dateDueDate) <= 0)
                                || (item.cancelDate > minimalDate && item.cancelDate.CompareTo(dateDueDate) <= 0)
                                || (item.receivedDate > minimalDate && item.receivedDate.CompareTo(dateDueDate) <= 0)
                            )
                        {
                            item.status = (int)TranslationStatus.Archived;
                            // Each item is saved on its own, so items saved before a failure stay
                            // archived.
                            store.Save(item);
                            rows++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged with the input date, and the loop moves
                        // on to the next item.
                        Manager.log(LogLevel.Error, "Archive2(" + dataToSave + ")", ex);
                    }
                    try { 
                        // Runs for each listed item in its own try, so a parent update failure
                        // neither undoes the item save nor stops the loop. subs counts the items
                        // for which the repository returned true.
                        if (translationRepo.UpdateParentsFromTalbeRioJobITem(item, TranslationStatus.Archived))
                        {
                            subs++;
                        }
                    }
                    catch (Exception ex3)
                    {
                        Manager.log(LogLevel.Error, "Archive3(" + dataToSave + ")", ex3);
                    }
                }
            }
            catch (Exception ex2)
            {
                Manager.log(LogLevel.Error, "Archive(" + dataToSave + ")", ex2);
            }

            // For example, subs 2 and rows 5 give "Archived 2 jobs and 5 jobItems"; both zero give
            // "Nothing archived".
            var message = (subs > 0 || rows > 0) ? "Archived " + subs.ToString() + " jobs and " + rows.ToString() + " jobItems" : "Nothing archived";

            // The message always goes in the success slot, even "Nothing archived", and page 15 is
            // shown.
            var config = new UIConfig(15, message, null);
            return View("/Views/Dashboard/Config.cshtml", config);
        }

        /// <summary>
        /// Gets last log messages from the ram.
        /// </summary>
        /// <returns>Json as string as Ajax post response is server cannot send actual JSON</returns>
        [TalbeRioAuthorize("admin")]
        public IActionResult getLastLog(IFormCollection collection)
        {
            // Returns JSON instead of a view. When the Config POST dispatcher routes a
            // "getLastLog" action here, that caller also gets JSON.
            var logList = Manager.getLastLogMessages();
            return Json(logList);
        }

        /// <summary>
        /// Sends test mail
        /// </summary>
        /// <param name="collection">Form post collection values</param>
        /// <returns>Config 15 page with values</returns>
        [TalbeRioAuthorize("admin")]
        public IActionResult sendTestMail(IFormCollection collection)
        {
            var config = new UIConfig(15);

            // The form shows stored secrets as this mask, so a posted value equal to it means
            // "unchanged".
            string hidden = "******";
            // Binds the posted form values into the model; Wait blocks the request thread until
            // the asynchronous binding finishes.
            this.TryUpdateModelAsync(config).Wait();

            // Loads the stored configuration when any of the three secrets is blank or masked, but
            // only mailPassword is copied back from it. The password and pssApiKey stay as posted.
            if (string.IsNullOrWhiteSpace(config.config.password) || config.config.password.Equals(hidden)
                || string.IsNullOrWhiteSpace(config.config.mailPassword) || config.config.mailPassword.Equals(hidden)
                || string.IsNullOrWhiteSpace(config.settings.pssApiKey) || config.settings.pssApiKey.Equals(hidden))
            {
                // they where not passed so populate them
                GLConfiguration currentConfig = Manager.getConfiguration();
                // Edge case that could occur if the admin tries to change these values while a GL job is running in the background.
                // only reload initial and retain input for others that might have been updated.
                if (string.IsNullOrWhiteSpace(config.config.mailPassword) || config.config.mailPassword.Equals(hidden)) config.config.mailPassword = currentConfig.mailPassword;
                
            }

            // The mail goes out with the settings just bound from the form, so SMTP values typed
            // in but not yet saved are what gets tested.
            if (Manager.sendErrorMail("Test email from TalbeRio adaptor", "Test mail", config.config))
            {
                config.success = "Test email(s) sent";
            }
            else
            {
                config.error = "Some problems occured while sending. Check log for more details";
            }

            return View("/Views/Dashboard/Config.cshtml", config);
        }

        [HttpPost]
        [TalbeRioAuthorize("admin")]
        public IActionResult addLangMap(IFormCollection collection)
        {
            // Both values are locale codes posted by the mapping form; a missing field reads as an
            // empty string.
            var sourceValue = collection["mappingSource"].ToString();
            var targetValue = collection["mappingTarget"].ToString();
            if (!string.IsNullOrWhiteSpace(sourceValue) && !string.IsNullOrWhiteSpace(targetValue))
            {
                // Display names are looked up by exact Locale match. When a locale isn't in the
                // list, the raw locale is used as its name too. For example, "en" found with Name
                // "English" passes "English", "en".
                var pdlangs = Manager.getLanguagesListAsList();
                var source = pdlangs.Where(x => x.Locale.Equals(sourceValue)).FirstOrDefault();
                var target = pdlangs.Where(x => x.Locale.Equals(targetValue)).FirstOrDefault();

                // An HTML checkbox posts "on" only when checked and nothing otherwise, so these
                // flags reach Manager as the strings "true" or "false". Reviewers are passed
                // through unparsed.
                Manager.addToLangMap(source != null ? source.Name : sourceValue, sourceValue,
                    target != null ? target.Name : targetValue, targetValue,
                    (collection["isSource"].ToString().ToLower().Equals("on") ? "true" : "false"), (collection["isTarget"].ToString().ToLower().Equals("on") ? "true" : "false"), collection["reviewers"].ToString());

                var config = new UIConfig(2, "Language Mapping " + sourceValue + "->" + targetValue + " added", null);
                return View("/Views/Dashboard/Config.cshtml", config);
            }
            else
            {
                // The source is checked first, so when both locales are blank the error names the
                // EPiServer locale.
                var config = new UIConfig(2, null, string.IsNullOrWhiteSpace(sourceValue) ? "EPiServer locale not selected" : "TalbeRio locale not selected");
                return View("/Views/Dashboard/Config.cshtml", config);

            }

        }

        [TalbeRioAuthorize("admin")]
        public IActionResult cleanup (IFormCollection collection)
        {
            // This default stays as the result whenever the password check below fails.
            string message = "ERROR: Password incorrect";
            // Page 6 is the cleanup page; the password compared below is read from the config of
            // this model.
            var config = new UIConfig(6);

            // The cleanup form must post "CLEAN_" followed by the configured password. A
            // configured password P needs the input "CLEAN_P", and the comparison is
            // case-sensitive.
            var cleanPwd = collection["cleanPassword"].ToString();
            var pwdPrefix = "CLEAN_";

            // check password

            if (cleanPwd.Equals(pwdPrefix + config.config.password))
            {
                message = "Password ok. Working";
                // Selects exactly one cleanup operation. An unrecognized type leaves "Password ok.
                // Working" as the result, shown as success.
                var type = collection["cleanType"].ToString();
                try
                {
                    if (type.Equals("cleanType1"))
                    {
                        message = Manager.cleanAllSubmissions();
                    }
                    else if (type.Equals("cleanType2"))
                    {
                        message = Manager.cleanActiveSubmissions();

                    }
                    else if (type.Equals("cleanType3"))
                    {
                        DateTime date2Changed;

                        // The null format provider means the current culture; the pattern requires
                        // month/day/year.
                        if (DateTime.TryParseExact(collection["cleanType3Value"].ToString(), "M/d/yyyy", (IFormatProvider)null, System.Globalization.DateTimeStyles.None, out date2Changed))
                        {
                            message = Manager.cleanSubmissionsAfterDate(date2Changed);
                        }
                        else
                        {
                            message = "ERROR: Error parsing date " + collection["cleanType3Value"].ToString();
                        }
                    }
                    else if (type.Equals("cleanType4"))
                    {
                        var id2Changed = collection["cleanType4Value"].ToString();

                        // Ids of five characters or fewer are rejected before
                        // Manager.deleteProject is called.
                        if (id2Changed.Length > 5)
                        {
                            message = Manager.deleteProject(id2Changed);
                        }
                        else
                        {
                            message = "ERROR: TalbeRioJob Id '" + id2Changed + "' is incorrect";

                        }

                    }
                    else if (type.Equals("cleanType5"))
                    {
                        var id2Changed = collection["cleanType5Value"].ToString();

                        if (id2Changed.Length > 5)
                        {
                            // Same length rule as the job id: more than five characters are
                            // needed.
                            message = Manager.deleteItem(id2Changed);
                        }
                        else
                        {
                            message = "ERROR: Item ID '" + id2Changed + "' is incorrect";

                        }

                    }
                    else if (type.Equals("cleanByStatus"))
                    {
                        var id2Changed = collection["cleanByStatusValue"].ToString();

                        // Any non-empty status value is passed on to Manager.deleteByStatus as is.
                        if (id2Changed.Length > 0)
                        {
                            message = Manager.deleteByStatus(id2Changed);
                        }
                        else
                        {
                            message = "ERROR: Please select submission status";

                        }
                    }
                    else if (type.Equals("cleanBySubId"))
                    {
                        var id2Changed = collection["cleanBySubIdValue"].ToString();

                        if (id2Changed.Length > 0)
                        {
                            message = Manager.deleteBySubId(id2Changed);
                        }
                        else
                        {
                            message = "ERROR: Please specify SubmissionID";
                        }
                    }
                    else if (type.Equals("cleanTypeOld"))
                    {
                        DateTime date2Clean;

                        if (DateTime.TryParseExact(collection["cleanTypeOldValue"].ToString(), "M/d/yyyy", (IFormatProvider)null, System.Globalization.DateTimeStyles.None, out date2Clean))
                        {
                            // The entered date is moved back one day before being passed on, so
                            // Manager receives the day before the entered one.
                            date2Clean = date2Clean.AddDays(-1);
                            message = Manager.cleanSubmissionsBeforeDate(date2Clean);
                        }
                        else
                        {
                            message = "ERROR: Error parsing date " + collection["cleanTypeOldValue"].ToString();
                        }

                    }
                    else if (type.Equals("cleanTypeHistory"))
                    {
                        message = Manager.cleanHistorySubmissions();
                    }
                }
                catch (Exception exc)
                {
                    // Prefixing "ERROR" makes the branch below file any exception under the error
                    // slot.
                    message = "ERROR: Exception: " + exc.Message;
                    Manager.log(LogLevel.Error, "btnCleanDB_Click()", exc);
                }
            }

            // The success or error slot is chosen only by this prefix, so a Manager result string
            // that starts with "ERROR" is shown as an error too.
            if (message.StartsWith("ERROR"))
            {
                config.error = message;
            }
            else
            {
                config.success = message;
            }
            return View("/Views/Dashboard/Config.cshtml", config);
        }

        /// <summary>
        /// Saves field settings listed on page 4
        /// </summary>
        /// <param name="collection">Post collection</param>
        /// <returns></returns>
        [TalbeRioAuthorize("admin")]
        public IActionResult saveFieldSettings(IFormCollection collection)
        {
            // Page 4 holds the per content type property list that is checked against the posted
            // checkboxes.
            var config = new UIConfig(4);

            var contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();

            // parse post values in Dictionary where each contentTypeId contains list of propertyId's that are checked. if empty then all are unchecked
            var formValues = new Dictionary<string, List<string>>();
            foreach (var key in collection.Keys)
            {
                // Checkbox keys look like "contentTypeId:propertyId". A key starting with ":" is
                // ignored. For "a:b:c" only "a" and "b" are used.
                if (key.IndexOf(":") > 0)
                {
                    string[] tmp = key.Split(':');
                    string contentId = tmp[0];
                    string propId = tmp[1];

                    if (!formValues.ContainsKey(contentId)) formValues.Add(contentId, new List<string>());

                    // For example, keys "12:345" and "12:678" give formValues["12"] = ["345",
                    // "678"].
                    formValues[contentId].Add(propId);
                }
            }
            // then iterate all form items and add keys, if missing
            var key1 = "pageProps";
            // Unchecked boxes post nothing, so the "pageProps<id>" fields mark which content types
            // were on the form. A type with every box unchecked still gets an empty list, and then
            // all its properties are set non-translatable.
            foreach (var key in collection.Keys)
            {
                if (key.StartsWith(key1))
                {
                    string id = key.Substring(key1.Length);
                    if (!formValues.ContainsKey(id)) formValues.Add(id, new List<string>());
                }
            }

            // then iterate the formvalues and update all properties for type accordingly
            foreach (var keyId in formValues.Keys)
            {
                var typeChecked = formValues[keyId];

                // Matching goes by the string form of contentTypeId, the same form the posted keys
                // use.
                foreach (var prop in config.pagePropsList.Where(p => p.contentTypeId.ToString().Equals(keyId)).ToList())
                {
                    // Manager is called only for properties whose translatable flag actually
                    // changes; unchanged properties cost no write.
                    if (typeChecked.Contains(prop.propertyId.ToString()))
                    {
                        if (!prop.translatable)
                        {
                            prop.translatable = true;
                            Manager.addOrUpdatePageProperty(prop);
                        }
                    }
                    else
                    {
                        if (prop.translatable)
                        {
                            prop.translatable = false;
                            Manager.addOrUpdatePageProperty(prop);
                        }
                    }
                }
            }

            // The JSON copy the view reads is refreshed, so it shows the flags just changed.
            config.pagePropsListJson = JsonConvert.SerializeObject(config.pagePropsList);

            // Success depends only on whether any content type was submitted, not on whether a
            // property changed.
            if (formValues.Keys.Count > 0)
            {
                config.success = "Field settings updated";
            }
            else
            {
                config.error = "Select content type and check/uncheck if property is Translatable";
            }

            return View("/Views/Dashboard/Config.cshtml", config);
        }

        [TalbeRioAuthorize("admin")]
        public IActionResult runJob(IFormCollection collection)
        {
            // Page 10 is the scheduler page.
            var config = new UIConfig(10);

            try
            {
                // build string
                string resultMask = "";
                // The mask has one character per task in a fixed order: send, retrieve, cancel.
                // Checking send and cancel gives "101".
                if (collection.ContainsKey("chkSchedSend"))
                {
                    resultMask += "1";
                }
                else
                {
                    resultMask += "0";
                }
                if (collection.ContainsKey("chkSchedRetrieve"))
                {
                    resultMask += "1";
                }
                else
                {
                    resultMask += "0";
                }
                if (collection.ContainsKey("chkSchedCancel"))
                {
                    resultMask += "1";
                }
                else
                {
                    resultMask += "0";
                }

                // With no task selected nothing is stored and no job is started.
                if (resultMask.Equals("000"))
                {
                    config.error = "Please select at least one task";
                }
                else
                {

                    // Update setting so job knows that start is from start only
                    resultMask += "0";
                    // Both settings are written before the job starts, so the job can read them
                    // when it runs. A fourth "0" is appended first, so "101" is stored as "1010".
                    Manager.addOrUpdateGLSettings(Constants.SCHEDULER_MANUAL, "1");
                    Manager.addOrUpdateGLSettings(Constants.SCHEDULER_JOBS, resultMask);

                    // find job and start it
                    IScheduledJobRepository scheduler = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
                    string message = "Job started";

                    // Looks for the scheduled job whose assembly is "TalbeRio.Translation"
                    // (case-insensitive) and whose type is Service.ScheduledJob.
                    foreach (var job in scheduler.List())
                    {
                        if (job.AssemblyName.Equals("TalbeRio.Translation", StringComparison.CurrentCultureIgnoreCase) && job.TypeName == typeof(Service.ScheduledJob).FullName)
                        {
                            if (job.IsRunning)
                            {
                                message = "Job is already running";
                            }
                            else
                            {
                                // StartAsync is not awaited, so the response returns without
                                // waiting for the job. The break stops the search after the first
                                // start.
                                ServiceLocator.Current.GetInstance<IScheduledJobExecutor>().StartAsync(job);
                                Manager.log(LogLevel.Debug, "manual start. jobs:" + resultMask, "ManualJobStart");
                                break;
                            }
                        }
                    }

                    config.success = message;

                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged at Debug level; the user sees a generic scheduler error.
                Manager.log(LogLevel.Debug, "btnSave10Sched()", exc);
                config.error = "ERROR: Problem starting Scheduler";
            }
            return View("/Views/Dashboard/Config.cshtml", config);

        }

        #endregion
        #region Save Actions
        /// <summary>
        /// Saves the values to the database.
        /// </summary>
        /// <param name="collection">POST values</param>
        /// <returns>Config page with update flags on property</returns>
        [HttpPost]
        [TalbeRioAuthorize("admin")]
        public IActionResult Config(IFormCollection collection)
        {
            try { 
                // Dispatch goes by case-sensitive substring, tested in this order, and the first
                // match wins. "btnaddLangMap" goes to addLangMap. A "saveaction" that matches none
                // falls through to the general save below.
                if (collection.ContainsKey("saveaction"))
                {
                    if (collection["saveaction"].ToString().IndexOf("addLangMap") >= 0)
                    {
                        return addLangMap(collection);
                    }
                    else if (collection["saveaction"].ToString().IndexOf("deleteLangMap") >= 0)
                    {
                        return deleteLangMap(collection);
                    }
                    else if (collection["saveaction"].ToString().IndexOf("Cleanup") >= 0)
                    {
                        return cleanup(collection);
                    }
                    else if (collection["saveaction"].ToString().IndexOf("runJob") >= 0)
                    {
                        return runJob(collection);
                    }
                    else if (collection["saveaction"].ToString().IndexOf("ArchiveSub") >= 0)
                    {
                        return archiveSub(collection);
                    }
                    else if (collection["saveaction"].ToString().IndexOf("SendMail") >= 0)
                    {
                        return sendTestMail(collection);
                    }
                    else if (collection["saveaction"].ToString().IndexOf("getLastLog") >= 0)
                    {
                        return getLastLog(collection);
                    }
                } else if (collection.ContainsKey("page"))
                {
                    // Without "saveaction", only page "4" has its own handler; every other page
                    // goes to the general save.
                    if (collection["page"].ToString().Equals("4"))
                    {
                        return saveFieldSettings(collection);
                    }
                }

            }
            catch (Exception e)
            {
                Manager.log(LogLevel.Error, "Error doing action " + collection["saveaction"], e);
                // Shows the error on the posted page, or on page 1 when no "page" field was sent.
                return View("/Views/Dashboard/Config.cshtml", new UIConfig(collection.ContainsKey("page") ? int.Parse(collection["page"].ToString()) : 1, null, "Error in action " + collection["saveaction"] + ". " + e.Message));
            }
            // General save: binds the form, restores masked secrets, validates, then writes
            // settings and configuration.
            try {
                UIConfig config = new UIConfig();
                string hiddenPlaceHolder = "******";
                this.TryUpdateModelAsync(config).Wait();

                // A secret left blank or still equal to the mask keeps its stored value, so saving
                // a page never overwrites a secret with the placeholder.
                if (string.IsNullOrWhiteSpace(config.config.password) || config.config.password.Equals(hiddenPlaceHolder) ||
                    string.IsNullOrWhiteSpace(config.config.mailPassword) || config.config.mailPassword.Equals(hiddenPlaceHolder) ||
                    string.IsNullOrWhiteSpace(config.settings.pssApiKey) || config.settings.pssApiKey.Equals(hiddenPlaceHolder))
                {
                    // Edge case that could occur if the admin tries to change these values while a GL job is running in the background.
                    // only reload initial and retain input for others that might have been updated.
                    GLConfiguration currentConfig = Manager.getConfiguration();
                    List<GLSetting> currentSettings = Manager.getGLSettings();

                    if (string.IsNullOrWhiteSpace(config.config.password) || config.config.password.Equals(hiddenPlaceHolder))
                    {
                        config.config.password = currentConfig.password;
                    }
                    if (string.IsNullOrWhiteSpace(config.config.mailPassword) || config.config.mailPassword.Equals(hiddenPlaceHolder))
                    {
                        config.config.mailPassword = currentConfig.mailPassword;
                    }
                    if (string.IsNullOrWhiteSpace(config.settings.pssApiKey) || config.settings.pssApiKey.Equals(hiddenPlaceHolder))
                    {
                        var pssApiKeySetting = currentSettings.Where(s => s.name.Equals(Constants.GLSETTING_PSS_API)).FirstOrDefault();
                        // The API key comes from the stored settings list by name; when that
                        // setting doesn't exist it becomes an empty string.
                        config.settings.pssApiKey = pssApiKeySetting != null ? pssApiKeySetting.value : "";
                    }
                }

                // show exceptions for some errors
                if (config.page == 13)
                {
                    // Every validation failure below throws. Validation runs before any write, so
                    // a failing page saves nothing, and the outer catch shows "Error saving
                    // config. <message>".
                    if (config.settings.pssEnabled || config.settings.gccLogging)
                    {
                        if (string.IsNullOrWhiteSpace(config.settings.pssUrl))
                        {
                            throw new Exception("GCC Url is required");
                        }
                        if (string.IsNullOrWhiteSpace(config.settings.pssApiKey))
                        {
                            throw new Exception("GCC Api Key is required");
                        }
                        if (string.IsNullOrWhiteSpace(config.settings.pssConnectorId))
                        {
                            throw new Exception("GCC Connector Id is required");
                        }
                    }
                    // The logger origin is required only when GCC logging is on, in addition to
                    // the three checks above.
                    if (config.settings.gccLogging && string.IsNullOrWhiteSpace(config.settings.pssOrigin)) throw new Exception("GCC Logger Origin is required");
                }
                else if (config.page == 12)
                {
                    if (string.IsNullOrWhiteSpace(config.settings.TalbeRioJobPaging)) throw new Exception("Job paging value must be more than 0");
                    try
                    {
                        // The throw for a non-positive value is caught by the catch below and
                        // replaced, so "0" reports "Job paging value 0 is incorrect", the same
                        // text as non-numeric input.
                        if (int.Parse(config.settings.TalbeRioJobPaging) <= 0) throw new Exception("Job paging value must be more than 0");
                    }
                    catch (Exception)
                    {
                        throw new Exception("Job paging value " + config.settings.TalbeRioJobPaging + " is incorrect");
                    }
                }
                else if (config.page == 1)
                {
                    // Page 1 needs the URL, password, username, classifier and batch size. The
                    // password may already have been restored above.
                    if (string.IsNullOrWhiteSpace(config.config.pdurl)) throw new Exception("TalbeRio Url is required");
                    if (string.IsNullOrWhiteSpace(config.config.password)) throw new Exception("Password is required");
                    if (string.IsNullOrWhiteSpace(config.config.username)) throw new Exception("Username is required");
                    if (string.IsNullOrWhiteSpace(config.config.fileFormat)) throw new Exception("Classifier is required");
                    if (string.IsNullOrWhiteSpace(config.config.maxTargets)) throw new Exception("Retrieval batch size value is required");
                    try
                    {
                        // As with job paging, both non-positive and non-numeric values end in the
                        // "is incorrect" message.
                        if (int.Parse(config.config.maxTargets) <= 0) throw new Exception("Retrieval batch size value must be more than 0");
                    }
                    catch (Exception)
                    {
                        throw new Exception("Retrieval batch size value " + config.config.maxTargets + " is incorrect");
                    }
                }
                else if (config.page == 7)
                {
                    // SMTP fields are required only when error mails or success mails are enabled.
                    if (config.config.mailSendErrors || config.settings.sendSuccessMails)
                    {
                        if (string.IsNullOrWhiteSpace(config.config.mailServer)) throw new Exception("SMTP Host is required");
                        if (config.config.mailPort <= 0) throw new Exception("SMTP Port is required");
                        Manager.log("SMTP Port is " + config.config.mailPort);
                        if (string.IsNullOrWhiteSpace(config.config.mailRecepients)) throw new Exception("Recipients are required");
                    }
                    else
                    {
                        Manager.log("Notifications disabled");
                    }
                }
                else if (config.page == 9)
                {
                    if (!string.IsNullOrWhiteSpace(config.settings.defaultDueDate))
                    {
                        // allowEmpty is false, but blank values never reach this call because of
                        // the check above, so the due date stays optional on page 9.
                        if (!isDueDateCorrect(config.settings.defaultDueDate, false))
                        {
                            Manager.log(LogLevel.Debug, "DueDate '" + config.settings.defaultDueDate + "' is incorrect", "Save9()");
                            throw new Exception("Due Date is incorrect");
                        }
                    }
                }
                else if (config.page == 14 && config.settings.autoSubEnabled)
                {
                    // Validation runs only with auto-submission enabled. A blank due date fails
                    // here because allowEmpty is false.
                    if (config.settings.autoSubEnabled && !isDueDateCorrect(config.settings.autoSubDue, false))
                    {
                        Manager.log(LogLevel.Debug, "DueDate '" + config.settings.autoSubDue + "' is incorrect", "Save14()");
                        throw new Exception("Default Due Date is incorrect");
                    }
                    var depthToValidate = config.settings.autoSubDepth;
                    if (!string.IsNullOrWhiteSpace(depthToValidate))
                    {
                        try
                        {
                            // Zero is accepted. Negative or non-numeric input ends in the catch
                            // below, so "-1" and "abc" both report "Reference depth must be
                            // positive integer".
                            if (int.Parse(depthToValidate) < 0)
                            {
                                throw new Exception();
                            }
                        }
                        catch (Exception)
                        {
                            Manager.log(LogLevel.Error, "Depth '" + depthToValidate + "' is incorrect", "Save14()");
                            throw new Exception("Reference depth must be positive integer");
                        }
                    }
                    // A null or empty target list fails.
                    if (config.settings.autoSubTarget == null || config.settings.autoSubTarget.Count <= 0)
                    {
                        throw new Exception("Select at least one target language");
                    }
                }

                // List-valued settings are collected here and written after the loop as
                // comma-joined strings.
                Dictionary<string, List<string>> tmpSettings = new Dictionary<string, List<string>>();
                
                tmpSettings.Add("autoSubRefs", new List<string>());
                tmpSettings.Add("includeRefTypes", new List<string>());
                // Page 9 starts this list empty; other pages start with the posted list. The
                // "Selected" handling below can still replace it.
                tmpSettings.Add("nonTransContents", config.page == 9 ? new List<string>() : config.settings.nonTransContents);
                     
                // go through all get/set properties and them to Settings Dictionary
                foreach(System.Reflection.PropertyInfo info in config.settings.GetType().GetProperties())
                {
                    // bool.ToString gives "True", and a checkbox posts "on"; both count as set in
                    // a case-insensitive comparison. A null value counts as unset.
                    bool bool2Save = (info.GetValue(config.settings)?.ToString() ?? "").Equals("true", StringComparison.CurrentCultureIgnoreCase) || (info.GetValue(config.settings)?.ToString() ?? "").Equals("on", StringComparison.CurrentCultureIgnoreCase);
                    
                    // The flag properties below are not saved one by one; each set flag adds its
                    // word to a list. autoSubRefsBlock and autoSubRefsMedia both set give
                    // autoSubRefs "Block,Media".
                    if (info.Name.Equals("autoSubRefsBlock"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["autoSubRefs"].Add("Block");
                        }
                    }
                    else if (info.Name.Equals("autoSubRefsPage"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["autoSubRefs"].Add("Page");
                        }
                    }
                    else if (info.Name.Equals("autoSubRefsMedia"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["autoSubRefs"].Add("Media");
                        }
                    }
                    else if (info.Name.Equals("autoSubRefsProduct"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["autoSubRefs"].Add("Product");
                        }
                    }
                    else if (info.Name.Equals("autoSubRefsNode"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["autoSubRefs"].Add("Node");
                        }
                    }
                    else if (info.Name.Equals("includeRefTypesBlock"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["includeRefTypes"].Add("Block");
                        }
                    }
                    else if (info.Name.Equals("includeRefTypesPage"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["includeRefTypes"].Add("Page");
                        }
                    }
                    else if (info.Name.Equals("includeRefTypesMedia"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["includeRefTypes"].Add("Media");
                        }
                    }
                    else if (info.Name.Equals("includeRefTypesProduct"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["includeRefTypes"].Add("Product");
                        }
                    }
                    else if (info.Name.Equals("includeRefTypesNode"))
                    {
                        if (bool2Save)
                        {
                            tmpSettings["includeRefTypes"].Add("Node");
                        }
                    }
                    else if (info.Name.Equals("autoSubTarget"))
                    {
                        // The target list is stored as posted; a null list becomes empty.
                        if (config.settings.autoSubTarget != null)
                        {
                            tmpSettings.Add("autoSubTarget", info.GetValue(config.settings) as List<string>);
                        }
                        else
                        {
                            tmpSettings.Add("autoSubTarget", new List<string>());
                        }
                    }
                    else if (!Constants.GLSETTING_PROJECTS.Equals(info.Name))
                    {
                        // All other settings properties are saved under their own property name,
                        // with null written as "". The projects setting is skipped, so this loop
                        // never overwrites the cached project list that CacheTalbeRioProjects
                        // writes.
                        Manager.addOrUpdateGLSettings(info.Name, info.GetValue(config.settings)?.ToString() ?? "");
                    }
                }

                // get all properties not available in Dashboard
                if (config.change != null)
                {
                    // Of the change object's properties, only "Selected" is used.
                    foreach (System.Reflection.PropertyInfo info in config.change.GetType().GetProperties())
                    {
                        var val = info.GetValue(config.change);

                        if (info.Name.Equals("Selected"))
                        {
                            if (val != null)
                            {
                                var allItems = ((List<string>)val);
                                // "false" entries are dropped (case-insensitive), and the rest
                                // replace nonTransContents. ["a", "false", "b"] is stored as
                                // "a,b".
                                var notFalseItems = allItems.Where(item => !item.Equals("false", StringComparison.CurrentCultureIgnoreCase)).ToList<string>();

                                if (tmpSettings.ContainsKey("nonTransContents"))
                                {
                                    tmpSettings["nonTransContents"] = notFalseItems;
                                }
                                else
                                {
                                    tmpSettings.Add("nonTransContents", notFalseItems);
                                }                   
                            }
                            else
                            {
                                // A null "Selected" value clears the non-translatable list.
                                tmpSettings["nonTransContents"] = new List<string>();
                            }
                        }
                    }
                }

                // Form fields whose names start with "glca" become client attributes with the
                // prefix stripped: "glcaColor" is stored under key "Color". A field posted more
                // than once becomes its values joined by commas.
                var prefix = "glca";
                var tmpSettingsClientAttr = new Dictionary<string, string>();
                foreach (var key in collection.Keys)
                {
                    if (key.StartsWith(prefix))
                    {
                        tmpSettingsClientAttr.Add(key.Substring(prefix.Length), collection[key]);
                    }
                }
                // Runs on every general save, so saving a page without "glca" fields writes an
                // empty value for this setting.
                if (tmpSettingsClientAttr.Count > 0)
                {
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_CAS, JsonConvert.SerializeObject(tmpSettingsClientAttr));
                }
                else
                {
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_CAS, "");
                }

                 
                // once settings are processed then save them
                foreach (KeyValuePair<string, List<string>> kp in tmpSettings)
                {

                    // Every collected list is written on each general save; null or empty lists
                    // are stored as "".
                    if (kp.Value != null && kp.Value.Count > 0)
                    {
                        // write comma separated list, as split string
                        Manager.addOrUpdateGLSettings(kp.Key, String.Join(",", kp.Value) ?? "");
                    }
                    else
                    {
                        // set empty
                        Manager.addOrUpdateGLSettings(kp.Key, "");
                    }
                }

                // The configuration object is written after all settings, and after the secret
                // restore above.
                Manager.updateConfiguration(config.config);


                string error = null;
                // success and error can both be set below, and the final view shows both on the
                // saved page.
                string success = "Configuration updated";

                if (config.page == 3 || config.page == 13)
                {
                    // this one is important for logging to GCC to work
                    Manager.resetLogging();
                }
                // Settings are already saved at this point, so a bad log size here only adds an
                // error message and nothing is rolled back.
                if (config.page == 16)
                {
                    try
                    {
                        Manager.initLastLogMessages(int.Parse(config.settings.lastLogSize), config.settings.lastLogSort);
                    }
                    catch (Exception exc)
                    {
                        error = "Error updating config. " + exc.Message;
                    }
                }
                if (config.page == 1)
                {
                    // A null result means the connection and classifier check passed; any other
                    // text becomes the page error.
                    error = testConnection(config.config.fileFormat);
                }
                else if (config.page == 13) {
                    try
                    {
                        // A true result extends the success text; an exception becomes the error
                        // and is logged.
                        if (Manager.CheckPssConnection())
                        {
                            success += ". Connection correct";
                        }
                    }
                    catch (Exception exc)
                    {
                       error = "Configuration incorrect. " + exc.Message;
                        Manager.log(LogLevel.Error, "GCC connection failed", exc);
                    }
                }

                // re-initialize if needed to complete
                return View("/Views/Dashboard/Config.cshtml", new UIConfig(config.page, success, error));
            }
            catch (Exception e)
            {
                // Shows the posted page, or page 1 when no "page" field was sent, with the
                // validation or save message.
                Manager.log(LogLevel.Error, "Error saving config", e);
                return View("/Views/Dashboard/Config.cshtml", new UIConfig(collection.ContainsKey("page") ? int.Parse(collection["page"].ToString()) : 1, null, "Error saving config. " + e.Message));
            }

        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Caches project names from TalbeRio
        /// </summary>
        /// <param name="projects">Array of Projects</param>
        /// <returns>Nothing</returns>
        private void CacheTalbeRioProjects(Connect.Model.Project[] projects)
        {
            List<GLProject> glProjects = new List<GLProject>();

            // Each project is wrapped in a GLProject; an empty array is stored as "[]".
            foreach (Connect.Model.Project project in projects)
            {
                GLProject gLProject = new GLProject(project);
                glProjects.Add(gLProject);
            }
            // The list is serialized to JSON and stored under the projects setting that the
            // general save loop leaves alone.
            var jsonString = JsonConvert.SerializeObject(glProjects);
            // Needed for creation of TalbeRio Translation jobs we saveit in Settings
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PROJECTS, jsonString);
        }
        /// <summary>
        /// Tests connection to site and PD.
        /// </summary>
        /// <returns>Any exception messages if any errors occur.</returns>
        private string testConnection(string fileFormat)
        {
            try
            {
                // Both the connection and the login are exercised by fetching the project list
                // with the stored PD configuration; a failure here lands in the outer catch.
                Connect.Model.Project[] projects = new Connect.GLExchange(Manager.getPDConfig()).getProjects();


                try
                {
                    var formatFound = false;
                    if (!string.IsNullOrWhiteSpace(fileFormat))
                    {
                        // Scans each project's file formats for an exact, case-sensitive match and
                        // stops at the first project that supports the classifier.
                        foreach (Connect.Model.Project project in projects)
                        {
                            foreach (string format in project.fileFormats)
                            {
                                if (format.Equals(fileFormat))
                                {
                                    formatFound = true;
                                }
                            }

                            if (formatFound) {
                                break;
                            }

                        }
                    }

                    // A blank classifier skips the scan, so it is reported as not supported.
                    if (!formatFound)
                    {
                        return "Classifier not supported";
                    }
                }
                catch (Exception e)
                {
                    Manager.log(LogLevel.Debug, "validateClassifier()", e);
                    return "Classifier incorrect";
                }
                // null is the success value that the page 1 save relies on.
                return null;
            }
            catch (Exception e)
            {
                // The check goes by the exception's simple type name, so any exception class with
                // that name counts as a bad URL.
                if (e.GetType().Name.Equals("EndpointNotFoundException"))
                {
                    Manager.log(LogLevel.Error, "Endpoint not found", "testConnection()");
                    return "Url incorrect";
                }
                else if(e.Message.ToLower().IndexOf("login") >= 0)
                {
                    Manager.log(LogLevel.Error, "Incorrect login", "testConnection()");
                    return "Incorrect login information";
                }
                else
                {
                    // Everything else is logged as Critical and reported as no connection.
                    Manager.log(LogLevel.Critical, "Error testing connection", "testConnection()", e);
                    return "No PD connection";
                }

            }
        }
        /// <summary>
        /// Accepts a fixed date, a blank value (only when allowEmpty is true), or a relative
        /// offset.
        /// </summary>
        private bool isDueDateCorrect(string toValidate, bool allowEmpty = true)
        {
            DateTime dateTemp;
            var tempString = toValidate;
            // The null provider means the current culture, and the pattern is month/day/year. A
            // parsed date is midnight of that day.
            if (DateTime.TryParseExact(toValidate, "M/d/yyyy", (IFormatProvider)null, System.Globalization.DateTimeStyles.None, out dateTemp))
            {
                // correct
                if (dateTemp < DateTime.Now)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            else if (string.IsNullOrWhiteSpace(tempString))
            {
                // TryParseExact fails on null, so null input also ends here and returns
                // allowEmpty.
                return allowEmpty;
            }
            else
            {
                // A relative offset is "+", optional digits, then one unit letter d, m or h in
                // either case. "+10d" and "+2H" pass, "+d" passes too, and "10d" without the plus
                // fails.
                Regex rx = new Regex(@"^[\+]{1}[0-9]*[dmhDMH]{1}$");
                // Leading and trailing spaces are trimmed before matching, but not before the date
                // parse above.
                if (rx.IsMatch(tempString.Trim()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }
        #endregion
    }
}
