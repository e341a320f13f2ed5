/*
 * Runs a multi-step web form wizard that turns one CMS content item into a translation job. The
 * first request loads the configuration, the content item, the remote project list and the default
 * options, and stores a fresh WizardData under a new GUID kept in a page control. Entering the
 * pages step starts a background walk that collects the root, its children, commerce variations
 * and referenced content into data.projectItems3, each item with one language entry per chosen
 * target. Timer postbacks show progress until isFinished is set, and then the grid lets the user
 * tick languages. Finishing copies the grid and form choices into WizardData and stores the job in
 * the background, pushing it on at once when configured. Per-wizard state lives in a static
 * dictionary guarded by one lock, and the project array is static too, so both are shared by every
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Web.Routing;
using EPiServer.Security;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;

using System.Runtime.CompilerServices;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using TalbeRio.Connect;
using TalbeRio.Connect.Model;
using TalbeRio.Translation.uidata;
using TalbeRio.Translation.Service;
using Project = TalbeRio.Connect.Model.Project;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace TalbeRio.Translation.ui
{
	public partial class EditProject : System.Web.UI.Page
	{
		// static dictionary to store data for each session
		private static Dictionary<string, WizardData> wizardDataDic;
		/// <summary>
		/// Every read and write of the shared dictionary takes this lock, because page requests and
		/// the background collection started in StepChanged reach the same entries at the same
		/// time; the expiry sweep in Page_Load takes it as well.
		/// </summary>
		private static readonly object wizardDataLock = new object();
		/// <summary>
		/// Static, so one array is shared by every instance of this page and every user; it is
		/// replaced on each first load and then read by setDefaultValues and bindLanguages to fill
		/// the project list and find a project by its ticket.
		/// </summary>
		public static Project[] projects { get; set; }

		/// <summary>
		/// Row counter for GetRowColor; it starts at zero for each page instance, so colours
		/// alternate from the first row of every request.
		/// </summary>
		private int counter;

		/// <summary>
		/// Uses the key held in sessionId, so that key must already be set; the first load sets it
		/// before any call to this overload.
		/// </summary>
		private WizardData getWizardData()
		{
			return getWizardData(sessionId);
		}

		/// <summary>
		/// Creates the dictionary and the entry lazily, so an unknown key never fails but yields a
		/// new, empty WizardData; a key that was cleaned up or expired therefore silently restarts
		/// the wizard with no state.
		/// </summary>
		private WizardData getWizardData(string guid)
		{
			lock (wizardDataLock)
			{
				if (wizardDataDic == null)
				{
					wizardDataDic = new Dictionary<string, WizardData>();
				}

				if (!wizardDataDic.ContainsKey(guid))
				{
					wizardDataDic.Add(guid, new WizardData());
				}

				return wizardDataDic[guid];
			}
		}
		/// <summary>
		/// Writes the object back under the current key; it expects the dictionary to exist, which
		/// holds once getWizardData has run on the first load.
		/// </summary>
		private void updateWizardData(WizardData data)
		{
			lock (wizardDataLock)
			{
				wizardDataDic[sessionId] = data;
			}
		}
		/// <summary>
		/// Removes the current wizard's state; createSubmission2 calls it once the job has been
		/// stored, so later lookups with the same key get a new empty WizardData.
		/// </summary>
		private void cleanWizardData()
		{
			lock (wizardDataLock)
			{
				wizardDataDic.Remove(sessionId);
			}
		}

		/// <summary>
		/// Removes any key; the expiry sweep calls it while already holding wizardDataLock, which
		/// is allowed because a C# lock can be re-entered by the thread that holds it.
		/// </summary>
		private void cleanWizardData(string key)
		{
			lock (wizardDataLock)
			{
				wizardDataDic.Remove(key);
			}
		}

		/// <summary>
		/// The dictionary key is kept in the Text of the sessionWorkId control rather than in
		/// ASP.NET session state, so two wizards opened in the same browser session still get
		/// separate entries.
		/// </summary>
		private String sessionId
		{
			get
			{
				return sessionWorkId.Text;
			}
			set
			{
				sessionWorkId.Text = value;
			}
		}


		protected void Page_Load(Object sender, EventArgs e)
		{           
			// Added on every request, postback or not, so the client-side length check stays
			// attached to the instructions box.
			transInstruction.Attributes.Add("onkeyup", "return isMaxLength(this);");
			if (!IsPostBack)
			{
 
				Manager.log(Manager.LEVEL_INFO, "Starting New project wizard", "EditProject.Page_Load()");

				// remove sessions older than 8 hours
				lock (wizardDataLock)
				if (wizardDataDic != null)
				{
					// Expired keys are gathered first and removed afterwards, because removing
					// from a Dictionary while enumerating its Keys throws. An entry created at
					// 9:00 expires at 17:00, and the first fresh wizard opened after that removes
					// it.
					List<string> expiredKeys = new List<string>();
					foreach (string key in wizardDataDic.Keys)
					{
						DateTime expires = wizardDataDic[key].createTime.AddHours(8);
						if (expires.CompareTo(DateTime.Now) < 0)
						{
							expiredKeys.Add(key);
						}
					}
					foreach (string key in expiredKeys)
					{
						Manager.log(Manager.LEVEL_DEBUG, "Cleaning session " + key, "PageLoad");
						cleanWizardData(key);
					}
				}

				// The new GUID becomes the dictionary key and later, parsed back with Guid.Parse,
				// the workId of every collected item and of the stored job.
				Guid myuuid = Guid.NewGuid();
				sessionId = myuuid.ToString();
				WizardData data = getWizardData(sessionId);
				overlay.Visible = false;
				Timer1.Enabled = false;
				data.isFinished = false;
				
				// Anything from the last comma on is dropped: "12,x" becomes "12" and "1,2,3"
				// becomes "1,2". A value with no comma, or whose first comma is its first
				// character, is kept as it is.
				String strId = Request.Params["id"];
				if (strId.IndexOf(",") > 0) 
				{
					strId = strId.Substring(0, strId.LastIndexOf(","));
				}
				data.selectedId = strId;

				try
				{
					// Each failure in the steps below jumps straight to the final step
					// (ProjectFiles), shows the reason in Label3 and returns, so the later setup
					// never runs on incomplete data.
					data._config = Manager.getConfiguration();
				}
				catch(Exception ex)
				{
					Manager.log(Manager.LEVEL_FATAL, "Error reading Configurations", "EdiProject.PageLoad", ex);

					Wizard1.MoveTo(ProjectFiles);
					Label3.Text = "Error reading Configuration";
					return;
				}
				
				try
				{
					// Besides loading the content, GetIContent fills lstSourceContent and
					// data.availableLanguages3, which bindLanguages needs further down.
					if (GetIContent(ref data) == null)
					{
						Wizard1.MoveTo(ProjectFiles);
						Label3.Text = "Not able to get current content. Try to reselect current content and reopen wizard";
						Manager.log(Manager.LEVEL_ERROR, "Not able to get current content", "Page_Load()");
						return;
					}
				}
				catch (Exception ex)
				{
					Wizard1.MoveTo(ProjectFiles);
					Label3.Text = ex.Message;
					Manager.log(Manager.LEVEL_ERROR, ex.Message, "Page_Load()");
					return;
				}

				// The default name is the configured prefix followed by month, day, year, hour and
				// minute joined by underscores, without zero padding: prefix "TR", month 7, day 3,
				// 9:05 gives "TR_7_3_<year>_9_5".
				submissionName.Text = data._config.submissionPrefix + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute;
				txtUserName.Text = this.Context.User.Identity.Name;
				Manager.log(Manager.LEVEL_INFO, "Initial submission name: " + submissionName.Text + "; User:" + txtUserName.Text 
					+ "; session:" + sessionId + "(" + wizardDataDic.Count + ")", "EditProject.Page_Load()");
				GLExchange client = Manager.getPDWSClient();
				
				if (client == null)
				{
					Wizard1.MoveTo(ProjectFiles);
					Label3.Text = "Not able to get user projects<br /> Configuration is incorrect";
					return;
				}

				try
				{
					// An empty project list ends the wizard in the same way as a failed call,
					// because no project could be selected.
					Project[] prolist = client.getProjects();
					if (prolist == null || prolist.Length == 0)
					{
						Wizard1.MoveTo(ProjectFiles);
						Label3.Text = "Not able to get user projects<br /> The configured TalbeRio user does not have any projects associated or configuration is incorrect";
						return;
					}
					else
					{
						projects = prolist;
					}
				}
				catch (Exception ex)
				{
					// The failure is reduced to a short message: an exception whose type name is
					// EndpointNotFoundException gives "Endpoint not found", a message containing
					// "login" in any case gives "Incorrect login", and anything else shows the raw
					// exception message.
					String eMsg = "Configuration is incorrect";
					if (ex.GetType().Name.Equals("EndpointNotFoundException"))
					{
						eMsg = "Endpoint not found";
					}
					else if (ex.Message.ToLower().IndexOf("login") >= 0)
					{
						eMsg = "Incorrect login";
					}
					else
					{
						eMsg = ex.Message;
					}
					
					Manager.log(Manager.LEVEL_ERROR, "Not able to get user projects. " + eMsg, "PageLoad");
					Wizard1.MoveTo(ProjectFiles);
					Label3.Text = "Not able to get user projects<br /> " + eMsg;
					return;
				}
		
				// setDefaultValues needs projects to be set, and bindLanguages needs the project
				// list that setDefaultValues fills, so these calls must keep this order.
				setDefaultValues(data);

				// Only visibility changes here; any checked state that setDefaultValues gave these
				// boxes is left in place.
				if (!Manager.isCommerceInstalled())
				{
					this.includeNodes.Visible = false;
					this.includeProducts.Visible = false;
					this.includeVariations.Visible = false;
				}

				updateWizardData(data);
				bindLanguages(true);
			}
			else
			{
				// The grid columns are created in code, so once collection has finished they are
				// rebuilt on each postback, before event handlers such as WizardFinished read the
				// checkboxes in its rows.
				WizardData data = getWizardData();
				if (data.isFinished)
				{
					this.bindGrid(data);
				}
			}
		}//page_load

		/// <summary>
		/// Fills the project list, the skip-summary option and every option whose setting name
		/// matches one of the branches below. Settings with other names are ignored, and when a
		/// name appears twice the later setting wins.
		/// </summary>
		private void setDefaultValues(WizardData data)
		{
			// Project
			foreach (Project p in projects)
			{
				projectsList.Items.Add(new ListItem(p.name, p.ticket));
			}

			// With no configured project the first entry is selected; otherwise the entry whose
			// value equals the configured ticket is selected.
			if (string.IsNullOrEmpty(data._config.cmsProject))
			{
				projectsList.SelectedIndex = 0;
			}
			else
			{
				projectsList.SelectedValue = data._config.cmsProject;
			}
			//second step
			skipSecondStep.Checked = false;
			// A null or "Never" skipSummary hides the option; any other value shows it, and
			// "Checked" also ticks it in advance.
			if(data._config.skipSummary == null || data._config.skipSummary.Equals("Never"))
			{
				skipSecondStep.Visible = false;
			}
			else
			{
				skipSecondStep.Visible = true;
				if(data._config.skipSummary.Equals("Checked"))
				{
					skipSecondStep.Checked = true;
				}
			}

			foreach (GLSetting settingObj in Manager.getGLSettings())
			{
				// A setting counts as on only for "1" or "true" in any letter case; "yes", "on" or
				// an empty value leave the box unchecked.
				bool value = "1".Equals(settingObj.value, StringComparison.CurrentCultureIgnoreCase) 
					|| "true".Equals(settingObj.value, StringComparison.CurrentCultureIgnoreCase);
				
				if(Constants.GLSETTING_AUTOPUBLISH.Equals(settingObj.name))
				{
					AutoPublish.Checked = value;
				}
				else if (Constants.GLSETTING_CANCEL_IF_RESEND.Equals(settingObj.name))
				{
					isCancelExisting.Checked = value;
				}
				else if (Constants.GLSETTING_DIS_COPY_CA.Equals(settingObj.name))
				{
					isSkipContentArea.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_PROD_VARS.Equals(settingObj.name))
				{
					includeVariations.Checked = value;
				}
				else if (Constants.GLSETTING_EXCL_EXPIRED_SOURCE.Equals(settingObj.name))
				{
					excludeExpiredSource.Checked = value;
				}
				else if (Constants.GLSETTING_EXCL_EXPIRED_TARGET.Equals(settingObj.name))
				{
					excludeExpiredTarget.Checked = value;
				}
				else if (Constants.GLSETTING_EXCL_UNCHANGED.Equals(settingObj.name))
				{
					CheckDetection.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_CHILD.Equals(settingObj.name))
				{
					includeChildren.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_REF_BLOCKS.Equals(settingObj.name))
				{
					includeBlocks.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_REF_PAGES.Equals(settingObj.name))
				{
					includePages.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_REF_PRODUCTS.Equals(settingObj.name))
				{
					includeProducts.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_REF_NODES.Equals(settingObj.name))
				{
					includeNodes.Checked = value;
				}
				else if (Constants.GLSETTING_INCL_REF_MEDIA.Equals(settingObj.name))
				{
					includeMedia.Checked = value;
				}
				else if (Constants.GLSETTING_REF_CA.Equals(settingObj.name))
				{
					chkRefCA.Checked = value;
				}
				else if (Constants.GLSETTING_REF_REF.Equals(settingObj.name))
				{
					chkRefRef.Checked = value;
				}
				else if (Constants.GLSETTING_REF_LINKS.Equals(settingObj.name))
				{
					chkRefLinks.Checked = value;
				}
				else if (Constants.GLSETTING_DEPTH_OF_REF.Equals(settingObj.name))
				{
					
					// The depth text is copied unchanged; processRoot parses it later and uses 0
					// when it is not a non-negative integer.
					txtRefDepth.Text = settingObj.value;
				}
				else if (Constants.GLSETTING_WIZARD_STEP_REFRESH_INTERVAL.Equals(settingObj.name))
				{

					// The refresh interval is given in seconds with a default of 3: "5" gives a
					// timer interval of 5000 ms, while "0", "-2" or "abc" keep 3000 ms.
					String val = settingObj.value;
					int period = 3;
					if(!string.IsNullOrWhiteSpace(val))
					{

						try
						{
							int newPeriod = int.Parse(val);
							if(newPeriod>0)
							{
								period = newPeriod;
							}
						}
						catch (Exception)
						{
						}
					}
					Timer1.Interval = period*1000;
				}
				else if (Constants.GLSETTING_DUE_DATE.Equals(settingObj.name))
				{
					try
					{
						DateTime curDate = DateTime.Now;
						// A fixed M/d/yyyy value parses to midnight of that day, so it is used
						// only for a later day; today's date is already earlier than now and is
						// skipped.
						if (DateTime.TryParseExact(settingObj.value, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out curDate))
						{
							if(curDate>=DateTime.Now)
							{
								txtDate.Text = settingObj.value;
							}
						}
						else if(settingObj.value.Trim().StartsWith("+")) {
							// In the relative form the last character is the unit and the digits
							// between "+" and it are the count: "+10d" adds ten days, "+2m" two
							// months and "+6h" six hours, and the result is written as M/d/yyyy.
							// Any other unit leaves today's date, and a count that is not a number
							// throws and is logged below.
							curDate = DateTime.Now;
							String val = settingObj.value.Trim();
							String suf=val.Substring(val.Length-1);
							int num = int.Parse(val.Substring(1, val.Length - 2));

							if(suf.Equals("d", StringComparison.CurrentCultureIgnoreCase)) {
								curDate = curDate.AddDays(num);
							}
							else if (suf.Equals("m", StringComparison.CurrentCultureIgnoreCase))
							{
								curDate = curDate.AddMonths(num);
							}
							else if (suf.Equals("h", StringComparison.CurrentCultureIgnoreCase))
							{
								curDate = curDate.AddHours(num);
							}
							txtDate.Text = curDate.ToString("M/d/yyyy");
						}
					}
					catch (Exception ex)
					{
						Manager.log(Manager.LEVEL_WARN, "Problem setting default dueDate", "WizardPageLoad()", ex);

					}
				}
			}
		}

		/// <summary>
		/// Matches the configured language maps against the selected project's language directions
		/// to decide which source content languages stay in lstSourceContent and which targets go
		/// into lstSource. Throws when the selected ticket is not in projects, and moves to the
		/// final step with a message when no maps or no matches exist.
		/// </summary>
		private void bindLanguages(bool updateContent)
		{
			// Language settings
			WizardData data = getWizardData();
			String projId = projectsList.SelectedValue;
			Project p = null;
			foreach (Project pro in projects)
			{
				if (pro.ticket.Equals(projId))
				{
					p = pro;
					break;
				}
			}
			if (p == null)
			{
				throw new Exception("Project not found");
			}

			List<LangMap> maps = Manager.getSourceLanguages();
			if (maps == null)
			{
				Manager.log(Manager.LEVEL_FATAL, "No source languages configured", "EdiProject.Bind languages");

				Wizard1.MoveTo(ProjectFiles);
				Label3.Text = "No source languages configured";
				return;
			}

			List<LangPair> availableSourceLanguages = new List<LangPair>();

			String matchPDLang = null;
			String matchEPiLang = null;
			String epiLangLocale = null;
			String matchPDLocale = null;


			// The current dropdown choice takes precedence over the configured default source.
			if (!string.IsNullOrEmpty(this.lstSourceContent.SelectedValue))
			{
				matchEPiLang = this.lstSourceContent.SelectedValue;
			}
			else
			{
				matchEPiLang = data._config.defaultSource;
			}
			
			foreach (LangMap map in maps)
			{
				// Example: the project has directions en-US→de-DE and en-US→fr-FR, a source map
				// pairs CMS "en" with PD "en-US", and the content exists in "en"; then "en" is
				// offered and, if it is the chosen language, matchPDLang becomes "en-US".
				foreach (LanguageDirection dir in p.languageDirections)
				{
					//find source language selected in configuration from Pd's languages in project
					if (dir.sourceLanguage.Equals(map.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase)
						&& Manager.containsIgnoreCase(data.availableLanguages3, map.EPiLanguageLocale))
					{
						availableSourceLanguages.Add(new LangPair(map.EPiLanguage, map.EPiLanguageLocale));

						if (map.EPiLanguageLocale.Equals(matchEPiLang, StringComparison.CurrentCultureIgnoreCase))
						{
							matchPDLang = dir.sourceLanguage;
						}
						
						// Both branches leave the inner loop, so each source map adds at most one
						// pair; only the first matching map is kept as the fallback.
						if (epiLangLocale != null)
						{//if found first match for default language directions are other languages not necessary
							break;
						}
						
						epiLangLocale = map.EPiLanguageLocale;
						matchPDLocale = dir.sourceLanguage;
						break;
					}
				}
			}
			
			if (availableSourceLanguages == null || availableSourceLanguages.Count <= 0)
			{
				Manager.log(Manager.LEVEL_FATAL, "No source languages found which match PD LanguageDirection", "EdiProject.Bind languages");

				Wizard1.MoveTo(ProjectFiles);
				Label3.Text = "No source languages found which match PD LanguageDirection";
				return;
			}
			
			// When the chosen or default language matched nothing, the first matching source map
			// is used instead, so a target list can still be built.
			if (matchPDLang == null)
			{ //if not found default from list continue configuration with other language directions
				matchEPiLang = epiLangLocale;
				matchPDLang = matchPDLocale;
			}

			//Remove unused source languages
			List<ListItem> toRemove = new List<ListItem>();
			// Entries are gathered first and removed afterwards, because changing Items while
			// enumerating it throws; only content languages offered by the project stay.
			foreach (ListItem sourceContent in lstSourceContent.Items)
			{
				LangPair lp = availableSourceLanguages.Find(l => l.Locale.Equals(sourceContent.Value));
				if (lp == null)
				{
					toRemove.Add(sourceContent);
				}
			}
			foreach (ListItem li in toRemove)
			{
				lstSourceContent.Items.Remove(li);
			}

			if (updateContent && lstSourceContent.Items.FindByValue(matchEPiLang) != null)
			{
				lstSourceContent.SelectedValue = matchEPiLang;
			}
			if (this.lstSourceContent.Items.FindByValue(matchEPiLang) != null)
			{
				lstSourceContent.SelectedValue = matchEPiLang;
			}

			List<LangMap> tmaps = Manager.getTargetLanguages();
			if (tmaps == null)
			{
				Manager.log(Manager.LEVEL_FATAL, "No target languages configured", "EdiProject.Bind languages");

				Wizard1.MoveTo(ProjectFiles);
				Label3.Text = "No target languages configured";
				return;
			}
			List<LangPair> availableTargetLanguages = new List<LangPair>();
			// Continuing the example above, target maps de↔de-DE and fr↔fr-FR both match a
			// direction whose source is "en-US", so both are offered; a map whose PD locale has no
			// direction from matchPDLang is left out.
			foreach (LangMap map in tmaps)
			{
				//find target language selected in configuration, 
				//from Pd's languages in project available for selected source language
				foreach (LanguageDirection dir in p.languageDirections)
				{
					if (dir.targetLanguage.Equals(map.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase)
						&& matchPDLang.Equals(dir.sourceLanguage, StringComparison.CurrentCultureIgnoreCase))
					{
						availableTargetLanguages.Add(new LangPair(map.EPiLanguage, map.EPiLanguageLocale));
						break;
					}
				}
			}
			if (availableTargetLanguages == null || availableTargetLanguages.Count <= 0)
			{
				Manager.log(Manager.LEVEL_FATAL, "No target languages found which match PD LanguageDirection", "EdiProject.Bind languages");

				Wizard1.MoveTo(ProjectFiles);
				Label3.Text = "No target languages found which match PD LanguageDirection";
				return;
			}

			lstSource.DataSource = availableTargetLanguages;
			lstSource.DataTextField = "Name";
			lstSource.DataValueField = "Locale";
			lstSource.DataBind();
			// The language chosen as source content is removed from the offered targets, so
			// content is never sent into its own language.
			ListItem li2 = lstSource.Items.FindByValue(lstSourceContent.SelectedValue);
			if (li2 != null)
			{
				lstSource.Items.Remove(li2);
			}
			
			// Any earlier target choice is discarded whenever the languages are rebound.
			lstTarget.Items.Clear();

			// Only the first load passes true; sourceContentChanged reloads the content version
			// itself before rebinding.
			if (updateContent)
			{
				updateIContent(matchEPiLang);
			}


		}//bind Languages

		/// <summary>
		/// Adds one collected item to projectItems3 with one language entry per selected target,
		/// deciding per language whether it starts ticked. It also updates the counters shown by
		/// setStatusLbl and is a no-op for duplicates and for content that cannot be localized.
		/// Every exception is logged and the item is skipped.
		/// </summary>
		private void addContent(TalbeRioJobItemWithData newitem, bool isChild, ref WizardData data)
		{
			try
			{
				// An item counts as a duplicate when its versioned or unversioned link, its workId
				// and its type all match an item already in the list.
				TalbeRioJobItemWithData dataItem = data.projectItems3.Find(delegate(TalbeRioJobItemWithData pItem)
				{
					if ((pItem.pageLink.Equals(newitem.pageLink) || pItem.baseLink.Equals(newitem.baseLink)) && pItem.workId.Equals(newitem.workId))
						return (pItem.pageType.Equals(newitem.pageType));
					return false;
				});

				if (dataItem == null)
				{

					
					bool isAllowed = true;
					try{
						EPiServer.Core.IContent ic = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(newitem.pageLink));
						// Content whose type does not implement ILocalizable has no language
						// versions, so it is not added at all.
						if(ic.GetType().GetInterface(typeof(ILocalizable).FullName)==null) {
							return;
						}
						// The setting is a comma-separated list of content type IDs: with "3,17",
						// content of type 3 or 17 is added with status 11 and every language
						// unticked instead of status 2. An entry that is not a number throws; the
						// exception is logged and isAllowed keeps the value it had at that point.
						String ntSetting = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS);

						if(ntSetting !=null)
						{
							String[] tmps = ntSetting.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
							foreach(String tmp in tmps) 
							{
								if(ic.ContentTypeID == int.Parse(tmp)) {
									isAllowed = false;
									break;
								}
							}
						}
					}
					catch (Exception ie)
					{
						Manager.log(Manager.LEVEL_WARN, "Problem checking is content non-translable.", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")", ie);
					}
					

					TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();
					item.Id = newitem.Id;
					item.indent = newitem.indent;
					item.pageLink = newitem.pageLink;
					item.parentType = newitem.parentType;
					item.baseLink = newitem.baseLink;
					item.parentLink = newitem.parentLink;
					try
					{
						// Drops the version from the parent link, so "45_7" becomes "45"; if
						// parsing fails the original text is kept.
						item.parentLink = ContentReference.Parse(item.parentLink).ToReferenceWithoutVersion().ToString();
					}
					catch (Exception)
					{ 
						//not important
					}
					
					item.pageName = newitem.pageName;
					item.workId = newitem.workId;
					item.createdDate = DateTime.Now;
					// Only status 2 items are passed on by createSubmission2, so status 11 items
					// appear in the grid but are never sent.
					item.status = (isAllowed ? 2 : 11);
					item.pageType = newitem.pageType;

					foreach (String target in data.selectedTargetLanguages)
					{
							int check = (isAllowed ? 1 : 0);
							bool exists = false;
							try
							{
								// With change detection on, a language whose content is reported
								// as unchanged starts unticked; an exception here is logged and
								// the language keeps its current tick.
								if (CheckDetection.Checked && !GetDBMethods.IsFileChanged(item.pageLink, target, CheckDetection.Checked, item.pageType))
								{
									check = 0;
								}
							}
							catch (Exception ex)
							{
								Manager.log(Manager.LEVEL_WARN, "AddContent isChanged(" + item.pageLink.ToString() + ","+item.pageType+","+item.pageName+","+item.workId+")", ex);
							}

							// An expired source, or an expired target for this language, also
							// unticks the language.
							if (newitem.expiredLanguages.Contains(data.selectedSourceLanguage))
							{
								check = 0;
							}
							else if (newitem.expiredLanguages.Contains(target))
							{
								check = 0;
							}
							try
							{
								// Marks the language as existing when an item already in
								// existingItems3 has the same link or base link and an entry for
								// this language; gv1_RowDataBound flags such languages.
								TalbeRioJobItemWithData existingItem = data.existingItems3.Find(p => item.pageLink.Equals(p.pageLink) || item.pageLink.Equals(p.baseLink));
								if (existingItem != null)
								{
									if (existingItem.langMap.Find(p => p.localeId.Equals(target)) != null)
									{
										exists = true;
									}
								}
							}
							catch (Exception ex)
							{
								Manager.log(Manager.LEVEL_WARN, "AddContent existing(" + item.pageLink + "," + item.pageType + "," + item.pageName + "," + item.workId + ")", ex);
							}
							
							TranslationLanguageMap langMap = new TranslationLanguageMap()
							{
								Id = Guid.NewGuid(),
								pageLink = item.pageLink,
								workId = item.workId,
								localeId = target,
								isChecked = check,
								isExists = exists
							};
							item.langMap.Add(langMap);
					}
					data.projectItems3.Add(item);
					
					// Commerce types are counted by name, and every other type, including Media,
					// is counted as a page.
					if ("Node".Equals(item.pageType))
					{
						//epiCommerce node
						data.countNodes++;
					}
					else if ("Product".Equals(item.pageType))
					{
						//epiCommerce product
						data.countProducts++;
					}
					else if ("Variation".Equals(item.pageType))
					{
						//epiCommerce variation
						data.countVariations++;
					}
					else if ("Block".Equals(item.pageType))
					{
						//episerver block
						data.countBlocks++;
					}
					else
					{//episerver page
						data.countPages++;
					}

					// processRoot passes true for the root, its children and variations, and
					// addItem passes false for referenced content.
					if (isChild)
					{
						data.countChilds++;
					}
					else
					{
						data.countRefs++;
					}
					updateWizardData(data);
				}
			}
			catch (Exception ex)
			{
				Manager.log(Manager.LEVEL_WARN, "AddContent2(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + "," + newitem.workId + ")", ex);

			}
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		protected void Page_Prerender()
		{
		}

		/// <summary>
		/// The Finish button is enabled only when at least one language of one item is ticked; the
		/// loops stop at the first one found.
		/// </summary>
		private void showHideFinish(WizardData data)
		{
			bool check=false;
			foreach (TalbeRioJobItemWithData item in data.projectItems3)
			{
				foreach (TranslationLanguageMap langMap in item.langMap)
				{
					if (langMap.isChecked == 1)
					{
						check=true;
						break;
					}
				}
				if (check)
				{
					break;
				}
			}
			Button b = (Button)Wizard1.FindControl("FinishNavigationTemplateContainerID").FindControl("FinishButton");
			b.Enabled = check;
		}
		private void sendToPD(Guid projectId)
		{
			// Runs the scheduled job's send for this project id directly, on whatever thread calls
			// it.
			new TalbeRio.Translation.Service.ScheduledJob().doSendProject(projectId, 0, false, null);
		}

		/// <summary>
		/// Copies the current control values into data; it reads page controls, so it has to run
		/// while those controls hold the user's choices.
		/// </summary>
		private void prepareSubmission(ref WizardData data) {
			data.selectedProjectName = projectsList.SelectedItem.Text;
			data.selectedProjectTicket = projectsList.SelectedItem.Value;
			data.selectedDueDate = txtDate.Text;
			data.selectedSubmissionname = submissionName.Text;
			data.selectedSourceLanguage = data.selectedSourceLanguage;
			data.selectedInstructions = transInstruction.Text;
			data.PostAction = AutoPublish.Checked ? PostTranslationAction.AUTO_PUBLISH : PostTranslationAction.NONE;
			data.selectedCreator = txtUserName.Text;
			data.selectedSkipCA = isSkipContentArea.Checked;
		}

		/// <summary>
		/// Builds and stores the job from data: items, their languages and existing items go
		/// through addProjectLanguagesAndItems, then the job is saved, the wizard state is removed
		/// and, when pushToPD is "1", the job is sent immediately.
		/// </summary>
		private void createSubmission2(WizardData data)
		{
			String wizardProjectName = data.selectedProjectName;
			String wizardProjectTicket = data.selectedProjectTicket;
			String wizardDueDate = data.selectedDueDate;

			Manager.log(Manager.LEVEL_DEBUG, "Started creating project. SessionId:" + sessionId, "WizardFinished()");
			DateTime dDate = DateTime.Now;
			// The due date uses the same M/d/yyyy format that setDefaultValues and
			// calDate_SelectionChanged write.
			if (!DateTime.TryParseExact(wizardDueDate, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out dDate))
			{
				dDate = DateTime.Now;
			}
			// A parsed date is at midnight, so adding 20 hours gives 20:00 that day; if parsing
			// failed, the current time plus 20 hours is used.
			dDate = dDate.AddHours(20);//due date at same day at 8PM

			TranslationProjectSerialized tp = new TranslationProjectSerialized() { PostTranslationAction = data.PostAction.ToString() };
			TalbeRioJob selectedProject = new TalbeRioJob()
			{
				guid = Guid.NewGuid(),
				JobName = data.selectedSubmissionname,
				workId = Guid.Parse(sessionId),
				SourceLocale = data.selectedSourceLanguage,
				Instructions = data.selectedInstructions,
				epiProjectJson = Newtonsoft.Json.JsonConvert.SerializeObject(tp),
				createdDate = DateTime.Now,
				Creator = data.selectedCreator,
				DueDate = dDate,
				ProjectTicket = wizardProjectTicket
			};

			// Without the cancel option, addProjectLanguagesAndItems receives an empty existing
			// list, whatever was collected earlier.
			if (!isCancelExisting.Checked)
			{
				data.existingItems3 = new List<TalbeRioJobItemWithData>();
			}

			Manager.addProjectLanguagesAndItems(selectedProject, data.projectItems3.FindAll(delegate(TalbeRioJobItemWithData i) { return ((i.status == 2)); }), data.existingItems3, tp);

			Manager.addProject(selectedProject);
			Manager.log(Manager.LEVEL_INFO, "Project created. ProjectId:" + selectedProject.guid, "WizardFinished()");

			if (data._config == null) {
				data._config = Manager.getConfiguration();
			}
			// Only the exact value "1" turns immediate sending on; null or any other text leaves
			// it off.
			bool pushProjects = data._config.pushToPD != null && (data._config.pushToPD.Equals("1"));
				
			// From here on the wizard key has no state, so a later refresh with it starts from an
			// empty WizardData.
			cleanWizardData();
			if (pushProjects)
			{
				Manager.log(Manager.LEVEL_INFO, "Submission will be pushed to PD immediately", "EdiProject.WizardFinished");
				sendToPD(selectedProject.guid);
			}else{
				Manager.log(Manager.LEVEL_INFO, "'Automatically Push Submissions to TalbeRio' is disabled", "EdiProject.WizardFinished");
			}
		}

		/// <summary>
		/// Handles Finish. With the skip option, the background collection creates the submission
		/// itself, so only a message is shown. Otherwise the grid's ticks are written back into
		/// each item's language entries and the submission is created on a background thread. Any
		/// exception on the request thread is reported as "No project is created".
		/// </summary>
		protected void WizardFinished(Object sender, EventArgs e)
		{
			try
			{
				Manager.log(Manager.LEVEL_INFO, "Wizard finished", "WizardFinished()");
				WizardData data = getWizardData();
				if (skipSecondStep.Checked)
				{
					if (data._config == null){
						data._config = Manager.getConfiguration();
					}
					if(data._config.pushToPD != null && (data._config.pushToPD.Equals("1")))
					{
						Label3.Text = "Project is being created in background and will be pushed to PD. You can close this window";
					}else{
						Label3.Text = "Project is being created in background. You can close this window";
					}
					overlay.Visible = false;
				}
				else
				{
					// Each row's data key is the item Id set in generateGrid, and each language
					// checkbox has the locale as its control ID, which is how ticks map back to
					// langMap entries.
					foreach (GridViewRow row in GridView1.Rows)
					{
						Guid selectedId = Guid.Parse(GridView1.DataKeys[row.RowIndex].Value.ToString());

						TalbeRioJobItemWithData item = data.projectItems3.Find(delegate(TalbeRioJobItemWithData i) { return (i.Id.Equals(selectedId)); });

						foreach (TranslationLanguageMap map in item.langMap)
						{
							CheckBox chkBox = row.FindControl(map.localeId) as CheckBox;
							map.isChecked = (chkBox.Checked ? 1 : 0);
						}
					}

					// Runs on the request thread before the background call, because it reads page
					// controls.
					prepareSubmission(ref data);
					// BeginInvoke on the delegate runs the lambda on a thread-pool thread while
					// this request returns at once; exceptions there are only logged.
					MethodInvoker mi = new MethodInvoker(() =>
					{
						try
						{
							createSubmission2(data);
						}
						catch (Exception ex)
						{
							Manager.log(Manager.LEVEL_ERROR, "Exception creating project in background", "WizardFinished()", ex);
						}
					});
					mi.BeginInvoke(null, null);
				
					

					if(data._config.pushToPD != null && (data._config.pushToPD.Equals("1")))
					{
						Label3.Text = "Project is being saved in background and will be pushed to PD. You can close this window";
					}else{
						Label3.Text = "Project is being saved in background. You can close this window";
					}

				}
			
			}
			catch (Exception ex)
			{
				Manager.log(Manager.LEVEL_WARN, "Exception when finishing wizard", "WizardFinished()", ex);
				Label3.Text = "No project is created. " + ex.Message;
			}
		}

        /* also add referenced blocks to project ..*/
        private void addBlocksToProject(TalbeRioJobItemWithData item, ref WizardData data, int indent, int currentDepth, int maxDepth)
        {
			// The depth limit is checked on entry: with maxDepth 0, the root's properties are
			// scanned at depth 0 and what they reference is added, but the recursive call at depth
			// 1 returns at once, so only direct references are collected.
			if (currentDepth > maxDepth)
				return;
            // Loads the item's content by its stored link and scans all of its properties for
            // references.
            IContent page = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(item.pageLink.ToString()));
            processProps(page.Property, item, ref data, indent, currentDepth, maxDepth);
        }

		/// <summary>
		/// Adds each content area entry that has a version in the source language and recurses into
		/// the entries that were really added; a failing entry is logged and the loop goes on with
		/// the next.
		/// </summary>
		private void processContentArea(ContentArea area, TalbeRioJobItemWithData item, ref WizardData data, int indent, int currentDepth, int maxDepth) {

			foreach (ContentAreaItem contentAreaItem in area.Items) {
				try{
					IContent block = null;
					// A failed version lookup leaves block null, so that entry is skipped without
					// a log message.
					try {
						block = Manager.getContentVersion(contentAreaItem.ContentLink, data.selectedSourceLanguage);
					}catch (Exception){
							
					}

					if(block != null){
						TalbeRioJobItemWithData i = addItem(block.ContentLink, null, block.Name, indent, item, ref data);
						if(i != null){
							addBlocksToProject(i, ref data, indent + 1, currentDepth + 1, maxDepth);
						}
					}
				}catch (Exception e){
					Manager.log(Manager.LEVEL_ERROR, "addBlocksToProject(" + item.pageLink.ToString() + "," + sessionId + ")", e);
				}
			}

		}

		/// <summary>
		/// Turns a found reference into an item and adds it only if it is new and of a type whose
		/// include option is ticked; returns the added item, so the caller can recurse into it, or
		/// null.
		/// </summary>
		private TalbeRioJobItemWithData addItem(ContentReference reference, String contentType2, string name, int indent, TalbeRioJobItemWithData item, ref WizardData data){

			TalbeRioJobItemWithData newItem = createItem(reference, contentType2, name, indent, item, Guid.Parse(sessionId), false, data);
			
			// An item whose source is expired, or whose every target is expired, is dropped with
			// its references: with two targets and both expired, the count is 2, which equals 2,
			// so null is returned.
			if(newItem.expiredLanguages.Contains(data.selectedSourceLanguage) ||
			   newItem.expiredLanguages.Count == data.selectedTargetLanguages.Count){
				return null;
			}

			// Both the versioned and unversioned forms, such as "45_7" and "45", are recorded, so
			// the same content reached through different versions is added once.
			if (!data._processedItems.Contains(reference.ToString())
				&& !data._processedItems.Contains(reference.ToReferenceWithoutVersion().ToString()))
			{
				data._processedItems.Add(reference.ToString());
				data._processedItems.Add(reference.ToReferenceWithoutVersion().ToString());

				// Variation is not among these types, so a reference to a variation is recorded as
				// processed and returns null here.
				if ((newItem.pageType.Equals("Page") && includePages.Checked) ||
					(newItem.pageType.Equals("Media") && includeMedia.Checked) ||
				   (newItem.pageType.Equals("Block") && includeBlocks.Checked) ||
				   (newItem.pageType.Equals("Node") && includeNodes.Checked) ||
				   (newItem.pageType.Equals("Product") && includeProducts.Checked)
					)
				{

					addContent(newItem, false, ref data);
					return newItem;
				}
				return null;
			}
			else
			{
				return null;
			}
		}

        /// <summary>
        /// Scans every property of one content item for references: nested block properties,
        /// content areas, single references, links inside rich text, link collections and reference
        /// lists. Each found item goes through addItem and, when added, is scanned in turn one
        /// level deeper. A failing property is logged and the scan continues with the next.
        /// </summary>
        private void processProps(PropertyDataCollection props, TalbeRioJobItemWithData item, ref WizardData wdata, int indent, int currentDepth, int maxDepth)
        {

            IContentRepository rep = ServiceLocator.Current.GetInstance<IContentRepository>();

			foreach (PropertyData prop in props)
			{
				try{
					if (prop.Value != null)
					{

                        // A block used as a property has no link of its own, so its properties are
                        // scanned as part of the same item at the same depth.
                        if (prop.Type.ToString().Equals("Block"))
                        {
                            ContentData pd = (ContentData)prop.Value;
                            processProps(pd.Property, item, ref wdata, indent, currentDepth, maxDepth);
                        }

                        // Content areas are followed only when the content-area option is ticked.
                        if (prop.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea") && chkRefCA.Checked)
                        {
							if (prop.Value != null)
							{
								processContentArea((ContentArea)prop.Value, item, ref wdata, indent, currentDepth, maxDepth);
							}
							

                        }
                        
                        // Single reference properties are followed only when the references option
                        // is ticked.
                        if (prop.Type.ToString().Equals("ContentReference"))
                        {
                            if (chkRefRef.Checked)
                            {
                                ContentReference cr = (prop.Value) as ContentReference;
                                if (cr != null)
                                {
                                    IContent ic = Manager.getContentVersion(cr, wdata.selectedSourceLanguage);
                                    TalbeRioJobItemWithData i = addItem(cr, null, ic.Name, indent, item, ref wdata);

                                    if (i != null)
                                    {
                                        addBlocksToProject(i, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                                    }
                                }
                            }
                        }

                        // In rich text, embedded content fragments fall under the references
                        // option and plain URL fragments under the links option.
                        if (prop is PropertyXhtmlString)
                        {
                            Collection<EPiServer.Core.Html.StringParsing.IStringFragment> fragments = (prop as PropertyXhtmlString).XhtmlString.Fragments;

                            foreach (EPiServer.Core.Html.StringParsing.IStringFragment fragment in fragments)
                            {
                                if (fragment != null && fragment is EPiServer.Core.Html.StringParsing.ContentFragment && chkRefRef.Checked)
                                {
                                    EPiServer.Core.Html.StringParsing.ContentFragment cFragment = fragment as EPiServer.Core.Html.StringParsing.ContentFragment;

									IContent ic = Manager.getContentVersion(cFragment.ContentLink, wdata.selectedSourceLanguage);

                                    TalbeRioJobItemWithData i = addItem(cFragment.ContentLink, null, ic.Name, indent, item, ref wdata);

                                    if (i != null)
                                    {

                                        addBlocksToProject(i, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                                    }
                                }
                                else if (fragment != null && fragment is EPiServer.Core.Html.StringParsing.UrlFragment && chkRefLinks.Checked)
                                {
                                    //link might be to the block, media
                                    IContent ic = null;

                                    try
                                    {
                                        // A URL fragment is resolved through the GUID in its
                                        // permanent link; an empty GUID means the URL is not a
                                        // permanent link, which is logged and skipped.
                                        Guid guid = PermanentLinkUtility.GetGuid(fragment.GetViewFormat());
                                        Guid guidEmpty = Guid.Empty;
                                        if (guidEmpty.Equals(guid))
                                        {
                                            Manager.log(Manager.LEVEL_WARN, "Problem getting guid from url " + fragment.InternalFormat, "processProps("+item.pageLink.ToString()+")");
                                        }
                                        else
                                        {
                                            ic = rep.Get<IContent>(guid);
											ic = Manager.getContentVersion(ic.ContentLink, wdata.selectedSourceLanguage);

                                            if (ic == null)
                                            {
                                                Manager.log(Manager.LEVEL_WARN, "Problem getting content from guid " + guid + " from url " + fragment.InternalFormat, "processProps(" + item.pageLink.ToString() + ")");
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
										Manager.log(Manager.LEVEL_WARN, "Problem getting content from url " + fragment.InternalFormat, "processProps(" + item.pageLink.ToString() + ")", e);                                      
                                    }

									if (ic != null)
									{
										TalbeRioJobItemWithData i2 = addItem(ic.ContentLink, null, ic.Name, indent, item, ref wdata);
										if (i2 != null)
										{
                                            addBlocksToProject(i2, ref wdata, indent + 1, currentDepth + 1, maxDepth);
										}
									}

								}
                            }
                        }

                        // Link collections are resolved through the GUID in each link's Href, so a
                        // null reference means that link is skipped.
                        if (prop.Value is LinkItemCollection && chkRefLinks.Checked)
                        {
                            LinkItemCollection col = prop.Value as LinkItemCollection;
                            UrlResolver ur = ServiceLocator.Current.GetInstance<UrlResolver>();

                            foreach (LinkItem li in col)
                            {
                                ContentReference r = PermanentLinkUtility.FindContentReference(PermanentLinkUtility.GetGuid(li.Href));
                                if (r != null)
                                {
                                    IContent ic = Manager.getContentVersion(r, wdata.selectedSourceLanguage);
									
									TalbeRioJobItemWithData i = addItem(ic.ContentLink, null, ic.Name, indent, item, ref wdata);
									if (i != null)
									{
										addBlocksToProject(i, ref wdata, indent + 1, currentDepth + 1, maxDepth);
									}                                   
                                }
                            }
                        }

                        // Any property whose value is a list of references is treated like a
                        // single reference, entry by entry.
                        IList<ContentReference> iCrefs = prop.Value as IList<ContentReference>;
                        if (iCrefs != null && chkRefRef.Checked)
                        {
                            foreach (ContentReference cr in iCrefs)
                            {
                                IContent ic = Manager.getContentVersion(cr, wdata.selectedSourceLanguage);
								TalbeRioJobItemWithData i = addItem(ic.ContentLink, null, ic.Name, indent, item, ref wdata);
								if (i != null)
								{
									addBlocksToProject(i, ref wdata, indent + 1, currentDepth + 1, maxDepth);
								}
                            }
                        }
					}
				}catch (Exception e){
					Manager.log(Manager.LEVEL_ERROR, "processProps(" + item.pageLink.ToString() + "," + sessionId + ")", e);
				}
			}
        }

		/// <summary>
		/// Returns the given type when one is passed; otherwise derives it from the content.
		/// Catalog content is recognised by its link suffix and classified by the name of the type
		/// two levels up its base chain, defaulting to "Product"; other content becomes "Page",
		/// "Media" or "Block".
		/// </summary>
		private  String getContentType(String contentType2, ContentReference pageLink)
		{
			//episerver
			String contentType = contentType2;
			if (contentType == null)
			{
                IContent ipage = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(pageLink.ToString()));
				// A catalog link ends in "_CatalogContent"; matching substrings of the base type
				// name, "NodeContent" or "CategoryContent" gives Node, "ProductContent" gives
				// Product and "VariationContent" gives Variation.
				if (pageLink.ToString().EndsWith("_CatalogContent"))
				{
					//epiCommerce

					contentType = "Product";
					String ss = (ipage).GetType().BaseType.BaseType + "";
					if (ss.IndexOf("NodeContent") >= 0 || ss.IndexOf("CategoryContent") >= 0)
					{
						contentType = "Node";
					}
					else if (ss.IndexOf("ProductContent") >= 0)
					{
						contentType = "Product";
					}
					else if (ss.IndexOf("VariationContent") >= 0)
					{
						contentType = "Variation";
					}
				}
				else
				{
					try
					{
						if (ipage is PageData)
						{
							contentType = "Page";
						}
						else if (ipage is MediaData)
						{
							contentType = "Media";
						}
						else
						{
							contentType = "Block";
						}
					}
					catch (Exception)
					{
						//default to block since most likely of reused content type
						contentType = "Block";
					}
				}
			}

			return contentType;
		}

		/// <summary>
		/// Builds an item without adding it anywhere. Its expired languages are its own plus its
		/// parent's, so a child of expired content is treated as expired too.
		/// </summary>
		private TalbeRioJobItemWithData createItem(ContentReference pageLink, String contentType2, string name, int indent, TalbeRioJobItemWithData parent, Guid sessionID, bool isChild, WizardData data)
		{
			TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();
			item.expiredLanguages = setExpiredLanguages(pageLink, data);
			
			if (parent != null)
			{
				item.expiredLanguages.UnionWith(parent.expiredLanguages);
			}

			// Characters such as ; \ / : * ? " < > | & and ' become spaces: "News: Q&A" becomes
			// "News  Q A".
			Regex rgx = new Regex("[;\\/:*?\"<>|&']");
			String cleanName = rgx.Replace(name, " ");

			item.Id = Guid.NewGuid();
			item.indent = indent;
			item.pageLink = pageLink.ToString();
			if (parent != null)
			{
				if (isChild)
				{
					item.parentType = "Child of " + parent.pageLink;
				}
				else
				{
					item.parentType = "Ref from " + parent.pageLink;
				}
				item.parentLink = parent.pageLink;
			}

			// The unversioned form of the link, used for duplicate checks and for finding existing
			// items.
			item.baseLink = ContentReference.Parse(pageLink.ToString()).ToReferenceWithoutVersion().ToString();
			item.pageName = cleanName;
			item.workId = sessionID;
			item.createdDate = DateTime.Now;

			item.pageType = getContentType(contentType2, pageLink);
			
			return item;
		}

		/// <summary>
		/// Returns the locales that count as expired for this content: the source locale when its
		/// version's stop-publish time has passed and the source option is ticked, and each target
		/// locale whose version has passed it when the target option is ticked. PageStopPublish is
		/// checked first and Epi_StopPublish only when the first has no value; a failing lookup is
		/// logged and that locale is treated as not expired.
		/// </summary>
		private HashSet<string> setExpiredLanguages(ContentReference pageLink, WizardData data)
		{
			HashSet<string> result = new HashSet<string>();
			if (excludeExpiredSource.Checked)
			{
				try
				{
					IContent c = Manager.getContentVersion(pageLink, data.selectedSourceLanguage);
					if (c != null)
					{
						if (c.Property["PageStopPublish"] != null && c.Property["PageStopPublish"].Value != null)
						{							
							DateTime d = (DateTime)c.Property["PageStopPublish"].Value;
							if (d < DateTime.Now)
							{
								Manager.log(Manager.LEVEL_INFO, "Source " + c.Name + " expired on " + d.ToShortDateString() + " " + d.ToShortTimeString(), "setExpiredLanguages(" + pageLink + ")");
								result.Add(data.selectedSourceLanguage);
							}
						}
						else if (c.Property["Epi_StopPublish"] != null && c.Property["Epi_StopPublish"].Value != null)
						{
							DateTime d = (DateTime)c.Property["Epi_StopPublish"].Value;
							if (d < DateTime.Now)
							{
								Manager.log(Manager.LEVEL_INFO, "Source " + c.Name + " expired on " + d.ToShortDateString() + " " + d.ToShortTimeString(), "setExpiredLanguages(" + pageLink + ")");
								result.Add(data.selectedSourceLanguage);
							}
						}
					}
				}
				catch(Exception ex)
				{
					Manager.log(Manager.LEVEL_WARN, "Exception while checking is source page expired", "setExpiredLanguages(" + pageLink + ")", ex);
				}
			}
			if (excludeExpiredTarget.Checked)
			{
				foreach (String targetLoc in data.selectedTargetLanguages)
				{
					try
					{
						IContent c = Manager.getContentVersion(pageLink, targetLoc);
						if (c != null)
						{
							if (c.Property["PageStopPublish"] != null && c.Property["PageStopPublish"].Value != null)
							{
								DateTime d = (DateTime)c.Property["PageStopPublish"].Value;
								if (d < DateTime.Now)
								{
									Manager.log(Manager.LEVEL_INFO, "Target " + c.Name + " in language " + targetLoc + " expired on " + d.ToShortDateString() + " " + d.ToShortTimeString(), "setExpiredLanguages(" + pageLink + ")");
									result.Add(targetLoc);
								}
							}
							else if (c.Property["Epi_StopPublish"] != null && c.Property["Epi_StopPublish"].Value != null)
							{
								DateTime d = (DateTime)c.Property["Epi_StopPublish"].Value;
								if (d < DateTime.Now)
								{
									Manager.log(Manager.LEVEL_INFO, "Target " + c.Name + " in language " + targetLoc + " expired on " + d.ToShortDateString() + " " + d.ToShortTimeString(), "setExpiredLanguages(" + pageLink + ")");
									result.Add(targetLoc);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Manager.log(Manager.LEVEL_WARN, "Exception while checking is target page expired", "setExpiredLanguages(" + pageLink + ")", ex);
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Collects everything for one wizard run: the root item, its children and their variations
		/// are added as children, and then each one that is not fully expired is scanned for
		/// references when that option and at least one content type option are ticked.
		/// </summary>
		private void processRoot(ContentReference pageLink, String contentType2, string name, int indent, ContentReference parentLink, ref WizardData data)
		{
            List<TalbeRioJobItemWithData> root = new List<TalbeRioJobItemWithData>();

            TalbeRioJobItemWithData rootItem = createItem(pageLink, contentType2, name, indent, null, Guid.Parse(sessionId), true, data);
            rootItem.parentLink = parentLink.ToString();
            root.Add(rootItem);

            // The root is marked as processed before any reference scan, so references back to it
            // are not added a second time.
            data._processedItems.Add(pageLink.ToString());
            data._processedItems.Add(rootItem.baseLink);
            // Children are collected only when the root still has a live source and at least one
            // target that has not expired.
            if (includeChildren.Checked && !rootItem.expiredLanguages.Contains(data.selectedSourceLanguage) 
				&& rootItem.expiredLanguages.Count < data.selectedTargetLanguages.Count)
            {
                root.AddRange(getChildItems(rootItem, indent, ref data));
            }

            // The depth defaults to 0: "2" gives 2, while "-1" or "abc" leave 0.
            int maxDepth = 0;
            String tmp = txtRefDepth.Text;

            try
            {
                int val = Int32.Parse(tmp);
                if (val >= 0)
                {
                    maxDepth = val;
                }
            }
            catch (Exception)
            {
                Manager.log(Manager.LEVEL_INFO, "Depth '" + tmp + "' is incorrect, using default '0'", "ProcessRoot");
            }

            List<TalbeRioJobItemWithData> root2 = new List<TalbeRioJobItemWithData>();
            // Variations are added right after their own item, so the final order keeps each item
            // next to its variations.
            if (includeVariations.Checked)
            {//if variations - all childs are in the list ancestor for get all children
                foreach (TalbeRioJobItemWithData item in root)
                {
                    root2.Add(item);
					if (!item.expiredLanguages.Contains(data.selectedSourceLanguage)
					    && item.expiredLanguages.Count < data.selectedTargetLanguages.Count)
					{
						root2.AddRange(addChildVariations(item, item.indent+1, ref data));
					}
                }
            }
            else
            {
                root2.AddRange(root);
            }
            foreach (TalbeRioJobItemWithData item in root2)
            {
                addContent(item, true, ref data);

				if (!item.expiredLanguages.Contains(data.selectedSourceLanguage)
				    && item.expiredLanguages.Count < data.selectedTargetLanguages.Count)
				{
					if (chkIncludeRef.Checked)
					{
						if (includePages.Checked || includeBlocks.Checked ||
							includeNodes.Checked || includeProducts.Checked || includeMedia.Checked)
						{
							addBlocksToProject(item, ref data, item.indent + 1, 0, maxDepth);
						}
					}
				}
            }
		}

        /// <summary>
        /// Collects the commerce variations of one item that were not processed yet, marking each
        /// one as processed; any exception is logged and ends the loop, and the items found so far
        /// are returned.
        /// </summary>
        private List<TalbeRioJobItemWithData> addChildVariations(TalbeRioJobItemWithData item, int indent, ref WizardData data)
        {
            List<TalbeRioJobItemWithData> result = new List<TalbeRioJobItemWithData>();
            try
            {
                ContentReference baseRef = ContentReference.Parse(item.pageLink);
                List<String> varList = Manager.getVariations(baseRef);

                foreach (String link in varList)
                {
					IContent content = Manager.getContentVersion(ContentReference.Parse(link), data.selectedSourceLanguage);
					// The content is loaded before the duplicate check, because the check also
					// needs its unversioned link.
					if (!data._processedItems.Contains(link) && !data._processedItems.Contains(content.ContentLink.ToReferenceWithoutVersion().ToString()))
					{
						TalbeRioJobItemWithData childItem = createItem(content.ContentLink, "Variation", content.Name, indent, item, Guid.Parse(sessionId), true, data);
						result.Add(childItem);
						data._processedItems.Add(link);
						data._processedItems.Add(childItem.baseLink);
					}
                }
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN, "addChildVariations(" + item.pageLink + ")", ex);
            }
            return result;
        }

		/// <summary>
		/// Starts the child walk one indent level deeper than the given item.
		/// </summary>
		private List<TalbeRioJobItemWithData> getChildItems(TalbeRioJobItemWithData item, int indent, ref WizardData data)
		{
			List<TalbeRioJobItemWithData> result = getSubPagesWithLanguage(item, data.selectedSourceLanguage, indent + 1, ref data);
			
			return result;
		}

		//////////////////////////////////// WIZARD/////////////////////////////////
		protected void StepChanged(Object sender, EventArgs e)
		{
			try
			{
				// Entering the pages step resets collected data, captures the chosen languages and
				// starts collection in the background; leaving it for any other step stops the
				// refresh timer.
				if (Wizard1.ActiveStep == ProjectPages)
				{
					Manager.log(Manager.LEVEL_DEBUG, "Going to second step", "StepChanged()");
					overlay.Visible = true;
					WizardData data = getWizardData();
					// Counters and items from a previous pass are cleared, so going back and
					// forward again collects everything anew.
					data.cleanUp();
					data.existingItems3 = new List<TalbeRioJobItemWithData>();

					data.isFinished = false;

					// The languages are read here on the request thread; collectItemsAsync and the
					// helpers it calls read them from data.
					data.selectedSourceLanguage = lstSourceContent.SelectedValue;
					data.selectedTargetLanguages = new List<string>();
					foreach (ListItem li in lstTarget.Items)
					{
						data.selectedTargetLanguages.Add(li.Value);
					}

					Timer1.Enabled = true;

					// BeginInvoke runs collection on a thread-pool thread while this request
					// returns; the timer polls the shared WizardData until isFinished is set.
					MethodInvoker mi = new MethodInvoker(() =>
					{
						collectItemsAsync(ref data);
					});
					mi.BeginInvoke(null, null);

					// With the skip option the wizard goes straight to the last step, and
					// collectItemsAsync creates the submission once it is done.
					if (skipSecondStep.Checked)
					{
						WizardFinished(null, null);
						Wizard1.MoveTo(ProjectFiles);
					}
					else
					{
						overlay.Visible = true;
						setStatusLbl(data);
					}
				}
				else
				{
					Timer1.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				Manager.log(Manager.LEVEL_ERROR, "Exception going to second step", "StepChanged()", ex);
				Label3.Text = "No project is created. Exception:" + ex.Message;

				Wizard1.MoveTo(ProjectFiles);
			}
		}

		/// <summary>
		/// While collection is still running the overlay stays visible; once it is finished the
		/// overlay is hidden, the timer stops and the grid is built. The counters are refreshed
		/// either way.
		/// </summary>
		protected void refreshSecondStep_Click(object sender, EventArgs e)
		{
			WizardData data = getWizardData();
			if (Wizard1.ActiveStep == ProjectPages)
			{
				if (!data.isFinished)
				{
					overlay.Visible = true;
				}
				else
				{
					overlay.Visible = false;
					Timer1.Enabled = false;
					bindGrid(data);
				}
				setStatusLbl(data);
			}
		}

		/// <summary>
		/// Background body of the pages step: loads existing items when the cancel option is
		/// ticked, walks the content from its root, then sets isFinished and stores data. With the
		/// skip option it also prepares and creates the submission right away.
		/// </summary>
		private void collectItemsAsync(ref WizardData data)
		{

			// for checking existing projects / languages
			if (this.isCancelExisting.Checked)
			{
				data.existingItems3 = Manager.getExistingItems(data.selectedTargetLanguages,data.selectedSourceLanguage);
			}

			// GetIContent returns the content cached in data.contentReference, which may be the
			// version chosen by updateIContent.
			IContent ic = this.GetIContent(ref data);
			if (ic != null)
			{
				try
				{
					String parent = ic.ParentLink.ToString();
					this.processRoot(ic.ContentLink, null, ic.Name, 1, ContentReference.Parse(parent), ref data);
				}
				catch (Exception e1)
				{
					Manager.log(Manager.LEVEL_ERROR, "Error procssing root:" + e1.Message, "collectItems", e1);
				}

			}
			// isFinished is set only after the whole walk, even when processing the root failed,
			// so polling always ends.
			data.isFinished = true;

			updateWizardData(data);

			Manager.log(Manager.LEVEL_INFO, "Content processing finished", "collectItemsAsync");
			// the request has ended: the next Timer1 tick (refreshSecondStep_Click) stops the timer and shows the items
			if (this.skipSecondStep.Checked)
			{
				prepareSubmission(ref data);
				createSubmission2(data);
			}
		}


		//////////////////////main page bindings
		private void generateGrid(WizardData data)
		{
			// Columns are cleared and rebuilt on every call, so calling this again does not add
			// duplicate columns.
			int i = 0;
			GridView1.Columns.Clear();
			GridView1.DataKeyNames = new string[] { "Id" };

			TemplateField cf = new TemplateField();
			cf.ShowHeader = true;
			cf.HeaderText = "Content";
			cf.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "Content", "ContentName", "Label");
			GridView1.Columns.Insert(i++, cf);

			TemplateField cf2 = new TemplateField();
			cf2.ShowHeader = true;
			cf2.HeaderText = "Reference";
			cf2.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "Reference", "parentType", "Label");
			GridView1.Columns.Insert(i++, cf2);

			// Only the first item is read, because every item of one pass gets one entry per
			// selected target in the same order; with no items, only the two text columns exist.
			foreach (TalbeRioJobItemWithData item in data.projectItems3)
			{
				foreach (TranslationLanguageMap langMap in item.langMap)
				{
					TemplateField tf = new TemplateField();
					tf.ShowHeader = true;
					// Language columns is the template that is created in Code Behind and added to Check box
					tf.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, langMap.localeId, "", "Label");
					// Create and use template classes to add controls...
					tf.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, langMap.localeId, langMap.localeId, "CheckBox");

					GridView1.Columns.Insert(i++, tf);
				}
				break;//just want 1 iItem
			}
		}

		/// <summary>
		/// Hides the disabled-language note and clears the existing-item note before binding, so
		/// gv1_RowDataBound can set them again row by row.
		/// </summary>
		private void bindGrid(WizardData data)
		{
			this.disableChkLbl.Visible = false;
			this.existingLbl.Text = "";
			setStatusLbl(data);
			generateGrid(data);
			GridView1.DataSource = data.projectItems3;
			GridView1.DataBind();
		}

		/// <summary>
		/// Example: 3 pages, 2 blocks, 1 child and 4 references give "Items: 5 (Pages: 3, Blocks:
		/// 2). Childs: 1. Refs: 4".
		/// </summary>
		private void setStatusLbl(WizardData data)
		{
			String siText = "Items: " + ((data.countNodes + data.countPages + data.countProducts + data.countVariations + data.countBlocks));
			String st = "";
			if (data.countPages > 0)
				st += "Pages: " + data.countPages + ", ";

			if (data.countBlocks > 0)
				st += "Blocks: " + data.countBlocks + ", ";

			if (data.countNodes > 0)
				st += "Nodes: " + data.countNodes + ", ";

			if (data.countProducts > 0)
				st += "Products: " + data.countProducts + ", ";

			if (data.countVariations > 0)
				st += "Variations: " + data.countVariations + ", ";

			// The last ", " is trimmed; when every count is zero the brackets are left out
			// entirely.
			if (st.Length > 2)
				siText = siText + " (" + st.Substring(0, st.Length - 2) + ")";

			siText = siText + ". Childs: " + data.countChilds + ". Refs: " + data.countRefs;
			statusLbl.Text = siText;

			// The progress text shows "Pages: 0" when no type has been counted yet.
			statusLbl2.Text = "Please wait, collecting items ... <br>Total: " + (data.countNodes + data.countPages + data.countProducts + data.countVariations + data.countBlocks) + "<br>" + (st.Length > 2 ? st.Substring(0, st.Length - 2) : "Pages: 0") + "<br>Childs: " + data.countChilds + ", Refs: " + data.countRefs;
		}


		/// <summary>
		/// For each data row, sets the language checkboxes from the item's entries, unticks and
		/// disables languages the content may not use, marks existing languages with a red
		/// asterisk, and builds the name cell with indentation, a toggle label and a row checkbox.
		/// </summary>
		protected void gv1_RowDataBound(Object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				IContentLanguageSettingsHandler ilang = ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();
				TalbeRioJobItemWithData p = (TalbeRioJobItemWithData)(e.Row.DataItem);
				bool isChecked = false;
				bool existing = false;
				bool hasOpt = false;
				foreach (TranslationLanguageMap langMap in p.langMap)
				{
					var chk = e.Row.FindControl(langMap.localeId) as CheckBox;
					chk.Checked = (langMap.isChecked == 1);

					// A language disabled for this content is also unticked in the entry itself,
					// so WizardFinished cannot send it even if the grid state is lost.
					if (!ilang.IsLanguageAllowed(ContentReference.Parse(langMap.pageLink),langMap.localeId))
					{//page language is disabled 
						chk.Checked = false;
						chk.Enabled = false;
						langMap.isChecked = 0;
						disableChkLbl.Visible = true;
					}
					else
					{
						hasOpt = true;
					}

					isChecked = isChecked || chk.Checked;
					// The asterisk appears only when the cancel option is ticked, matching the
					// note set below.
					if ((langMap.isExists)&&(isCancelExisting.Checked))
					{
						existing = true;
						Label lbl = new Label();
						lbl.ForeColor = Color.Red;
						lbl.Text = "*";
						chk.Parent.Controls.Add(lbl);
					}
				}

				Label l = e.Row.FindControl("ContentName") as Label;
				String space = "";
				// Each indent level adds three non-breaking spaces: indent 2 gives six.
				for (int i = 0; i < p.indent; i++)
				{
					space += "&nbsp;&nbsp;&nbsp;";
				}
				Label empty = new Label();
				empty.Text = space;

				Label text = new Label();
				text.Text = p.displayName;

				Label childBtnLabel = new Label();
				childBtnLabel.Text = "&darr;";
				childBtnLabel.CssClass = "checkChilds";
				childBtnLabel.ToolTip = "Check/Uncheck all childs";

				CheckBox topChk = new CheckBox();
				topChk.ID = "chkpage";
				// The item's page link, parent link, base link and indent are put into class
				// names, e.g. "chkpage pl45_7 pa12 bl45 i2", so client-side code can find related
				// rows.
				topChk.CssClass = "chkpage pl" + p.pageLink + " pa" + p.parentLink + " bl" + p.baseLink + " i" + p.indent;
				topChk.Checked = isChecked;
				// The row checkbox is disabled only when no language of the item is allowed.
				topChk.Enabled = hasOpt;

				l.Controls.Add(empty);
				l.Controls.Add(childBtnLabel);
				l.Controls.Add(topChk);
				l.Controls.Add(text);

				Label l2 = e.Row.FindControl("parentType") as Label;
				l2.Text = p.parentType;
				if (isCancelExisting.Checked)
				{
					if (existing)
					{
						existingLbl.Text = "* A submission for this page(s) and language combination(s) already exists, creating a new one will cancel the ongoing work. Uncheck the page(s) or language(s) to remove them from the current submission.";
					}
				}
				else
				{
					existingLbl.Text = "";
				}
			}
		}

		/// <summary>
		/// Walks the content tree depth-first below parent, in the given language, and returns the
		/// items in display order. Children whose source or every target has expired are left out
		/// together with their whole subtree; a failing child is logged and skipped.
		/// </summary>
		private List<TalbeRioJobItemWithData> getSubPagesWithLanguage(TalbeRioJobItemWithData parent, String language, int indent, ref WizardData data)
		{
			List<TalbeRioJobItemWithData> result = new List<TalbeRioJobItemWithData>();

			IEnumerable<IContent> childrenIcs = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<IContent>(ContentReference.Parse(parent.pageLink), new LanguageSelector(language));
			foreach (IContent child in childrenIcs)
			{
				try
				{
					IContent ic = Manager.getContentVersion(child.ContentLink, data.selectedSourceLanguage);
					TalbeRioJobItemWithData childitem = createItem(ic.ContentLink, null, ic.Name, indent, parent, Guid.Parse(sessionId), true, data);
					// Callers pass the selected source language, so this check equals the
					// expired-source check used elsewhere.
					if (!childitem.expiredLanguages.Contains(language)
						&& childitem.expiredLanguages.Count < data.selectedTargetLanguages.Count)
					{
						result.Add(childitem);
						data._processedItems.Add(ic.ContentLink.ToString());
						data._processedItems.Add(childitem.baseLink);
						// Each child's own children follow it directly, one indent level deeper.
						result.AddRange(getChildItems(childitem, indent, ref data));
					}
				}
				catch (Exception e)
				{
					Manager.log(Manager.LEVEL_WARN, "Exception in childs lookup", "getSubPagesWithLanguage(" + parent + "," + language + ")", e);
				}
			}
			return result;
		}

		protected void btnSelecttarget_Click(Object sender, EventArgs e)
		{
			int srcCount = lstSource.Items.Count;
			if (srcCount != 0)
			{
				for (int i = 0; i < srcCount; i++)
				{
					ListItem li1 = new ListItem();
					li1.Text = lstSource.Items[i].Text;
					li1.Value = lstSource.Items[i].Value;
					lstTarget.Items.Add(li1);
				}
				lstSource.Items.Clear();
				// After moving all languages the first target is selected.
				lstTarget.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Moves every target back to the offered list, which must be empty of them to avoid
		/// duplicate entries.
		/// </summary>
		protected void btnRemovetarget_Click(Object sender, EventArgs e)
		{
			int TargetCount = lstTarget.Items.Count;
			if (TargetCount != 0)
			{
				for (int i = 0; i < TargetCount; i++)
				{
					ListItem li2 = new ListItem();
					li2.Text = lstTarget.Items[i].Text;
					li2.Value = lstTarget.Items[i].Value;
					lstSource.Items.Add(li2);
				}
				lstTarget.Items.Clear();
			}
		}

		/// <summary>
		/// A new project may offer other directions, so the language lists are rebound without
		/// reloading the content.
		/// </summary>
		protected void projectChanged(Object sender, EventArgs arg1)
		{
			this.bindLanguages(false);
		}

		/// <summary>
		/// The content version is reloaded for the new language before rebinding, and any collected
		/// data is cleared.
		/// </summary>
		protected void sourceContentChanged(Object sender, EventArgs arg1)
		{
			updateIContent(lstSourceContent.SelectedValue);
			this.bindLanguages(false);
			WizardData data = getWizardData();
			data.cleanUp();
			updateWizardData(data);
		}

		protected void sourceLangChanged(Object sender, EventArgs arg1)
		{
			this.bindLanguages(false);
			WizardData data = getWizardData();
			data.cleanUp();
			updateWizardData(data);
		}

		/// <summary>
		/// Selected entries are copied to a temporary list first, because removing from lstTarget
		/// while enumerating it throws.
		/// </summary>
		protected void btnRemovesingletarget_Click(Object sender, EventArgs e)
		{
			ListBox tempTarget = new ListBox();
			foreach (ListItem li in this.lstTarget.Items)
			{
				if (li.Selected == true)
				{
					this.lstSource.Items.Add(li);
					tempTarget.Items.Add(li);
				}
			}
			foreach (ListItem li in tempTarget.Items)
			{
				this.lstTarget.Items.Remove(li);
			}
			//re-select first item to prevent user confusion
			if (this.lstTarget.Items.Count > 0)
			{
				this.lstTarget.SelectedIndex = 0;
			}

		}

		/// <summary>
		/// Same two-pass move as above, in the other direction.
		/// </summary>
		protected void btnSelectsingletarget_Click(Object sender, EventArgs e)
		{
			ListBox tempSource = new ListBox();
			foreach (ListItem li in this.lstSource.Items)
			{
				if (li.Selected == true)
				{
					this.lstTarget.Items.Add(li);
					tempSource.Items.Add(li);
				}
			}
			foreach (ListItem li in tempSource.Items)
			{
				this.lstSource.Items.Remove(li);
			}
		}

		/// <summary>
		/// Changing an include option clears collected data, so the next pass starts empty.
		/// </summary>
		protected void includeChildren_changed(Object sender, EventArgs e)
		{
			WizardData data = getWizardData();
			data.cleanUp();
			updateWizardData(data);
		}

		protected void includeBlocks_changed(Object sender, EventArgs e)
		{
			WizardData data = getWizardData();
			data.cleanUp();
			updateWizardData(data);
		}

		/////////////////////////////////////////  Content bindings/////////////////////////
		public IContent GetIContent(ref WizardData wdata)
		{
			// Returns the cached content when contentReference is set; otherwise it loads the item
			// from selectedId, caches its link and, once per wizard, fills the source content list
			// and availableLanguages3.
			IContentRepository ls = ServiceLocator.Current.GetInstance<IContentRepository>();
			if (wdata.contentReference != null)
			{
				return (ls.Get<IContent>(ContentReference.Parse(wdata.contentReference)));
			}

			IContent ic = ls.Get<IContent>(ContentReference.Parse(wdata.selectedId));
			if (ic == null)
			{
				Manager.log(Manager.LEVEL_DEBUG, "pd is null", "GetIContent");
				return null;
			}
			
			//save refernce so it is easy to send to other methods
			wdata.contentReference = ic.ContentLink.ToString();

			//available Source languages, version may change if language available with different version
			if (wdata.availableLanguages3 == null || wdata.availableLanguages3.Count == 0)
			{
				wdata.availableLanguages3 = new List<string>();
				this.lstSourceContent.Items.Clear();

				// Each configured source language is tried; a language without a version throws,
				// is skipped silently, and so is neither listed nor available.
				foreach (LangMap map in Manager.getSourceLanguages())
				{
					try
					{
						IContent v = Manager.getContentVersion(ic.ContentLink, map.EPiLanguageLocale);
						// Entries read "Name, link (locale)" with the locale as value, which
						// bindLanguages later matches against the project's directions.
						this.lstSourceContent.Items.Add(new ListItem(v.Name + ", " + v.ContentLink + " (" + map.EPiLanguageLocale + ")", map.EPiLanguageLocale));

						if (v != null)
						{
							wdata.availableLanguages3.Add(map.EPiLanguageLocale);
						}
					}
					catch (Exception)
					{
					}
				}
			}
	
			if (ic != null) {
				this.Page.Title = "Translation wizard - " + ic.Name + "(" + ic.ContentLink + ")";
			}

			return ic;
		}

		public void updateIContent(string epiLocale)
		{
			// Picks which version of the selected content to use for a locale and caches its link
			// in contentReference, which GetIContent then returns.
			WizardData wdata = getWizardData();
			
			IContent ic = null;
			IContentRepository db = ServiceLocator.Current.GetInstance<EPiServer.IContentRepository>();
			
			try
			{
				ic = db.Get<IContent>(ContentReference.Parse(wdata.selectedId));
			}
			catch (Exception e)
			{
				Manager.log(Manager.LEVEL_ERROR, "not a BlockData. " + e.Message, "GetIContent");
				return;
			}
			
			String latest = null; 
			String draft = null;

			IContentVersionRepository cvs = ServiceLocator.Current.GetInstance<EPiServer.Core.IContentVersionRepository>();			
			// Versions are scanned in list order: a published version is remembered, and if a
			// version equals the current content link it is taken at once. Example: versions 45_5
			// published and 45_6 draft, current link 45_9, gives 45_5; with no published version,
			// the last version listed, 45_6, is used.
			var versions = cvs.List(ic.ContentLink.ToReferenceWithoutVersion(), epiLocale);
			foreach (var v in versions)
			{
				if (v != null)
				{
					if (v.Status.Equals(VersionStatus.Published))
					{
						draft = v.ContentLink.ToString();
					}
					
					latest = v.ContentLink.ToString();
					if (ic.ContentLink.ToString().Equals(latest))
					{
						draft = latest;
						break;
					}
				}
			}

			if (draft != null)
			{
				ic = db.Get<IContent>(ContentReference.Parse(draft));
			}
			else
			{
				ic = db.Get<IContent>(ContentReference.Parse(latest));
			}

			//save refernce so it is easy to send to other methods
			wdata.contentReference = ic.ContentLink.ToString();
			if (ic != null)
			{
				this.Page.Title = "Translation wizard - " + ic.Name + "(" + ic.ContentLink + ")";
			}
			updateWizardData(wdata);
		}

		/////////////////////////////////////////////   setup /////////////////////////
		protected void calDate_SelectionChanged(object sender, System.EventArgs e)
		{
			// Writes the same M/d/yyyy format that createSubmission2 parses.
			txtDate.Text = calDate.SelectedDate.ToString("M/d/yyyy");
		}

		public void KeepCalendarVisible(Object sender, MonthChangedEventArgs e)
		{
			// Registers a startup call to popupCalendar, so after changing the month the calendar
			// popup is shown again on the reloaded page.
			ClientScript.RegisterStartupScript(GetType(), "myScript", "<script language=JavaScript>popupCalendar();</script>");
		}

		protected void DayRender(object sender, DayRenderEventArgs e)
		{

			// Days before today are greyed out and cannot be chosen; today itself stays
			// selectable.
			if (e.Day.Date < DateTime.Now.Date)
			{
				e.Day.IsSelectable = false;
				e.Cell.ForeColor = Color.Gray;
			}
		}

		protected String GetRowColor()
		{

			// Alternates per call within one request: the first call returns "#ECEFF3", the second
			// "#FFF", and so on.
			if (counter++ % 2 == 0)
			{
				return "#ECEFF3";
			}
			else
			{
				return "#FFF";
			}

		}
	}
	
}
