/*
 * Builds the view model for the translation configuration page. The parameterless constructor
 * loads the stored configuration, settings and language mapping through Manager and deletes
 * incomplete mapping rows. It then fills the drop-down lists in a fixed order: cleanup statuses,
 * projects, default sources, mapping targets and content types. setMappingTargets reads the
 * pdprojects list that setProjects fills, so it must run after it. Each step has its own
 * try/catch, so a failing step only logs and leaves its own lists unset while the rest still load.
 * The other constructors run the parameterless one first and then set the page and messages.
 */
using EPiServer.ServiceLocation;
using TalbeRio.Connect;
using TalbeRio.Connect.Model;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.ui;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.uidata
{
    public partial class UIConfig
    {
        /// <summary>
        /// Static and mutable, so every instance shares this one list of the two setting keys, and
        /// any change to it is seen by all of them.
        /// </summary>
        public static List<string> boolSettings = new List<string>(new string[] {
            Constants.GLSETTING_USERAGENT_AS_IDENTIFIER,
            Constants.GLSETTING_HANDLE_PUBLISHED
        });

        public GLConfiguration config { get; set; }

        public UISettings settings { get; set; }

        /// <summary>
        /// Set to an empty list at the start of setProjects and filled from the remote client. It
        /// stays null only if setProjects is never reached.
        /// </summary>
        public List<Project> pdprojects { get; set; }

        public string pdProjectsJson { get; set; }

        public SelectList projects { get; set; }

        public SelectList submissionCleanupStatuses { get; set; }

        public SelectList lstDefSource { get; set; }

        public SelectList autoDefTarget { get; set; }

        public List<LangMap> languageMapping { get; set; }

        public SelectList mappingSources { get; set; }

        public SelectList mappingTargets { get; set; }

        public SelectList pageTypesList { get; set; }

        public SelectList ntSource { get; set; }

        public SelectList ntContents { get; set; }

        public string pagePropsListJson { get; set; }

        public List<PageProperty> pagePropsList { get; set; }

        public int page { get; set; }

        public bool commerceInstalled { get; set; }

        public string error { get; set; }

        public string success { get; set; }

        /// <summary>
        /// Set to true when no client is available, the project call fails or returns null, or the
        /// project list ends up empty.
        /// </summary>
        public bool noConnection { get; set; }

        public UIChange change { get; set; }

        public List<LogMessage> lastLogMessages { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor, so all loading is done before page replaces its
        /// default of 1.
        /// </summary>
        public UIConfig(int page): this()
        {
            this.page = page;
        }

        /// <summary>
        /// The chained constructor runs first, so these values overwrite whatever the loading steps
        /// left in page, success and error.
        /// </summary>
        public UIConfig(int page, string success, string error): this()
        {
            this.page = page;
            this.success = success;
            this.error = error;
        }

        public UIConfig()
        {
            page = 1;
            config = Manager.getConfiguration();
            settings = new UISettings(Manager.getGLSettings());
            commerceInstalled = Manager.isCommerceInstalled();
            languageMapping = Manager.getLanguageMapping();
            // Entries with a blank EPiServer locale or a blank remote locale are deleted from the
            // store. Only mappings with both sides filled survive.
            if (languageMapping != null)
            {
                foreach (LangMap langMap in languageMapping)
                {
                    if (string.IsNullOrWhiteSpace(langMap.EPiLanguageLocale) || string.IsNullOrWhiteSpace(langMap.PDLanguageLocale))
                    {
                        Manager.deleteFromLanguageMap(langMap.Id);
                    }
                }
            }
            // Reloaded so the list no longer holds the rows just deleted.
            languageMapping = Manager.getLanguageMapping();
            // Offers only languages that are not already configured, with Locale as the value and
            // Name as the text.
            mappingSources = new SelectList(Manager.removeConfiguredLanguages(EPLangUtil.GetLanaguagesWithLocale()), "Locale", "Name");
            try
            {
                setCleanupStatuses();
            } catch (Exception e)
            {
                Manager.log(Common.Level.Error, "Config Error: error setting cleanupstatuses", "UIConfig", e);
            }
            try
            {
                setProjects();
            } catch (Exception e)
            {
                Manager.log(Common.Level.Error, "Config Error: error setting projects", "UIConfig", e);
            }
            try
            {
                setDefaultSources();
            } catch (Exception e)
            {
                Manager.log(Common.Level.Error, "Config Error: error setting sources", "UIConfig", e);
            }
            // Runs after setProjects because it builds its list from pdprojects.
            try
            {
                setMappingTargets();
            } catch (Exception e)
            {
                Manager.log(Common.Level.Error, "Config Error: error setting mappingTargets", "UIConfig", e);
            }
            try
            {
                // Ensures setPageTypes gets a list, so its Contains checks cannot hit null.
                if (settings.nonTransContents == null)
                {
                    settings.nonTransContents = new List<string>();
                }
                setPageTypes(settings.nonTransContents);
            } catch (Exception e)
            {
                Manager.log(Common.Level.Error, "Config Error: error setting pageTypes", "UIConfig", e);
            }
            try
            {
                lastLogMessages = Manager.getLastLogMessages();
            } catch (Exception e)
            {
                Manager.log(Common.Level.Error, "Config Error: error setting logmessages", "UIConfig", e);
            }

            Manager.log("conf8");
        }

        /// <summary>
        /// Collects every source and target locale from the projects' language directions. It keeps
        /// the remote language entries whose locale is in that set, then adds a bare entry for each
        /// locale the remote list lacks. For example, directions en-US→de-DE and en-US→fr-FR give
        /// three locales. If the remote list has only en-US and de-DE, the count check 3 &gt; 2
        /// adds fr-FR. If pdprojects is null, mappingTargets stays null.
        /// </summary>
        private void setMappingTargets()
        {

            if (pdprojects != null)
            {
                LangPair[] langListPD = Manager.getLanguagesList();
                HashSet<String> allowedLocales = new HashSet<String>(); 
                foreach (Project pdproject in pdprojects)
                {
                    foreach (LanguageDirection languageDir in pdproject.languageDirections)
                    {
                        allowedLocales.Add(languageDir.sourceLanguage);
                        allowedLocales.Add(languageDir.targetLanguage);
                    }
                }
                // Entries with a null Locale are dropped here before the set lookup.
                List<LangPair> availableLanguages = langListPD.Where(l => l.Locale != null && allowedLocales.Contains(l.Locale)).ToList();
                try
                {
                    // The back-fill runs only when more locales were collected than matched. Equal
                    // counts skip it.
                    if (allowedLocales.Count() > availableLanguages.Count) 
                    {
                        Manager.log(Level.Info, "LanguageDirections contains " + allowedLocales.Count() + " locales but only " + langListPD.Length + " configured", "BindLangs()");

                        LangPair[] langListPD1 = Manager.getLanguagesList();


                        foreach (String locale in allowedLocales)
                        {

                            // An entry with a null Locale throws here. The catch below then logs
                            // it and keeps whatever entries were added before the throw.
                            LangPair pairs = langListPD1.Where(l => l.Locale.Equals(locale)).FirstOrDefault();

                            if (pairs == null)
                            {
                                // A placeholder pair built only from the locale, so the locale can
                                // still be picked even without a remote entry.
                                availableLanguages.Add(new LangPair("", locale, locale));
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    Manager.log(Level.Warning, "Exception adding missing LanguageDirection locale from list:" + string.Join(",", allowedLocales.ToArray()), "BindLangs", e);
                }

                mappingTargets = new SelectList(availableLanguages, "Locale", "Name");
            }
        }


        /// <summary>
        /// Uses reflection to read every public field of Constants whose name starts with GLSETTING
        /// and returns the field values as strings. A null value becomes an empty string.
        /// </summary>
        private List<string> CollectSettingNames()
        {
            List<string> list = new List<string>();
            Type typeFromHandle = typeof(Constants);
            Constants constants = new Constants();
            foreach (System.Reflection.FieldInfo fieldInfo in typeFromHandle.GetFields())
            {
                if (fieldInfo.Name.StartsWith("GLSETTING"))
                {
                    list.Add(fieldInfo.GetValue(constants)?.ToString()??"");
                }
            }
            return list;
        }

        /// <summary>
        /// Replaces pdprojects with an empty list first, so it is never null afterwards. If Manager
        /// returns no client, no remote call is made and the count check below marks the connection
        /// as missing.
        /// </summary>
        private void setProjects()
        {
            pdprojects = new List<Project>();
            try
            {
                GLExchange pdclient = Manager.getPDWSClient();
                if (pdclient != null)
                {
                    try
                    {
                        Project[] projects = pdclient.getProjects();
                        if (projects != null)
                        {
                            // Each project is wrapped as a GLProject, and the whole list is saved
                            // as JSON under the projects setting. The stored copy is refreshed on
                            // every successful load.
                            pdprojects = projects.ToList();
                            List<GLProject> glprojects = new List<GLProject>();
                            foreach (Project p in pdprojects)
                            {
                                GLProject glp = new GLProject(p);
                                glprojects.Add(glp);
                            }
                            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PROJECTS, JsonConvert.SerializeObject(glprojects));
                            noConnection = false;
                        }
                        else
                        {
                            noConnection = true;
                        }
                    }
                    catch (Exception e)
                    {
                        Manager.log(Common.Level.Error, "Exception getting projects", "BindValues()", e);
                        noConnection = true;
                    }
                }
            }
            catch (Exception e)
            {
                Manager.log(Common.Level.Error, "error getting pdclient", "UIConfig()", e);
                noConnection = true;
            }
            // An empty project array also counts as no connection and overrides the false set
            // above.
            if (pdprojects.Count <= 0)
            {
                noConnection = true;
            }
            // Projects are keyed by ticket and display their name.
            projects = new SelectList(pdprojects, "ticket", "name");
        }

        /// <summary>
        /// Lists twelve TranslationStatus values in the order shown. Each entry uses the enum name
        /// as both its text and its value.
        /// </summary>
        private void setCleanupStatuses()
        {
            List<ListItem> cleanupStatuses = new List<ListItem>();
            cleanupStatuses.Add(new ListItem(TranslationStatus.Created.ToString(), TranslationStatus.Created.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.WaitingToSend.ToString(), TranslationStatus.WaitingToSend.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.Sent.ToString(), TranslationStatus.Sent.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.ReadyForImport.ToString(), TranslationStatus.ReadyForImport.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.Imported.ToString(), TranslationStatus.Imported.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.Published.ToString(), TranslationStatus.Published.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.ToCancel.ToString(), TranslationStatus.ToCancel.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.Cancelled.ToString(), TranslationStatus.Cancelled.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.Archived.ToString(), TranslationStatus.Archived.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.Error.ToString(), TranslationStatus.Error.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.ExportError.ToString(), TranslationStatus.ExportError.ToString()));
            cleanupStatuses.Add(new ListItem(TranslationStatus.ImportError.ToString(), TranslationStatus.ImportError.ToString()));
            submissionCleanupStatuses = new SelectList(cleanupStatuses, "Value", "Text");
        }

        /// <summary>
        /// Both lists use EPiLanguageLocale as the value and EPiLanguage as the text.
        /// </summary>
        private void setDefaultSources()
        {
            List<LangMap> sources = Manager.getSourceLanguages();
            lstDefSource = new SelectList(sources, "EPiLanguageLocale", "EPiLanguage");
            autoDefTarget = new SelectList(Manager.getTargetLanguages(), "EPiLanguageLocale", "EPiLanguage");
        }

        /// <summary>
        /// Builds three lists. pageTypesList holds every content type that has properties, and its
        /// property definitions also go into pagePropsList and its JSON form. ntContents holds the
        /// types whose IDs are stored in the NT contents setting. ntSource holds the remaining
        /// types, each flagged as checked when ntSelectedTypes contains its ID.
        /// </summary>
        private void setPageTypes(List<String> ntSelectedTypes)
        {
            if (ntSelectedTypes == null)
            {
                ntSelectedTypes = new List<string>();
            }
            List<PageProperty> configpageprops = Manager.getConfiguredPageProperties();
            pagePropsList = new List<PageProperty>();

            EPiServer.DataAbstraction.IContentTypeRepository ctRepo = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<EPiServer.DataAbstraction.IContentTypeRepository>();

            List<ListItem> pageTypessource = new List<ListItem>();
            IEnumerable<EPiServer.DataAbstraction.ContentType> contentTypes = ctRepo.List();
            // A blank entry is added first. The empty string sorts ahead of every name, so after
            // ordering it still leads the list.
            pageTypessource.Add(new ListItem("", ""));
            foreach (EPiServer.DataAbstraction.ContentType ctype in contentTypes)
            {
                if ((ctype.PropertyDefinitions != null) && ctype.PropertyDefinitions.Count > 0)
                {
                    // The display text is the type name with the group in brackets when a group
                    // exists, for example "Article [News]". The value is the numeric ID as a
                    // string.
                    pageTypessource.Add(new ListItem(ctype.Name + (string.IsNullOrWhiteSpace(ctype.GroupName) ? "" : " [" + ctype.GroupName + "]"), ctype.ID + ""));
                    pagePropsList.AddRange(Manager.getContentTypeProperties(ctype, configpageprops));
                }
            }
            pageTypessource = pageTypessource.OrderBy(p => p.Text).ToList();
            pageTypesList = new SelectList(pageTypessource, "Value", "Text");
            pagePropsListJson = JsonConvert.SerializeObject(pagePropsList);


            string tmpThatPageSetting = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS); ;
            List<ListItem> thatPageSource = new List<ListItem>();
            if (tmpThatPageSetting != null)
            {
                // The setting is a comma-separated list of IDs, and empty pieces are dropped. For
                // "12, 7,,12" the pieces are "12", " 7" and "12". Duplicates stay, and the stored
                // value keeps the untrimmed text " 7".
                string[] tmpTypes = tmpThatPageSetting.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string ts in tmpTypes)
                {
                    foreach (EPiServer.DataAbstraction.ContentType ctype in contentTypes)
                    {
                        // A piece that is not a number makes int.Parse throw. That leaves
                        // ntContents and ntSource unset, and the constructor's catch logs the
                        // error.
                        if (ctype.ID == (int.Parse(ts.Trim())))
                        {
                            thatPageSource.Add(new ListItem(ctype.Name + (string.IsNullOrWhiteSpace(ctype.GroupName) ? "" : " [" + ctype.GroupName + "]"), ts));
                            break;
                        }
                    }
                }
            }
            if (thatPageSource != null && thatPageSource.Count > 0)
            {
                thatPageSource = thatPageSource.OrderBy(p => p.Text).ToList();
            }
            else
            {
                thatPageSource = new List<ListItem>();
            }
            
            ntContents = new SelectList(thatPageSource, "Value", "Text");

            List<ListItemExt> thisPageSource = new List<ListItemExt>();
            foreach (EPiServer.DataAbstraction.ContentType ctype in contentTypes)
            {
                ListItemExt li = new ListItemExt(ctype.Name + (string.IsNullOrWhiteSpace(ctype.GroupName) ? "" : " [" + ctype.GroupName + "]"), ctype.ID + "", ntSelectedTypes.Contains(ctype.ID + ""));
                // Whether an item is skipped here depends on how ListItemExt and ListItem define
                // equality with each other.
                if (!thatPageSource.Contains(li))
                {
                    thisPageSource.Add(li);
                }
            }
            if (thisPageSource != null && thisPageSource.Count > 0)
            {
                thisPageSource = thisPageSource.OrderBy(p => p.Text).ToList();
            }
            else
            {
                thisPageSource = new List<ListItemExt>();
            }
            
            ntSource = new SelectList(thisPageSource, "Value", "Text", "Checked");
        }
    }
}
