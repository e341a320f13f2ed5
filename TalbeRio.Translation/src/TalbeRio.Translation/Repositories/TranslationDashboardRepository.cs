/*
 * Backs the translation dashboard by reading and updating three dynamic data stores. They hold
 * submissions (TalbeRioJob), their per-language jobs (TalbeRioLanguageJob, linked by
 * TalbeRioJobId) and the content items inside each language job (TalbeRioJobItem, linked by
 * LanguageJobId). List and detail queries turn a menu code such as "active" into a set of statuses
 * through GetFilterStatus, then filter, sort and page the matching records. Cancel, archive, clone
 * and resend actions change items and then push the new status upward through
 * UpdateParentsFromTalbeRioJobITem, which reads the item's stored siblings, so the item must be
 * saved first. A reconciliation pass derives each language job's status from its items and
 * notifies the submission's creator when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TalbeRio.Translation.Models;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Hierarchical;
using TalbeRio.Translation.Common.Database;
using EPiServer;
using EPiServer.Data.Dynamic;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Scheduler;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Core;
using EPiServer.Web;
using System.Linq.Expressions;
using TalbeRio.Translation.Core;
using EPiServer.Web.Routing;
using TalbeRio.Translation.Core.Notification;
using TalbeRio.Translation.Core.Notification.MessageResult;
using EPiServer.Shell.UI.Messaging;

namespace TalbeRio.Translation.Repositories
{
	/// <summary>
	/// The class keeps no fields, so no store or record lives between calls. Helpers that read data
	/// open their own store and materialise results with ToList before the using block ends. The
	/// detail helpers are the exception: they take the store JobDetail holds open and return
	/// deferred queries that it runs while that store is still open.
	/// </summary>
	public class TranslationDashboardRepository : ITranslationDashboardRepository
	{
		#region JOB team
		/// <summary>
		/// Turns a locale code into the display name held in the target-language map, matching on
		/// EPiLanguageLocale. When no entry matches, the code itself is returned, so an unmapped
		/// "xx-YY" shows as "xx-YY" rather than blank.
		/// </summary>
		string GetLocaleName(List<LangMap> langMaps, string locale)
		{
			var foundCulture = langMaps.FirstOrDefault(x => x.EPiLanguageLocale == locale);
			if (foundCulture != null)
				return foundCulture.EPiLanguage;
			return locale;
		}

		/// <summary>
		/// Maps a menu code to its heading text. Codes without a case fall to the default and read
		/// "My Jobs"; this includes "cancelled", "archive", null and anything unknown.
		/// </summary>
		private string GetStatusByCode(string status)
		{
			switch (status)
			{
				case "active":
					return "Active Jobs";
				case "completed":
					return "Completed Jobs";
				case "published":
					return "Published Jobs";
				case "myjobs":
					return "My Jobs";
				case "alljobs":
					return "All Jobs";
				case "error":
					return "Error Jobs";
				default:
					return "My Jobs";
			}
		}
		/// <summary>
		/// Builds the fixed top-level menu of eight status codes in display order. New objects are
		/// created on each call, so BuildTreeMenus can attach children without altering items
		/// handed out earlier. A code here with no case in GetFilterStatus would list records of
		/// every status.
		/// </summary>
		private TreeMenuItem[] DefaultTreeItems()
		{
			List<TreeMenuItem> items = new List<TreeMenuItem>()
			{
				new TreeMenuItem()
				{
					code = "myjobs",
					name = "My Jobs"
				},
				new TreeMenuItem()
				{
					code = "alljobs",
					name = "All Jobs"
				},
				new TreeMenuItem
				{
					code = "active",
					name = "Active Jobs"
				},
				new TreeMenuItem
				{
					code = "completed",
					name = "Completed Jobs"
				},
				new TreeMenuItem
				{
					code = "published",
					name = "Published Jobs"
				},
				new TreeMenuItem
				{
					code = "cancelled",
					name = "Cancelled Jobs"
				}
				,
				new TreeMenuItem
				{
					code = "error",
					name = "Error Jobs"
				},
				new TreeMenuItem
				{
					code = "archive",
					name = "Archived Translation Jobs"
				}

			};
			return items.ToArray();
		}

		/// <summary>
		/// Collects the distinct target locales across all language jobs as menu entries named
		/// through GetLocaleName, whatever their status or owner. The whole store is read into
		/// memory before Distinct runs.
		/// </summary>
		private List<TreeMenuItem> GetJobLangsMenuItemsNew()
		{
			var targetLangs = Manager.getTargetLanguages();
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				var result = store.Items<TalbeRioLanguageJob>().ToList().Select(x => x.TargetLocale).Distinct().Select(it =>
					new TreeMenuItem
					{
						name = GetLocaleName(targetLangs, it),
						code = it
					}).ToList();
				return result;
			}
		}

		/// <summary>
		/// Works like GetJobLangsMenuItemsNew but is limited to the language jobs whose guid is in
		/// jobLangs. An empty list yields no entries.
		/// </summary>
		private List<TreeMenuItem> GetJobLangsMenuItems(List<Guid> jobLangs)
		{
			var targetLangs = Manager.getTargetLanguages();
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				var translationJobItems = store.Items<TalbeRioLanguageJob>().Where(x => jobLangs.Contains(x.guid)).ToList()
				.Select(x => x.TargetLocale).Distinct().ToList();
				var result = translationJobItems.Select(it =>
					new TreeMenuItem
					{
						name = GetLocaleName(targetLangs, it),
						code = it
					}).ToList();
				return result;
			}
		}

		/// <summary>
		/// Builds locale entries from the current user's submissions only. It takes jobs created by
		/// the signed-in identity whose status is in the "myjobs" set and turns their guids into
		/// strings, because TalbeRioJobId is compared as text. It then gathers the distinct target
		/// locales of their language jobs.
		/// </summary>
		private List<TreeMenuItem> GetMyJobsMenuItems(IEnumerable<Guid> jobLangIds)
		{
			var targetLangs = Manager.getTargetLanguages();
			var currentUser = PrincipalInfo.CurrentPrincipal.Identity.Name;
			var activeStatus = GetFilterStatus("myjobs");
			using (var store = GetDBMethods.getStore("TalbeRioJob"))
			{
				var myJobGuids = store.Items<TalbeRioJob>().Where(p => activeStatus.Contains(p.Status) && p.Creator == currentUser).ToList().Select(j => j.guid.ToString()).ToList();
				using (var store2 = GetDBMethods.getStore("TalbeRioLangJob"))
				{
					var result = store2.Items<TalbeRioLanguageJob>().Where(items => myJobGuids.Contains(items.TalbeRioJobId)).ToList().Select(x => x.TargetLocale).Distinct().Select(x => new TreeMenuItem
					{
						name = GetLocaleName(targetLangs, x),
						code = x
					}).ToList();
					return result;
				}
			}
		}

		/// <summary>
		/// Produces the dashboard tree: each default status entry gets one child per locale found
		/// by GetJobLangsMenuItemsNew. Child codes join both levels, so with locales de-DE and
		/// fr-FR the "active" entry gets children "active-de-DE" and "active-fr-FR". With no
		/// language jobs, every entry has an empty child list.
		/// </summary>
		public TreeMenuItem[] BuildTreeMenus()
		{
			var result = new List<TreeMenuItem>();
			//get lang by job locales
			using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
			{
				var jobLangMenus = GetJobLangsMenuItemsNew();
				var defaultArray = DefaultTreeItems();
				for (var i = 0; i < defaultArray.Length; i++)
				{
					var treeItem = defaultArray[i];
					// A new TreeMenuItem is made under every parent, so no child object is shared
					// between two entries; the locale entry's own children list is passed along as
					// it is.
					treeItem.children = jobLangMenus.Select((TreeMenuItem j) => new TreeMenuItem(treeItem.code + "-" + j.code, j.name, j.children)).ToList();

					result.Add(treeItem);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// "myjobs" and "alljobs" return the same set, which leaves out only Archived; limiting to
		/// the current user is done by the callers. Unknown, empty or null codes return an empty
		/// array. GetTranJobsByLangStatus and ApplySearchingConditionDetailJob treat that as no
		/// status filter, so records of every status, Archived included, come back.
		/// </summary>
		private TranslationStatus[] GetFilterStatus(string status)
		{
			//status support: myjobs|alljobs|active|completed|published|cancelled|error|archive
			switch (status)
			{
				case "myjobs":
					return new TranslationStatus[] {TranslationStatus.Created, TranslationStatus.WaitingToSend, 
						TranslationStatus.Sending, TranslationStatus.SentAhead, TranslationStatus.Sent, 
						TranslationStatus.Receiving, TranslationStatus.Received, TranslationStatus.ReadyForImport,
						TranslationStatus.Importing, TranslationStatus.Imported, TranslationStatus.ToCancel, 
						TranslationStatus.Cancelled, TranslationStatus.Published,
						TranslationStatus.NoSend, TranslationStatus.NotExists,
						TranslationStatus.Error, TranslationStatus.ImportError, TranslationStatus.ExportError };
				case "alljobs":
					return new TranslationStatus[] {TranslationStatus.Created, TranslationStatus.WaitingToSend, 
						TranslationStatus.Sending,TranslationStatus.SentAhead, TranslationStatus.Sent, 
						TranslationStatus.Receiving, TranslationStatus.Received, TranslationStatus.ReadyForImport,
						TranslationStatus.Importing, TranslationStatus.Imported,  TranslationStatus.ToCancel, 
						TranslationStatus.Cancelled, TranslationStatus.Published,
						TranslationStatus.NoSend, TranslationStatus.NotExists,
						TranslationStatus.Error, TranslationStatus.ImportError, TranslationStatus.ExportError};
				// "active" omits Imported, Cancelled, Published and Archived but keeps the three
				// error statuses, so items in error remain in the active list.
				case "active":
					return new TranslationStatus[] {TranslationStatus.Created, TranslationStatus.WaitingToSend, TranslationStatus.Sending,
						TranslationStatus.SentAhead, TranslationStatus.Sent, TranslationStatus.Receiving, TranslationStatus.Received,TranslationStatus.ReadyForImport, 
						TranslationStatus.Importing,  TranslationStatus.ToCancel, 
						TranslationStatus.NoSend, TranslationStatus.NotExists,
						TranslationStatus.Error, TranslationStatus.ImportError, TranslationStatus.ExportError};
				// "completed" includes Cancelled as well as Imported, so a cancelled item matches
				// both "completed" and "cancelled".
				case "completed":
					return new TranslationStatus[] { TranslationStatus.Imported, TranslationStatus.Cancelled };
				case "published":
					return new TranslationStatus[] { TranslationStatus.Published };
				case "cancelled":
					return new TranslationStatus[] { TranslationStatus.Cancelled, TranslationStatus.ToCancel };
				case "error":
					return new TranslationStatus[] { TranslationStatus.Error, TranslationStatus.ImportError, TranslationStatus.ExportError };
				case "archive":
					return new TranslationStatus[] { TranslationStatus.Archived };
				default:
					return new TranslationStatus[] { };
			}
		}

		/// <summary>
		/// Loads the submissions whose guid is in jobId. Ids with no record are simply absent from
		/// the result.
		/// </summary>
		private List<TalbeRioJob> LoadJobs(List<Guid> jobId)
		{
			using (var store = GetDBMethods.getStore("TalbeRioJob"))
			{
				return store.Items<TalbeRioJob>().Where(x => jobId.Contains(x.guid)).ToList();
			}
		}

		/// <summary>
		/// Builds the flat dashboard job list in three steps. First it picks submissions: only the
		/// caller's own when jobStatus is blank or "myjobs", otherwise all. Next it finds the
		/// language-job ids that own at least one item matching the status set and lang. Finally,
		/// for each chosen submission, it loads the language jobs in that id set and flattens each
		/// into a LanguageJob row. A submission with no matching items contributes no rows.
		/// </summary>
		private List<LanguageJob> GetTranJobsByLangStatus(string lang, string jobStatus)
		{
			List<TalbeRioJob> tranJobs = new List<TalbeRioJob>();
			IEnumerable<Guid> jobLangsByStatus = null;
			using (var store = GetDBMethods.getStore("TalbeRioJob"))
			{
				//Filter by Job Status
				if (String.IsNullOrWhiteSpace(jobStatus) || jobStatus == "myjobs")
				{
					// Creator is compared with the signed-in identity name through string.Equals,
					// so case must match exactly.
					tranJobs = store.Items<TalbeRioJob>().Where(t => PrincipalInfo.CurrentPrincipal.Identity.Name.Equals(t.Creator)).ToList();
				}
				else
					tranJobs = store.Items<TalbeRioJob>().ToList();
			}
			// The same raw jobStatus drives both steps: "myjobs" limits submissions to the user
			// above and selects its status set here.
			var listStatus = GetFilterStatus(jobStatus);
			// Get Jobs By Language job status and LanguageJob
			using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
			{
				if (listStatus.Count() > 0)
				{
					var listStatusInt = listStatus.Select(x => (int)x);
					if (String.IsNullOrEmpty(lang))
					{
						// Only item statuses are tested, not the language job's own status, so a
						// language job is listed when any one of its items is in the set.
						// LanguageJobId is stored as text and parsed back to Guid; a malformed
						// value throws out of the method.
						jobLangsByStatus = store.Items<TalbeRioJobItem>().Where(x => listStatusInt.Contains(x.status))
						.ToList().Select(x => x.LanguageJobId).Distinct().ToList()
						.Select(x => Guid.Parse(x)).ToList();
					}
					else
					{
						// With a language given, items whose projectLanguage is empty also pass,
						// so they keep their language job visible under every language. The
						// no-status branch below makes no such allowance.
						jobLangsByStatus = store.Items<TalbeRioJobItem>().Where(x => listStatusInt.Contains(x.status) && (string.IsNullOrEmpty(x.projectLanguage) || lang.Equals(x.projectLanguage)))
						.ToList().Select(x => x.LanguageJobId).Distinct().ToList()
						.Select(x => Guid.Parse(x)).ToList();
					}
				}
				else
				{
					if (String.IsNullOrEmpty(lang))
					{
						jobLangsByStatus = store.Items<TalbeRioJobItem>().ToList().Select(x => x.LanguageJobId).Distinct().ToList()
						.Select(x => Guid.Parse(x)).ToList();
					}
					else
					{
						jobLangsByStatus = store.Items<TalbeRioJobItem>()
						.Where(x => lang.Equals(x.projectLanguage))
						.ToList()
						.Select(x => x.LanguageJobId).Distinct().ToList()
						.Select(x => Guid.Parse(x)).ToList();
					}
				}
			}

			//end get type
			using (var langJobStore = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				var langJobs = new List<LanguageJob>();
				const int batchSize = 1900;
				var targetLangs = Manager.getTargetLanguages();
				foreach (var job in tranJobs)
				{
					List<TalbeRioLanguageJob> translationLangJobs = new List<TalbeRioLanguageJob>();
					if (jobLangsByStatus.Count() > batchSize)
					{
						// lastBatchSize is the number of chunks, each sent as one query of at most
						// batchSize ids. For example, 4000 ids give Math.Ceiling(4000 / 1900) = 3
						// queries over ids 0-1899, 1900-3799 and 3800-3999, and their results are
						// appended. The chunking is repeated for every submission in the outer
						// loop.
						var lastBatchSize = (int)Math.Ceiling((double)jobLangsByStatus.Count() / batchSize);
						for (int it = 0; it < lastBatchSize; it++)
						{
							List<Guid> jobLangs = jobLangsByStatus.Skip(it * batchSize).Take(batchSize).ToList();
							translationLangJobs.AddRange(langJobStore.Items<TalbeRioLanguageJob>().Where(items => items.TalbeRioJobId.Equals(job.guid.ToString()) && jobLangs.Contains(items.guid)).ToList());
						}
					}
					else
					{
						translationLangJobs = langJobStore.Items<TalbeRioLanguageJob>().Where(items => items.TalbeRioJobId.Equals(job.guid.ToString()) && jobLangsByStatus.Contains(items.guid)).ToList();
					}
					foreach (var tranj in translationLangJobs)
					{
						// Creates one row per language job. LastModified prefers the language
						// job's modification date, then the submission's, then the creation date.
						// The test for a set date is a year after 2015, so an unset DateTime (year
						// 1) falls through to the next source. Created is display text, while
						// CreatedDate keeps the DateTime used for the default sort.
						langJobs.Add(new LanguageJob
						{
							Id = tranj.guid.ToString(),
							SubmissionId = job.submissionId,
							Name = job.JobName,
							Creator = job.Creator,
							Created = job.createdDate.ToString(),
							CreatedDate = job.createdDate,
							LastModified = tranj.lastModifiedDate.Year > 2015 ? tranj.lastModifiedDate.ToString() : (job.lastModifiedDate.Year > 2015 ? job.lastModifiedDate.ToString() : job.createdDate.ToString()),
							Status = tranj.Status.ToString(),
							Language = GetLocaleName(targetLangs, tranj.TargetLocale),
							LanguageCode = tranj.TargetLocale
						});
					}
				}
				return langJobs;
			}
		}
		/// <summary>
		/// Returns one page of the dashboard job list. page counts from 1, and 0 is also read as
		/// the first page. The lower-cased filter matches Name and Creator case-insensitively and
		/// SubmissionId as text. total is taken after filtering and before paging, so it counts all
		/// matches, not just this page.
		/// </summary>
		public SearchJobs ListJobs(string lang, string status, int page, string filter = "", string column = "", string order = "")
		{
			if (!string.IsNullOrEmpty(filter))
				filter = filter.ToLower();
			else
				filter = "";
			// Page size comes from the TalbeRioJobPaging setting; a missing, non-numeric, zero or
			// negative value leaves 50. For example, with setting 20 and page 3, qPage is 2 and
			// rows 40-59 are returned.
			int.TryParse(Manager.getGLSettingValue("TalbeRioJobPaging"), out int pageSize);
			pageSize = pageSize > 0 ? pageSize : 50;
			int qPage = page;
			if (page > 0)
			{
				qPage = page - 1;
			}
			var list = GetTranJobsByLangStatus(lang, status).AsQueryable();
			if (!string.IsNullOrEmpty(filter))
			{
				list = list.Where(x => (!string.IsNullOrEmpty(x.Name) && x.Name.ToLower().Contains(filter)) || (!string.IsNullOrEmpty(x.Creator) && x.Creator.ToLower().Contains(filter)) || x.SubmissionId.ToString().Contains(filter));
			}
			IEnumerable<LanguageJob> mhits = null;
			if (!string.IsNullOrEmpty(order) && !string.IsNullOrEmpty(column))
			{
				// column names a LanguageJob property that is read by reflection for each row, so
				// the sort key is that property's value. "esc" sorts ascending and "dsc"
				// descending. Sorting runs in memory because the queryable wraps an in-memory
				// list.
				Func<LanguageJob, object> func = (item) => item.GetType().GetProperty(column).GetValue(item, null);

				if (order == "esc")
				{
					mhits = list.OrderBy(func);
				}
				else if (order == "dsc")
				{
					mhits = list.OrderByDescending(func);
				}
			}
			else
			{
				// Without both a column and an order, the newest submissions come first.
				mhits = list.OrderByDescending(x => x.CreatedDate);
			}

			var total = mhits.Count();

			var newhits = mhits.Skip(pageSize * qPage).Take(pageSize);
			return new SearchJobs
			{
				jobs = newhits,
				page = page,
				status = status,
				lang = lang,
				total = total,
				pageSize = pageSize
			};
		}

		/// <summary>
		/// Counts whole pages by integer division, then adds one when items are left over. For
		/// example, 103 items at 50 per page give 2 + 1 = 3, and 100 items give 2. A pageSize of
		/// zero throws DivideByZeroException.
		/// </summary>
		int GetTotalPage(int pageSize, int totalItem)
		{
			var totalPage = (int)Math.Ceiling((decimal)(totalItem / pageSize));
			var remain = totalItem % pageSize;
			if (remain > 0)
				return totalPage + 1;
			return totalPage;
		}

		/// <summary>
		/// Loads the language jobs whose guid is in jobLangs. ArchiveJob uses it to find which
		/// EPiServer projects belong to the archived items.
		/// </summary>
		private List<TalbeRioLanguageJob> GetTranLangByIds(List<Guid> jobLangs)
		{
			var targetLangs = Manager.getTargetLanguages();
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				return store.Items<TalbeRioLanguageJob>().Where(x => jobLangs.Contains(x.guid)).ToList().Distinct().ToList();
			}
		}

		/// <summary>
		/// Splits ids on seperator and drops empty segments, so "a,,b," gives ["a","b"]. Null or
		/// empty input gives an empty list.
		/// </summary>
		private List<string> ConvertString2List(string ids, char seperator)
		{
			if (!string.IsNullOrEmpty(ids))
			{
				return ids.Split(seperator).Where(i => !String.IsNullOrEmpty(i) && i.Length > 0).ToList();
			}
			return new List<string>();
		}

		/// <summary>
		/// Parses "first;second" pairs; callers read the first part as a language-job guid. Outer
		/// segments are split on seperator, then each on ';'. Only segments with at least two
		/// distinct non-empty parts are kept; extra parts are ignored and duplicate pairs dropped.
		/// For example, "g1;de,g2;fr,g1;de,bad" gives (g1,de) and (g2,fr). Because inner parts are
		/// made distinct, "x;x" collapses to one part and is skipped.
		/// </summary>
		private List<Tuple<string, string>> ConvertString2ListTuple(string ids, char seperator)
		{
			var result = new List<Tuple<string, string>>();
			if (!string.IsNullOrEmpty(ids))
			{
				foreach (var x in ids.Split(seperator).Where(i => !String.IsNullOrEmpty(i) && i.Length > 0).ToList().Distinct().ToList())
				{
					var splits = x.Split(';').Where(i => !String.IsNullOrEmpty(i) && i.Length > 0).ToList().Distinct().ToList();
					if (splits.Count >= 2)
					{
						var submissionId = splits[0];
						var language = splits[1];
						if (!result.Any(x => x.Item1.Equals(submissionId) && x.Item2 == language))
						{
							result.Add(new Tuple<string, string>(submissionId, language));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Cancels job items given as comma-separated guids. All ids are parsed before any change,
		/// so a malformed guid logs the error and returns false with nothing saved. Each item is
		/// saved before UpdateParentsFromTalbeRioJobITem runs, because that method reads its
		/// siblings' stored statuses. A failure part-way leaves the items already processed saved.
		/// </summary>
		public bool CancelTargets(string ids)
		{
			try
			{
				using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
				{
					var idsList = ids.Split(',').Where(i => !String.IsNullOrEmpty(i) && i.Length > 0)
						.Select(i => Guid.Parse(i)).ToList();
					var itemsJobs = store.Items<TalbeRioJobItem>().Where(x => idsList.Contains(x.guid)).ToList();
					foreach (var it in itemsJobs)
					{
						// Items whose stored status is 0 or 1 are set to 14 and their parents
						// updated as Cancelled. All other items are set to 13 and their parents
						// updated as ToCancel.
						if (it.status == 1 || it.status == 0)//created ,cancelled
						{
							it.status = 14;
							store.Save(it);
							UpdateParentsFromTalbeRioJobITem(it, TranslationStatus.Cancelled);

						}
						else
						{
							it.status = 13;
							store.Save(it);
							UpdateParentsFromTalbeRioJobITem(it, TranslationStatus.ToCancel);
						}
					}
				}
				return true;
			}
			catch (Exception e)
			{
				Manager.log((int)GLLogLevel.Error, "Exception while cancel targets", "CancelTargets(" + ids + ")", e, null);
				return false;
			}
		}

		/// <summary>
		/// Makes a clone name not already in names. An existing "(Cloned_" suffix is cut off first,
		/// together with the character before it, so "News (Cloned_2)" becomes "News" and the
		/// search restarts at "News (Cloned_1)". Numbers 1 to 99 are tried in order; if all are
		/// taken, the result is "... (Cloned_99)" even though it exists. A name starting with
		/// "(Cloned_" is not trimmed, since IndexOf must be above 0.
		/// </summary>
		private string getSubmissionName(string expectedName, List<string> names)
		{
			if (expectedName.IndexOf("(Cloned_") > 0)
			{
				expectedName = expectedName.Substring(0, expectedName.IndexOf("(Cloned_") - 1);
			}
			string result = expectedName;
			for (int i = 1; i < 100; i++)
			{
				result = expectedName + " (Cloned_" + i + ")";
				if (!names.Contains(result))
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Creates and publishes a new translation project under the translation root from the
		/// submission of one language job. ids is a single language-job guid, compared as text. The
		/// method returns the new name, or the string "false" when the language job or submission
		/// is missing or anything throws. Settings come from the submission's stored project JSON
		/// when present; otherwise they are rebuilt from its items, global settings and language
		/// jobs.
		/// </summary>
		public string CloneSubmission(string ids)
		{
			try
			{
				//get submission
				using (var store = GetDBMethods.getStore("TalbeRioJob"))
				{
					using (var storeLang = GetDBMethods.getStore("TalbeRioLangJob"))
					{
						var subId = storeLang.Items<TalbeRioLanguageJob>().Where(x => ids.Equals(x.guid.ToString())).ToList().Select(x => x.TalbeRioJobId).FirstOrDefault();
						if (subId != null)
						{
							var sub = store.Items<TalbeRioJob>().Where(items => subId.Equals(items.guid.ToString())).ToList().FirstOrDefault();
							if (sub != null)
							{
								Manager.log((int)GLLogLevel.SubmissionInfo, "Cloning  submission " + sub.JobName, "CloneSubmission(" + subId + "," + ids + ")");
								var config = Manager.getConfiguration();
								IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();

								// Names of all children of the translation root are collected so
								// getSubmissionName can avoid them.
								List<string> names = repo.GetChildren<IContent>(TranslationProjectService.TranslationRoot).ToList().Select(e => e.Name).ToList();
								// When the name starts with the configured prefix, the prefix and
								// the one character after it are removed before numbering. For
								// example, prefix "GL" turns "GL_News" into "News".
								var cloneName = getSubmissionName(sub.JobName.StartsWith(config.submissionPrefix) ? sub.JobName.Substring(config.submissionPrefix.Length + 1) : sub.JobName, names);
								var tp = (TranslationProject)repo.GetDefault<TranslationProject>(TranslationProjectService.TranslationRoot).CreateWritableClone();
								tp.Name = cloneName;
								Manager.log((int)GLLogLevel.SubmissionInfo, "New name " + cloneName, "CloneSubmission(" + sub.epiProjectJson + ")");

								if (!string.IsNullOrWhiteSpace(sub.epiProjectJson))
								{
									// The serialized project is copied field by field onto the new
									// project. Its references are appended to whatever
									// ReferenceList the default project already holds.
									var tps = (TranslationProjectSerialized)JsonConvert.DeserializeObject(sub.epiProjectJson, typeof(TranslationProjectSerialized));
									if (tp.ReferenceList == null)
									{
										tp.ReferenceList = new ContentArea();
									}
									if (tps.ReferenceList != null)
									{
										tps.ReferenceList.ForEach((string i) =>
										{
											tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = ContentReference.Parse(i) });
										});
									}
									if (!string.IsNullOrWhiteSpace(tps.CustomReferences))
									{

										// Text that already mentions "ContentReference" is copied
										// unchanged. Any other text becomes both the Name and the
										// ContentReference of a single CustomProjectReference,
										// serialized as a one-item list.
										if (tps.CustomReferences.Contains("ContentReference"))
										{
											tp.CustomReferences = tps.CustomReferences;

										}
										else
										{
											var refs = new List<CustomProjectReference>();
											refs.Add(new CustomProjectReference()
											{
												Name = tps.CustomReferences,
												ContentReference = tps.CustomReferences
											});
											tp.CustomReferences = JsonConvert.SerializeObject(refs);
										}
									}
									tp.DueDate = tps.DueDate;
									tp.IncludeChildItems = tps.IncludeChildItems;
									tp.IncludeDuplicateRequest = tps.IncludeDuplicateRequest;
									tp.IncludeExpiredSource = tps.IncludeExpiredSource;
									tp.ExcludeExpiredChilds = tps.ExcludeExpiredChilds;
									tp.ExcludeExpiredReferences = tps.ExcludeExpiredReferences;
									tp.IncludeExpiredTarget = tps.IncludeExpiredTarget;
									tp.IncludeProductVariations = tps.IncludeProductVariations;
									tp.IncludeReferencedContent = tps.IncludeReferencedContent;
									tp.IncludeUnchangedContent = tps.IncludeUnchangedContent;
									tp.Instructions = tps.Instructions;
									tp.Locale.CustomAttributes = tps.CustomAttributes;
									tp.Locale.ProjectTicket = tps.ProjectTicket;
									tp.Locale.SourceLocale = tps.SourceLocale;
									tp.Locale.TargetLocales = tps.TargetLocales;
									tp.PostTranslationAction = tps.PostTranslationAction;
									tp.RefContentTypes.ReferenceTypes = tps.RefContentTypes;
									tp.ReferenceDepth = tps.ReferenceDepth;
									tp.ExcludeItems = tps.ExcludeItems;
								}
								else
								{
									if (tp.ReferenceList == null)
									{
										tp.ReferenceList = new ContentArea();
									}
									// Without stored JSON, references are rebuilt from the items
									// sharing the submission's workId. Groups come in the order
									// Page, Block, Product, Variation, then every other type, each
									// sorted by page name with duplicate links removed within the
									// group. A link appearing under two types is added twice.
									using (var storeItem = GetDBMethods.getStore("TalbeRioJobItem"))
									{
										var items = storeItem.Items<TalbeRioJobItem>().Where(x => x.workId.Equals(sub.workId)).ToList();
										items.Where(i => i.pageType.Equals("Page")).OrderBy(i => i.pageName).Select(i => i.pageLink).Distinct().ToList().ForEach(i =>
										{
											tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = ContentReference.Parse(i) });
										});
										items.Where(i => i.pageType.Equals("Block")).OrderBy(i => i.pageName).Select(i => i.pageLink).Distinct().ToList().ForEach(i =>
										{
											tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = ContentReference.Parse(i) });
										});
										items.Where(i => i.pageType.Equals("Product")).OrderBy(i => i.pageName).Select(i => i.pageLink).Distinct().ToList().ForEach(i =>
										{
											tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = ContentReference.Parse(i) });
										});
										items.Where(i => i.pageType.Equals("Variation")).OrderBy(i => i.pageName).Select(i => i.pageLink).Distinct().ToList().ForEach(i =>
										{
											tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = ContentReference.Parse(i) });
										});
										items.Where(i => !i.pageType.Equals("Variation") && !i.pageType.Equals("Page") && !i.pageType.Equals("Block") && !i.pageType.Equals("Product")).OrderBy(i => i.pageName).Select(i => i.pageLink).Distinct().ToList().ForEach(i =>
										{
											tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = ContentReference.Parse(i) });
										});

									}


									// The expired-target and unchanged-content flags are true only
									// when their global setting is exactly "1". A missing
									// PostTranslationAction setting falls back to NONE.
									var glSettings = Manager.getGLSettings();
									var mp = glSettings.Where(st => st.name.Equals(Constants.GLSETTING_INCL_EXPIRED_TARGET)).FirstOrDefault();
									tp.IncludeExpiredTarget = mp != null ? "1".Equals(mp.value) : false;

									tp.Instructions = sub.Instructions;

									mp = glSettings.Where(st => st.name.Equals(Constants.GLSETTING_INCL_UNCHANGED)).FirstOrDefault();
									tp.IncludeUnchangedContent = mp != null ? "1".Equals(mp.value) : false;

									mp = glSettings.Where(st => st.name.Equals(Constants.GLSETTING_POSTTRANSLATIONACTION)).FirstOrDefault();
									tp.PostTranslationAction = mp != null ? mp.value : PostTranslationAction.NONE.ToString();

									tp.Locale.ProjectTicket = sub.ProjectTicket;
									tp.Locale.SourceLocale = sub.SourceLocale;
									var itemLangJobs = storeLang.Items<TalbeRioLanguageJob>().Where(items => items.TalbeRioJobId.Equals(sub.guid.ToString())).ToList();
									// Target locales are the distinct locales of the submission's
									// language jobs joined with commas, for example "de-DE,fr-FR".
									tp.Locale.TargetLocales = String.Join(",", itemLangJobs.Select(x => x.TargetLocale).Distinct().ToList());
								}
								Manager.log((int)GLLogLevel.SubmissionInfo, "Saving", "CloneSubmission(" + ids + ")");
								// Saving with SaveAction.Publish and AccessLevel.NoAccess
								// publishes the clone without checking the current user's rights.
								repo.Save(tp, SaveAction.Publish, AccessLevel.NoAccess);

								return cloneName;
							}
							else
							{
								Manager.log((int)GLLogLevel.SubmissionInfo, "Not able to clone submission. Submission not found by id " + subId, "CloneSubmission(" + ids + ")");
								return "false";
							}
						}
						else
						{
							Manager.log((int)GLLogLevel.SubmissionInfo, "Not able to clone submission. LanguageJob not found by id " + ids, "CloneSubmission(" + ids + ")");
							return "false";
						}
					}
				}
			}
			catch (Exception e)
			{
				Manager.log((int)GLLogLevel.Error, "Exception while cloning submission", "CloneSubmission(" + ids + ")", e, null);
				return "false";
			}
		}

		/// <summary>
		/// Queues a resend and starts the first scheduled job whose assembly is
		/// TalbeRio.Translation. ids uses the pair format of ConvertString2ListTuple. First parts
		/// are matched against language-job guids, and the parent submission ids of the matches go
		/// into the SCHEDULER_SEND_PROJECT setting. Returns false for empty ids, an exception, or
		/// an already running job. Returns true both when a job is started and when none matches.
		/// </summary>
		public bool Resend(string ids)
		{
			try
			{
				if (!string.IsNullOrEmpty(ids))
				{
					var idArr = ConvertString2ListTuple(ids, ',');
					List<string> listSubmissionId = idArr.Select(x => x.Item1).Distinct().ToList();
					//get submission
					using (var store = GetDBMethods.getStore("TalbeRioJob"))
					{
						using (var storeLang = GetDBMethods.getStore("TalbeRioLangJob"))
						{
							// The whole language-job store is read into memory and then filtered
							// by the guid's string form.
							var listLangIds = storeLang.Items<TalbeRioLanguageJob>()
							.Select(items => items)
							.ToList()
							.Where(i => listSubmissionId.Contains(i.guid.ToString()))
							.Select(i => Guid.Parse(i.TalbeRioJobId))
							.ToList();
							Manager.log((int)GLLogLevel.SubmissionInfo, $"Resending {listLangIds.Count} submissions", "Resend(" + listSubmissionId.Count + "," + listLangIds.Count + "," + ids + ")");
							// These four settings are written before the running check below, so
							// they stay set even when the resend is refused.
							Manager.addOrUpdateGLSettings(Constants.SCHEDULER_MANUAL, "1");
							Manager.addOrUpdateGLSettings(Constants.SCHEDULER_JOBS, "1001");
							Manager.addOrUpdateGLSettings(Constants.SCHEDULER_SEND_TYPE, "2");
							Manager.addOrUpdateGLSettings(Constants.SCHEDULER_SEND_PROJECT, string.Join(",", listLangIds));
							//Time to run job
							var repo = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
							foreach (var job in repo.List())
							{
								if (job.AssemblyName.Equals("TalbeRio.Translation", StringComparison.CurrentCultureIgnoreCase))
								{
									if (job.IsRunning)
									{
										Manager.log((int)GLLogLevel.WarningError, "Not able to resend. Scheduled job is running", "Resend");
										return false;
									}
									// StartAsync is not awaited: the method logs and returns true
									// once the start is requested, and the loop stops at the first
									// matching job.
									ServiceLocator.Current.GetInstance<IScheduledJobExecutor>().StartAsync(job);
									Manager.log((int)GLLogLevel.SubmissionInfo, "Started job for resend. jobs:" + string.Join(",", listLangIds), "Resend");
									break;
								}
							}
						}
					}
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				Manager.log((int)GLLogLevel.Error, "Exception while resending jobs", "ResendJob(" + ids + ")", e, null);
				return false;
			}
		}

		/// <summary>
		/// Cancels every item of each language job named by the first parts of ids by handing their
		/// guids to CancelTargets. CancelTargets reports failure only through its return value,
		/// which is not checked here. Exceptions for one language job are logged and skipped. As a
		/// result, the method returns true whenever ids is non-empty and the initial lookup
		/// succeeds.
		/// </summary>
		public bool CancelJobs(string ids)
		{
			try
			{
				if (!string.IsNullOrEmpty(ids))
				{
					var idArr = ConvertString2ListTuple(ids, ',');
					List<string> listSubmissionId = idArr.Select(x => x.Item1).Distinct().ToList();
					//get submission
					using (var store = GetDBMethods.getStore("TalbeRioJob"))
					{
						using (var store2 = GetDBMethods.getStore("TalbeRioJobItem"))
						{
							using (var storeLang = GetDBMethods.getStore("TalbeRioLangJob"))
							{
								var jobLanguages = storeLang.Items<TalbeRioLanguageJob>()
								.Select(items => items)
								.ToList()
								.Where(i => listSubmissionId.Contains(i.guid.ToString()))
								.ToList();
								foreach (var job in jobLanguages)
								{
									try
									{
										var listIds = store2.Items<TalbeRioJobItem>().Where(x => job.guid.ToString().Equals(x.LanguageJobId)).ToList()
										.Select(x => x.guid.ToString());
										Manager.log((int)GLLogLevel.Info, $"Cancelling job {job.EpiProjectName}({job.guid.ToString()}) in lang {job.TargetLocale}. ", "CancelJob(" + ids + ")");
										// A language job with no items produces an empty string,
										// which CancelTargets turns into an empty list, changing
										// nothing.
										CancelTargets(String.Join(",", listIds));
									}
									catch (Exception e)
									{
										Manager.log((int)GLLogLevel.Error, $"Error cancelling job {job.EpiProjectName}({job.guid.ToString()}) in lang {job.TargetLocale}. {e.Message}", "CancelJob(" + ids + ")", e, null);
									}
								}
							}
						}
					}
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				Manager.log((int)GLLogLevel.Error, "Exception while cancelling jobs", "CancelJob(" + ids + ")", e, null);
				return false;
			}
		}

		/// <summary>
		/// Archives published job items and deletes the EPiServer projects of their language jobs.
		/// With isArchiveAll, every Published item is taken; otherwise only Published items of the
		/// language jobs named by the first parts of ids. In both cases a lang that is not null or
		/// empty must equal the item's projectLanguage. A malformed guid in ids throws before any
		/// item changes and returns false.
		/// </summary>
		public bool ArchiveJob(string lang, string ids, bool isArchiveAll)
		{
			try
			{
				var publishedStatus = TranslationStatus.Published;
				using (var store2 = GetDBMethods.getStore("TalbeRioJobItem"))
				{
					var listIdsFiltered = new List<TalbeRioJobItem>();

					if (isArchiveAll)
					{
						var itempFiltered = store2.Items<TalbeRioJobItem>().Where(i => i.status == (int)publishedStatus).ToList();

						foreach (var itp in itempFiltered)
						{
							if (itp.status == (int)publishedStatus)
							{
								if ((itp.projectLanguage == lang) || lang == null || lang == "")
								{
									listIdsFiltered.Add(itp);
								}
							}
						}

					}
					else
					{
						if (!string.IsNullOrEmpty(ids))
						{
							var idArr = ConvertString2ListTuple(ids, ',');
							foreach (var jid in idArr.Select(x => Guid.Parse(x.Item1)).ToList())
							{
								var itempFiltered = store2.Items<TalbeRioJobItem>().Where(x => x.status == (int)publishedStatus && jid.ToString().Equals(x.LanguageJobId)).ToList();

								foreach (var itp in itempFiltered)
								{
									if (itp.projectLanguage == lang || lang == null || lang == "")
									{
										listIdsFiltered.Add(itp);
									}
								}


							}
						}
					}
					//update Job Item Status to archived
					foreach (var jitem in listIdsFiltered)
					{
						// Each item is saved before its parents are updated, so
						// UpdateParentsFromTalbeRioJobITem sees Archived among its siblings. A
						// language job becomes Archived only once all of its items are.
						jitem.status = (int)TranslationStatus.Archived;
						store2.Save(jitem);
						//update to job /lang job /job parents
						UpdateParentsFromTalbeRioJobITem(jitem, TranslationStatus.Archived);
					}
					//delete language job 
					var idlangJobs = listIdsFiltered.Select(x => Guid.Parse(x.LanguageJobId)).ToList();
					var langJobs = GetTranLangByIds(idlangJobs);
					if (langJobs.Any())
					{
						var epiProjectRepo = ServiceLocator.Current.GetInstance<ProjectRepository>();

						// Language jobs are grouped by EpiProjectId so each project is deleted
						// once, and ids of 0 or less are skipped. A failed delete is logged and
						// the others continue; the items stay archived either way.
						foreach (var proj in langJobs.GroupBy(c => c.EpiProjectId, (key, c) => c.FirstOrDefault()).Where(l => l.EpiProjectId > 0).Select(c => new { Id = c.EpiProjectId, Name = c.EpiProjectName }))
						{
							try
							{
								//delete epi
								epiProjectRepo.Delete(proj.Id);
								Manager.log((int)GLLogLevel.Info, $"Delete project. ProjectId: {proj.Id}, projectName:{proj.Name}", "ArchiveJob(" + lang + ")");
							}
							catch (Exception e)
							{
								Manager.log((int)GLLogLevel.Error, $"Can't archive project. ProjectId: {proj.Id}, projectName:{proj.Name}", "ArchiveJob(" + lang + ")", e, null);
							}
						}
					}
				}

				return true;
			}
			catch (Exception e)
			{
				Manager.log((int)GLLogLevel.Error, "Exception while archive job", "ArchiveJob(" + lang + ")", e, null);
				return false;
			}
		}

		private TalbeRioLanguageJob GetTranLangJob(Guid id)
		{
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				return store.Items<TalbeRioLanguageJob>().Where(x => x.guid.Equals(id)).ToList().FirstOrDefault();
			}
		}

		private TalbeRioJob GetTalbeRioJob(Guid id)
		{
			using (var store = GetDBMethods.getStore("TalbeRioJob"))
			{
				return store.Items<TalbeRioJob>().Where(x => x.guid.Equals(id)).ToList().FirstOrDefault();
			}
		}

		/// <summary>
		/// Returns one page of items for the language job whose guid is id, along with its
		/// submission name. status is a menu code passed through GetFilterStatus, filter is
		/// lower-cased, and the defaults are column "Name" and order "esc". When no language job
		/// matches, an empty JobDetail is returned. total counts the filtered items before ordering
		/// and paging.
		/// </summary>
		public JobDetail JobDetail(string id, string status, int page, string filter = "", string column = "", string order = "")
		{

			if (!string.IsNullOrEmpty(filter))
				filter = filter.ToLower();
			else
				filter = "";

			status = !string.IsNullOrEmpty(status) ? status : "";
			var obj = new JobDetail();
			var succeed = Guid.TryParse(id, out Guid jobId);
			int.TryParse(Manager.getGLSettingValue("TalbeRioJobPaging"), out int pageSize);

			var job = GetTranLangJob(jobId);
			int qPage = page;
			if (page > 0)
			{
				qPage = page - 1;
			}
			pageSize = pageSize > 0 ? pageSize : 50;
			if (string.IsNullOrEmpty(column))
				column = "Name";
			if (string.IsNullOrEmpty(order))
				order = "esc";
			if (job != null)
			{
				var gJob = GetTalbeRioJob(Guid.Parse(job.TalbeRioJobId));
				using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
				{
					int total = 0;

					// The raw id string is passed on, since LanguageJobId is compared as text.
					var listQueryableJobItems = ApplySearchingConditionDetailJob(store, id, filter, status);

					total = listQueryableJobItems.Count();

					listQueryableJobItems = OrderingDetailJob(column, order, listQueryableJobItems);

					List<JobDataItem> list = DoPagingDetailList(listQueryableJobItems, pageSize, qPage, gJob.SourceLocale);


					obj.name = gJob.JobName;
					obj.page = page;
					obj.pageSize = pageSize;
					obj.total = total;
					obj.jobItemDetails = list;

				}
			}
			return obj;
		}
		/// <summary>
		/// Sets a language job's status, notifies the given sender and, for some statuses, moves
		/// the submission's project to the waste basket. The record is reloaded by guid and only
		/// Status and lastModifiedDate change, so other edits on tranLang are not saved. Published,
		/// Imported, Cancelled and Sent both notify and remove the project; the three error
		/// statuses only notify; every other status does neither.
		/// </summary>
		public static void UpdateTranLangJobStatusAndPushNotification(TalbeRioLanguageJob tranLang, TranslationStatus status, string sender)
		{
			var notification = ServiceLocator.Current.GetInstance<IEPiNotification>();
			var messages = new List<TranslationProjectResult>();
			//Update Translation Language Job
			Manager.log((int)GLLogLevel.SubmissionInfo, "Updating status for " + tranLang.EpiProjectName + "(" + tranLang.guid.ToString() + ") to " + status.ToString(), "UpdateTranLangJobStatusAndNotification");
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				var tranLangId = tranLang.guid;
				var tranLanguageJob = store.Items<TalbeRioLanguageJob>()
					.Where(x => x.guid == tranLangId).ToList().FirstOrDefault();
				if (tranLanguageJob != null)
				{

					tranLanguageJob.Status = status;
					tranLanguageJob.lastModifiedDate = DateTime.Now;
					store.Save(tranLanguageJob);
					Manager.log((int)GLLogLevel.Info, "Updated job [" + tranLang.EpiProjectName + "] status to [" + status.ToString() + "]", "UpdateTranLangJobStatusAndPushNotification()");
				}
			}

			string subject = String.Empty;

			//prepare data
			string notificationMessage = String.Empty;
			ContentReference content = null;
			string projectName = null;
			// TalbeRioJobId must hold a valid guid; otherwise Guid.Parse throws after the new
			// status has already been saved.
			Guid jobId = Guid.Parse(tranLang.TalbeRioJobId);
			using (var jobStore = GetDBMethods.getStore("TalbeRioJob"))
			{
				var talbeRioJob = jobStore.Items<TalbeRioJob>().Where(x => x.guid.Equals(jobId)).ToList().FirstOrDefault();
				if (talbeRioJob != null)
				{
					// content stays null when the submission is missing or its project has no
					// ProjectLink, and removeTranslationProject then does nothing.
					TranslationProjectSerialized projectSerialized = talbeRioJob.getTranslationProject();
					if (projectSerialized != null && !string.IsNullOrWhiteSpace(projectSerialized.ProjectLink))
					{
						Manager.log((int)GLLogLevel.SubmissionInfo, "Parsing:" + projectSerialized.ProjectLink, "UpdateTranLangJobStatusAndNotification");
						content = ContentReference.Parse(projectSerialized.ProjectLink);
						projectName = talbeRioJob.JobName;
					}
				}
			}
			switch (status)
			{
				case TranslationStatus.Published:
					subject = "TalbeRio - Translation job published";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has been successfully published.") + "";
					removeTranslationProject(content, projectName);
					break;
				case TranslationStatus.Imported:
					subject = "TalbeRio - Translation job imported";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has been successfully imported.") + "";
					removeTranslationProject(content, projectName);
					break;
				case TranslationStatus.Cancelled:
					subject = "TalbeRio - Translation job cancelled";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has been cancelled.") + "";
					removeTranslationProject(content, projectName);
					break;
				case TranslationStatus.Error:
					subject = "TalbeRio - Translation job error";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has error.") + "";
					break;
				case TranslationStatus.ImportError:
					subject = "TalbeRio - Translation job import error";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has import error.") + "";
					break;
				case TranslationStatus.ExportError:
					subject = "TalbeRio - Translation job export error";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has export error.") + "";
					break;
				case TranslationStatus.Sent:
					subject = "TalbeRio - Translation job sent";
					notificationMessage = tranLang.NavigateToDashboardJobDetail("translation job has been sent.") + "";
					removeTranslationProject(content, projectName);
					break;
				case TranslationStatus.NoSend:
					break;
				case TranslationStatus.NotExists:
					break;
				case TranslationStatus.ToCancel:
					break;
				case TranslationStatus.Archived:
					break;
			}

			// Only statuses that set a subject raise a notification. LoadTranslationLanguage
			// passes the submission's creator as sender. A failure to create the message is logged
			// as a warning and does not undo the status change.
			if (!string.IsNullOrWhiteSpace(subject))
			{
				var notificationMsg = new TranslationProjectResult()
				{
					Subject = subject,
					Message = notificationMessage
				};
				messages.Add(notificationMsg);
				messages.ForEach(msg =>
				{
					try
					{
						notification.CreateUserMessage(msg, sender, null);

					}
					catch (Exception ex)
					{
						Manager.log((int)GLLogLevel.WarningError, $"Can't push Epi Notification. JobName: {tranLang.EpiProjectName},  status: {status}", "UpdateTranLangJobStatusAndPushNotification()", ex, null);

					}
				});
			}
		}

		/// <summary>
		/// Remove translation project after push notification
		/// </summary>
		/// <param name="cr"></param>
		public static void removeTranslationProject(ContentReference cr, string jobName)
		{
			try
			{
				// With a non-null reference, the content is moved to the waste basket without an
				// access check. A "talberio/job/removed" push message carrying the reference is
				// then sent, without awaiting it. Any exception, such as when the content is
				// already gone, is logged at Info level and swallowed.
				if (cr != null)
				{
					var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
					contentRepository.Move(cr, ContentReference.WasteBasket, EPiServer.Security.AccessLevel.NoAccess, EPiServer.Security.AccessLevel.NoAccess);
					Manager.log((int)GLLogLevel.Info, "Moving translation job [" + jobName + "] to trash", "DoJob()");
					var messager = ServiceLocator.Current.GetInstance<EPiServer.Shell.UI.Messaging.Internal.PushMessenger>();
					messager.SendAsync(new EPiServer.Shell.UI.Messaging.Internal.PushMessage("talberio/job/removed", cr));
				}
			}
			catch (Exception ex)
			{
				Manager.log((int)GLLogLevel.Info, "Error Moving translation job [" + jobName + "] to trash. Probably it's already deleted. " + ex.Message, "DoJob()");
			}
		}
		/// <summary>
		/// Reconciles each language job of a submission with the distinct statuses of its items,
		/// sending any change through UpdateTranLangJobStatusAndPushNotification. With mixed
		/// statuses, the language job's current status decides which moves are allowed. A language
		/// job in any other status, such as ToCancel, changes only through the single-status rule.
		/// An error on one language job is logged and the loop continues.
		/// </summary>
		private void LoadTranslationLanguage(TalbeRioJob job)
		{
			using (var store2 = GetDBMethods.getStore("TalbeRioJobItem"))
			{
				using (var store3 = GetDBMethods.getStore("TalbeRioLangJob"))
				{
					var gid = job.guid.ToString();
					//Update all transaltion language job
					var translationLangJobs = store3.Items<TalbeRioLanguageJob>()
						.Where(items => gid
							.Equals(items.TalbeRioJobId))
						.ToList();
					foreach (var tranLang in translationLangJobs)
					{
						try
						{
							//Get status from all translation lang job status
							var statusAvailables = store2.Items<TalbeRioJobItem>()
							.Where(x => x.LanguageJobId.Equals(tranLang.guid.ToString()))
							.ToList().Select(x => (TranslationStatus)x.status).Distinct().ToList();

							// When every item shares one status, the language job adopts it if
							// different. With no items at all, nothing matches below and nothing
							// changes.
							if (statusAvailables.Count() == 1)
							{
								TranslationStatus updatedStatus = statusAvailables.First();
								if (tranLang.Status != updatedStatus)
								{
									UpdateTranLangJobStatusAndPushNotification(tranLang, updatedStatus, job.Creator);
								}
							}
							else
							if (tranLang.Status == TranslationStatus.Created)
							{
								// A Created job moves on only once no item is still Created,
								// WaitingToSend or Sending. Any Error or ExportError item then
								// makes it ExportError; otherwise any Sent item makes it Sent. For
								// example, items {Sent, Error} give ExportError and {Sent,
								// Cancelled} give Sent.
								if (!(statusAvailables.Contains(TranslationStatus.Created)
								|| statusAvailables.Contains(TranslationStatus.WaitingToSend)
								|| statusAvailables.Contains(TranslationStatus.Sending)
								))
								{
									if (statusAvailables.Contains(TranslationStatus.Error) || statusAvailables.Contains(TranslationStatus.ExportError))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.ExportError, job.Creator);
									}
									else if (statusAvailables.Contains(TranslationStatus.Sent))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Sent, job.Creator);
									}
								}
							}
							else
							if (tranLang.Status == TranslationStatus.Sent)
							{
								// A Sent job waits until no item is Sent. The first match in the
								// order error, Imported, Published, Cancelled then wins, so items
								// {Imported, Published} give Imported.
								if (!(statusAvailables.Contains(TranslationStatus.Sent)))
								{
									if (statusAvailables.Contains(TranslationStatus.Error) || statusAvailables.Contains(TranslationStatus.ImportError))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.ImportError, job.Creator);
									}
									else if (statusAvailables.Contains(TranslationStatus.Imported))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Imported, job.Creator);
									}
									else if (statusAvailables.Contains(TranslationStatus.Published))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Published, job.Creator);
									}
									else if (statusAvailables.Contains(TranslationStatus.Cancelled))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Cancelled, job.Creator);
									}
								}
							}
							else
							if (tranLang.Status == TranslationStatus.Imported || tranLang.Status == TranslationStatus.Published)
							{
								// An imported or published job drops back to ImportError as soon
								// as any item is Error or ImportError.
								if (statusAvailables.Contains(TranslationStatus.Error) || statusAvailables.Contains(TranslationStatus.ImportError))
								{
									UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.ImportError, job.Creator);
								}
							}
							else
							if (tranLang.Status == TranslationStatus.Error || tranLang.Status == TranslationStatus.ImportError || tranLang.Status == TranslationStatus.ExportError)
							{
								// An errored job leaves its error state only when no item has any
								// error status. It then takes Imported, Published or Cancelled, in
								// that order of preference.
								if (!(
								statusAvailables.Contains(TranslationStatus.Error) ||
								statusAvailables.Contains(TranslationStatus.ImportError) ||
								statusAvailables.Contains(TranslationStatus.ExportError)))
								{
									if (statusAvailables.Contains(TranslationStatus.Imported))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Imported, job.Creator);
									}
									else if (statusAvailables.Contains(TranslationStatus.Published))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Published, job.Creator);
									}
									else if (statusAvailables.Contains(TranslationStatus.Cancelled))
									{
										UpdateTranLangJobStatusAndPushNotification(tranLang, TranslationStatus.Cancelled, job.Creator);
									}
								}
							}
						}
						catch (Exception ex)
						{
							Manager.log((int)GLLogLevel.Error, "Failed to update status of langJob. Id:" + tranLang.guid.ToString() + ", workId:" + tranLang.workId.ToString() + ", lang:" + tranLang.TargetLocale + ", epiProjectName:" + tranLang.EpiProjectName + ", sub:" + job.JobName + ", json:" + job.epiProjectJson + ". " + ex.Message, "LoadTranslationLanguage", ex, null);
						}

					}
					//end foreach
				}
			}
		}

		/// <summary>
		/// Overwrites a submission's status and modification time, loading the record by jobId as
		/// the store key.
		/// </summary>
		private void UpdateTalbeRioJobStatus(Guid jobId, TranslationStatus status)
		{
			using (var store = GetDBMethods.getStore("TalbeRioJob"))
			{
				TalbeRioJob gJob = store.Load<TalbeRioJob>(jobId);
				gJob.Status = status;
				gJob.lastModifiedDate = DateTime.Now;
				store.Save(gJob);
			}
		}

		/// <summary>
		/// Fills in remote submission ids; nothing happens without a client. Each job's remoteId is
		/// looked up, and only a positive id is stored. The id goes on a record reloaded by the
		/// job's workId, and its modification time is refreshed. Any exception for one job is
		/// dropped and the rest continue.
		/// </summary>
		private void UpdateSubmissionIds(List<TalbeRioJob> jobs)
		{
			var pdwsClient = Manager.getPDWSClient();
			using (DynamicDataStore tranJobs = GetDBMethods.getStore("TalbeRioJob"))
			{
				if (pdwsClient == null)
				{
					return;
				}
				jobs.ForEach(delegate (TalbeRioJob tran)
				{
					try
					{
						long submissionId = pdwsClient.getSubmissionId(tran.remoteId);
						if (submissionId > 0)
						{
							TalbeRioJob newtran2 = tranJobs.Load<TalbeRioJob>(tran.workId);
							newtran2.submissionId = submissionId;
							newtran2.lastModifiedDate = DateTime.Now;

							tranJobs.Save(newtran2);
						}
					}
					catch (Exception)
					{
					}
				});
			}
		}

		/// <summary>
		/// First, submissions with a remoteId but no submission id, whose status is numerically
		/// above SentAhead, get one through UpdateSubmissionIds. Then every submission in Created,
		/// WaitingToSend, Sent, ToCancel or an error status has its language jobs reconciled by
		/// LoadTranslationLanguage. Apart from the submission-id backfill, this pass writes only
		/// language-job records.
		/// </summary>
		public void UpdateTalbeRioJobStatus()
		{
			using (var store = GetDBMethods.getStore("TalbeRioJob"))
			{
				var submissionIdJobs = store.Items<TalbeRioJob>().Where(x => x.submissionId == 0 && !string.IsNullOrEmpty(x.remoteId) && x.Status > TranslationStatus.SentAhead).ToList();
				if (submissionIdJobs.Count > 0)
				{
					this.UpdateSubmissionIds(submissionIdJobs);
				}
				var jobStatus = new TranslationStatus[]{
					TranslationStatus.Created,TranslationStatus.Sent, TranslationStatus.Error,
					TranslationStatus.WaitingToSend,TranslationStatus.ImportError,TranslationStatus.ExportError,
					TranslationStatus.ToCancel};
				var jobsApplicable = store.Items<TalbeRioJob>().Where(x => jobStatus.Contains(x.Status)).ToList();
				foreach (var job in jobsApplicable)
				{
					LoadTranslationLanguage(job);
				}
			}
		}
		/// <summary>
		/// Sets one language job's status when it differs. If all language jobs of its submission
		/// then share one status that the submission lacks, that status is copied to the
		/// submission. The submission check runs even when the language job was already at status.
		/// </summary>
		private void UpdateTranslationStatus(TranslationStatus status, Guid langId)
		{
			TalbeRioLanguageJob updatedJob = null;
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				updatedJob = store.Items<TalbeRioLanguageJob>()
					.Where(x => x.guid == langId).ToList().FirstOrDefault();
				if (updatedJob != null)
				{
					if (updatedJob.Status != status)
					{
						updatedJob.Status = status;
						updatedJob.lastModifiedDate = DateTime.Now;
						store.Save(updatedJob);
					}
				}
			}
			if (updatedJob != null)
			{
				using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
				{
					using (var store2 = GetDBMethods.getStore("TalbeRioJob"))
					{
						var gid = Guid.Parse(updatedJob.TalbeRioJobId);
						var tranJob = store2.Items<TalbeRioJob>()
						.Where(x => x.guid == gid)
						.ToList().FirstOrDefault();
						var statusAvailables = store.Items<TalbeRioLanguageJob>()
						.Where(x => x.TalbeRioJobId.Equals(tranJob.guid.ToString()))
						.ToList().Select(x => x.Status).Distinct().ToList().Count();
						if (statusAvailables == 1 && !tranJob.Status.Equals(updatedJob.Status))
						{

							tranJob.Status = updatedJob.Status;
							tranJob.lastModifiedDate = DateTime.Now;
							store2.Save(tranJob);
						}

					}
				}
			}
		}

		#region update parents for Job inside
		/// <summary>
		/// Returns the items of a language job, matched on the text form of its guid.
		/// </summary>
		private List<TalbeRioJobItem> GetTalbeRioLanguageJobItems(String langId)
		{
			using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
			{
				return store.Items<TalbeRioJobItem>().Where(x => x.LanguageJobId == langId).ToList();
			}
		}
		/// <summary>
		/// Returns the updated language job, or null when it does not exist or already had
		/// updatedStatus. In both cases the caller skips the submission update.
		/// </summary>
		private TalbeRioLanguageJob UpdateTalbeRioLanguageJob(Guid languageJobId, TranslationStatus updatedStatus)
		{
			TalbeRioLanguageJob langJob = null;
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				langJob = store.Items<TalbeRioLanguageJob>().Where(x => x.guid == languageJobId).ToList().FirstOrDefault();
				if (langJob != null && !langJob.Status.Equals(updatedStatus))
				{
					langJob.Status = updatedStatus;
					langJob.lastModifiedDate = DateTime.Now;
					store.Save(langJob);
				}
				else
				{
					return null;
				}
			}
			return langJob;
		}
		/// <summary>
		/// Sets the submission to updatedStatus and returns true only when all its language jobs
		/// share one status and the submission is not already at updatedStatus. The shared status
		/// itself is not compared with updatedStatus, so callers set a language job to it just
		/// before.
		/// </summary>
		private bool UpdateTalbeRioJob(Guid translationJobId, TranslationStatus updatedStatus)
		{
			bool ok = false;
			using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
			{
				using (var store2 = GetDBMethods.getStore("TalbeRioJob"))
				{
					var tranJob = store2.Items<TalbeRioJob>().Where(x => x.guid == translationJobId).ToList().FirstOrDefault();
					var statusAvailables = store.Items<TalbeRioLanguageJob>()
					.Where(x => x.TalbeRioJobId.Equals(tranJob.guid.ToString()))
					.ToList().Select(x => x.Status).Distinct().ToList().Count();
					if (statusAvailables == 1 && !tranJob.Status.Equals(updatedStatus))
					{
						tranJob.Status = updatedStatus;
						tranJob.lastModifiedDate = DateTime.Now;
						store2.Save(tranJob);
						ok = true;
					}
				}
			}
			return ok;
		}
		//Update data in TalbeRioJob && TalbeRioLanguageJob collection
		public bool UpdateParentsFromTalbeRioJobITem(TalbeRioJobItem tranJobItem, TranslationStatus updatedStatus)
		{
			//Get all item in the same languageJob
			var statuses = GetTalbeRioLanguageJobItems(tranJobItem.LanguageJobId).Select(x => x.status).Distinct();
			TalbeRioLanguageJob langJob = null;
			// Item statuses are read back from the store, so the triggering item must already be
			// saved. The language job is updated in two cases: when every item has updatedStatus,
			// or when there are exactly two distinct statuses, ToCancel and Cancelled in either
			// order, which gives ToCancel. Any other mix leaves both parents unchanged, and the
			// method returns false.
			if (statuses.Count() == 1 && statuses.First() == (int)updatedStatus)
			{
				langJob = UpdateTalbeRioLanguageJob(Guid.Parse(tranJobItem.LanguageJobId), updatedStatus);
			}
			else
			if (statuses.Count() == 2 && (statuses.First() == (int)TranslationStatus.ToCancel || statuses.First() == (int)TranslationStatus.Cancelled)
			&& (statuses.ElementAt(1) == (int)TranslationStatus.ToCancel || statuses.ElementAt(1) == (int)TranslationStatus.Cancelled))
			{
				updatedStatus = TranslationStatus.ToCancel;
				langJob = UpdateTalbeRioLanguageJob(Guid.Parse(tranJobItem.LanguageJobId), updatedStatus);
			}
			// The submission is only touched when the language job actually changed; the result
			// reports whether the submission was updated.
			if (langJob != null)
			{
				//update talberio job item
				bool ok = UpdateTalbeRioJob(Guid.Parse(langJob.TalbeRioJobId), updatedStatus);
				return ok;
			}
			return false;
		}
		//END UPDATE PARENTS

		//Corresponding CONTENT PUBLISH
		/// <summary>
		/// Corresponding with Publish event
		/// </summary>
		public void UpdateTalbeRioJobStatus(ContentReference contentReference)
		{
			// For a publish event, each item whose epiVersion equals the reference's string form
			// is pushed upward as Published. The items' own status is not changed here, so a
			// language job becomes Published only if all its items already are.
			TranslationStatus updatedStatus = TranslationStatus.Published;
			using (var store2 = GetDBMethods.getStore("TalbeRioJobItem"))
			{
				var versionLinkUpdated = contentReference.ToString();

				var itempsUpdated = store2.Find<TalbeRioJobItem>("epiVersion", versionLinkUpdated).ToList();
				foreach (var item in itempsUpdated)
				{
					UpdateParentsFromTalbeRioJobITem(item, updatedStatus);
				}
			}
		}
		#endregion

		/// <summary>
		/// Builds the deferred detail query for one language job. filter must already be lower-case
		/// and is matched against pageName and remoteId. An empty status set adds no status
		/// condition.
		/// </summary>
		private IQueryable<TalbeRioJobItem> ApplySearchingConditionDetailJob(DynamicDataStore store, string guid, string filter, string status)
		{

			var filterStatus = GetFilterStatus(status).Select(x => (int)x);
			//Filter
			var listQueryableJobItems = (IQueryable<TalbeRioJobItem>)store.Items<TalbeRioJobItem>().Where(tji => tji.LanguageJobId == guid);
			if (!String.IsNullOrEmpty(filter))
			{
				listQueryableJobItems = (IQueryable<TalbeRioJobItem>)listQueryableJobItems.Where(tji => (!String.IsNullOrEmpty(tji.pageName) && tji.pageName.ToLower().Contains(filter)) || (!String.IsNullOrEmpty(tji.remoteId) && tji.remoteId.ToLower().Contains(filter)));
			}
			if (filterStatus.Any())
			{
				listQueryableJobItems = (IQueryable<TalbeRioJobItem>)listQueryableJobItems.Where(tji => filterStatus.Contains(tji.status));
			}
			//END Filter
			return listQueryableJobItems;
		}
		/// <summary>
		/// Applies one sort chosen by column name: "esc" sorts ascending and any other order
		/// descending. An unknown column leaves the query unsorted, so pages follow the store's
		/// order.
		/// </summary>
		private IQueryable<TalbeRioJobItem> OrderingDetailJob(string column, string order, IQueryable<TalbeRioJobItem> listQueryableJobItems)
		{
			//Ordering
			if (column == "SubmissionId")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.remoteId) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.remoteId);
			}
			if (column == "Name")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.pageName) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.pageName);
			}
			if (column == "ContentType")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.remoteId) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.remoteId);
			}
			if (column == "Language")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.projectLanguage) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.projectLanguage);
			}
			if (column == "Status")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.status) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.status);
			}
			if (column == "Translated")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.receivedDate) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.receivedDate);
			}
			if (column == "Published")
			{
				listQueryableJobItems = order == "esc" ? (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderBy(tji => tji.importDate) : (IQueryable<TalbeRioJobItem>)listQueryableJobItems.OrderByDescending(tji => tji.importDate);
			}
			//end order
			return listQueryableJobItems;
		}
		/// <summary>
		/// Runs the query for one page and maps each item to a display row. Unset dates (default
		/// DateTime) are shown as empty strings.
		/// </summary>
		private List<JobDataItem> DoPagingDetailList(IQueryable<TalbeRioJobItem> listQueryableJobItems, int pageSize, int qPage, string sourceLocale)
		{
			string url = SiteDefinition.Current.SiteUrl.AbsoluteUri;

			// The base URL is the current site's, replaced by that of the first site definition
			// with a wildcard host of type RedirectTemporary.
			var siteDefinition = ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>().List()
				.FirstOrDefault(sd => sd.Hosts.Any(y => y.Type == HostDefinitionType.RedirectTemporary && y.IsWildcardHost()));
			if (siteDefinition != null)
			{
				url = siteDefinition.SiteUrl.AbsoluteUri;
			}
			// The trailing slash is removed because resolved paths are appended directly below,
			// which would otherwise produce a double slash.
			if (url.EndsWith("/"))
			{
				url = url.Substring(0, url.Length - 1);
			}
			List<JobDataItem> list = listQueryableJobItems.Skip(pageSize * qPage).Take(pageSize).ToList().Select(x =>
			{
				var jdi = new JobDataItem
				{
					Id = x.guid.ToString(),
					SubmissionId = x.remoteId,
					Name = x.pageName,
					Language = x.projectLanguage,
					Published = x.importDate,
					PageLink = x.pageLink,
					ContentType = x.pageType,
					PdProjectName = x.subname,
					Translated = x.receivedDate,
					SendDate = x.sentDate,
					Status = ((TranslationStatus)x.status).ToString(),
					TranslatedString = x.receivedDate != new DateTime() ? x.receivedDate.ToString() : "",
					PublishedString = x.importDate != new DateTime() ? x.importDate.ToString() : "",
					Error = x.error,
				};
				// Items without an epiVersion get no PageUrl. Otherwise the edit-mode URL of that
				// version is preferred, with the default URL as fallback when edit mode gives
				// nothing.
				if (x.epiVersion != null)
				{
					var urlStringContext3 = UrlResolver.Current.GetUrl(ContentReference.Parse(x.epiVersion), null, new VirtualPathArguments { ContextMode = ContextMode.Edit });
					var urlStringContext1 = UrlResolver.Current.GetUrl(ContentReference.Parse(x.epiVersion));
					jdi.PageUrl = url + (string.IsNullOrWhiteSpace(urlStringContext3) ? urlStringContext1 : urlStringContext3);
				}
				return jdi;
			}).ToList();
			return list;
		}
		#endregion

	}
}
