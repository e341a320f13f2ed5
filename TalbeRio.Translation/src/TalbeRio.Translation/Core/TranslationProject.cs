/*
 * Defines the editable translation job as a block content type allowed under TranslationRoot. Its
 * properties hold the content to translate, locales, due date and selection rules, grouped into
 * Content, Languages and Configuration tabs. When a new job is created, SetDefaultValues fills
 * these properties from the stored settings list, the configuration object, the project repository
 * and the source-language mappings. FindSetting and FindBoolSetting do the key lookups. The static
 * GetDefaultDueDate turns a due-date setting, either an absolute date or a relative offset, into a
 * DateTime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using EPiServer.Globalization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Web;
using EPiServer.Web.Routing;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Repositories;
using TalbeRio.Translation.ui;
using Newtonsoft.Json;
using ContentReference = EPiServer.Core.ContentReference;
using StringComparison = System.StringComparison;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// TranslationProject
    /// </summary>
    [AdministrationSettings(GroupName = "TalbeRio", Order = 1000, Visible = true)]
    [ContentType(DisplayName = "Translation Job", Description = "Translation job for TalbeRio Translations addon", GUID = "3E6ABB44-5511-43B0-83B8-4C3208A97A6E")]
    [AvailableContentTypes(IncludeOn = new[] { typeof(TranslationRoot) })]
    public class TranslationProject : BlockData
    {
        #region content properties

        // Content items chosen for the job, stored as a ContentArea; TranslationProjectSerialized
        // flattens it to content link strings.
        [DisallowContentAreaDuplicates]
        [Editable(true)]
        [Display(
          Name = "Reference List",
          Description = "",
          GroupName = "Content",
          Order = 110)]
        public virtual ContentArea ReferenceList { get; set; }

        // Stored as a plain string and edited through the
        // "gl-translations/component/ReferencesEditor" client module instead of a standard editor.
        [DisallowContentAreaDuplicates]
        [Editable(true)]
        [Display(
          Name = "Custom References",
          Description = "",
          GroupName = "Content",
          Order = 120)]
        [ClientEditor(ClientEditingClass = "gl-translations/component/ReferencesEditor")]
        public virtual string CustomReferences { get; set; }

        // Locale block whose ProjectTicket, CustomAttributes and SourceLocale are seeded in
        // SetDefaultValues.
        [Editable(true)]
        [Display(Name = "", Description = "", GroupName = "Languages", Order = 210)]
        public virtual LocaleBlock Locale { get; set; }

        [Editable(true)]
        [Display(Name = "Due Date", Description = "", GroupName = "Languages", Order = 230)]
        public virtual DateTime DueDate { get; set; }

        [Editable(true)]
        [Display(Name = "Instructions", Description = "", GroupName = "Languages", Order = 240)]
        [UIHint(UIHint.Textarea)]
        public virtual string Instructions { get; set; }

        [Editable(true)]
        [Display(
          Name = "Include Child Items",
          Description = "Select this box if you want to include the child items of the content you have selected.",
          GroupName = "Configuration",
          Order = 310)]
        public virtual bool IncludeChildItems { get; set; }

        [Editable(true)]
        [Display(
          Name = "Exclude Children of Expired Content",
          Description = "Select this box if you want to exclude childs of expired content.",
          GroupName = "Configuration",
          Order = 315)]
        public virtual bool ExcludeExpiredChilds { get; set; }

        [Editable(true)]
        [Display(
          Name = "Include Referenced Content",
          Description = "Select this box if you want to include the items referenced in the content you have selected.",
          GroupName = "Configuration",
          Order = 320)]
        public virtual bool IncludeReferencedContent { get; set; }

        [Editable(true)]
        [Display(
          Name = "Exclude References of Expired Content",
          Description = "Select this box if you want to exclude items referenced by expired content.",
          GroupName = "Configuration",
          Order = 323)]
        public virtual bool ExcludeExpiredReferences { get; set; }

        [Editable(true)]
        [Display(
          Name = "Referenced Content Types",
          Description = "Select checkboxes if you want to include the items types referenced in the content you have selected.",
          GroupName = "Configuration",
          Order = 326)]
        public virtual ReferencedContent RefContentTypes { get; set; }

        // Defaults to 3 when the depth setting is missing or not an integer.
        [Editable(true)]
        [Display(
          Name = "Reference Depth",
          Description = "",
          GroupName = "Configuration",
          Order = 330)]
        public virtual int ReferenceDepth { get; set; }

        // ScaffoldColumn(false) keeps this out of the generated edit form.
        [Editable(true)]
        [Display(
          Name = "Include Product Variations",
          Description = "Select this box if you want to include the product variations of the catalog items you have selected.",
          GroupName = "Configuration",
          Order = 350)]
        [ScaffoldColumn(false)]
        [CommerceOnly]
        public virtual bool IncludeProductVariations { get; set; }

        [Editable(true)]
        [Display(
          Name = "Select Expired Source",
          Description = "Select this box if you want content that has been marked as expired in source branch to be selected in wizarrd, otherwise it will be automatically deselected.",
          GroupName = "Configuration",
          Order = 355)]
        public virtual bool IncludeExpiredSource { get; set; }

        [Editable(true)]
        [Display(
          Name = "Select Expired Target",
          Description = "Select this box if you want content that has been marked as expired in target branch to be selected in wizard, otherwise it will be automatically deselected.",
          GroupName = "Configuration",
          Order = 360)]
        public virtual bool IncludeExpiredTarget { get; set; }

        [Editable(true)]
        [Display(
          Name = "Select Unchanged Content",
          Description = "Select this box if you want content that has not been updated since the last translation job to be selected in wizard, otherwise it will be automatically deselected.",
          GroupName = "Configuration",
          Order = 365)]
        public virtual bool IncludeUnchangedContent { get; set; }

        [Editable(true)]
        [Display(
          Name = "Select Duplicate Request",
          Description = "Select this box if you want content that is included in an active translation job to be selected in wizard, otherwise it will be automatically deselected.",
          GroupName = "Configuration",
          Order = 370)]
        public virtual bool IncludeDuplicateRequest { get; set; }

        // Holds an enum member name as a string; choices come from
        // PostTranslationActionSelectionFactory.
        [Editable(true)]
        [Display(
          Name = "Post Translation Action",
          Description = "",
          GroupName = "Configuration",
          Order = 380)]
        [SelectOneAttribute(SelectionFactoryType = typeof(PostTranslationActionSelectionFactory))]
        public virtual string PostTranslationAction { get; set; }

        // Not shown in the edit form and not seeded by SetDefaultValues; it is copied as-is by
        // TranslationProjectSerialized.
        [ScaffoldColumn(false)]
        public virtual string ExcludeItems { get; set; }

        #endregion

        #region method overrides

        /// <summary>
        /// Sets the default values.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        public override void SetDefaultValues(ContentType contentType)
        {
            // The base defaults are applied first, so every assignment below overrides them.
            base.SetDefaultValues(contentType);

            // The settings list is fetched once and reused for every lookup below.
            var settings = Manager.getGLSettings();

            // When the due-date setting is absent, null is passed, and GetDefaultDueDate falls
            // back to one day from now.
            DueDate = GetDefaultDueDate(settings.FirstOrDefault(s => 
                s.name.Equals(Common.Constants.GLSETTING_DUE_DATE))?.value);

            IncludeChildItems = FindBoolSetting(settings, Common.Constants.GLSETTING_INCL_CHILD, false);

            // FindSetting returns an empty string for a missing key, so IncludeReferencedContent
            // becomes false both when the setting is absent and when it is blank.
            string referenceTypes = FindSetting(settings, Common.Constants.GLSETTING_INCL_REF_TYPES);
            IncludeReferencedContent = !string.IsNullOrWhiteSpace(referenceTypes);
            RefContentTypes.ReferenceTypes = referenceTypes;

            IncludeProductVariations = FindBoolSetting(settings, Common.Constants.GLSETTING_INCL_PROD_VARS, false);
            IncludeExpiredSource = 
                FindBoolSetting(settings, Common.Constants.GLSETTING_INCL_EXPIRED_SOURCE, false);
            IncludeExpiredTarget =
                FindBoolSetting(settings, Common.Constants.GLSETTING_INCL_EXPIRED_TARGET, false);
            IncludeUnchangedContent =
                FindBoolSetting(settings, Common.Constants.GLSETTING_INCL_UNCHANGED, false);
            IncludeDuplicateRequest =
                FindBoolSetting(settings, Common.Constants.GLSETTING_NOT_CANCEL_IF_RESEND, false);

            // Unlike the options above, the two exclusion flags default to true when their setting
            // is absent.
            ExcludeExpiredChilds =
                FindBoolSetting(settings, Common.Constants.GLSETTING_EXCL_EXP_CHILD, true);
            ExcludeExpiredReferences =
                FindBoolSetting(settings, Common.Constants.GLSETTING_EXCL_EXP_REFS, true);

            int refDepth = 3;
            // A missing setting gives an empty string, which fails TryParse and keeps the depth at
            // 3. A value such as "5" gives 5.
            if (!Int32.TryParse(FindSetting(settings, Constants.GLSETTING_DEPTH_OF_REF), out refDepth)) refDepth = 3;
            ReferenceDepth = refDepth; 

            var postTranslationAction = FindSetting(settings, Constants.GLSETTING_POSTTRANSLATIONACTION);
            // The name check is case sensitive. For example, "none" does not match an enum name
            // and falls back to NONE, just as an empty value does.
            if (string.IsNullOrEmpty(postTranslationAction) ||
                !Enum.GetNames(typeof(PostTranslationAction)).Contains(postTranslationAction))
            {
                PostTranslationAction = Common.PostTranslationAction.NONE.ToString();
            }
            else
            {
                PostTranslationAction = postTranslationAction;
            }
                        
            GLConfiguration glConfiguration = Manager.getConfiguration();
            
            var repo = ServiceLocator.Current.GetInstance<ITalbeRioProjectRepository>();
            IEnumerable<GLProject> allProjects = repo.GetProjects();
            // Project choice order: a sole project wins. Otherwise the project whose Ticket equals
            // the configured cmsProject wins, otherwise the first project. With no projects,
            // ProjectTicket and CustomAttributes are left untouched.
            if (allProjects.Count() == 1)
            {
                Locale.ProjectTicket = JsonConvert.SerializeObject(allProjects.First());
                Locale.CustomAttributes = JsonConvert.SerializeObject(allProjects.First().CustomAttributes);
            }
            else if (!String.IsNullOrEmpty(glConfiguration.cmsProject) && allProjects.Any(p => p.Ticket == glConfiguration.cmsProject))
            {
                Locale.ProjectTicket = JsonConvert.SerializeObject(allProjects.First(p => p.Ticket == glConfiguration.cmsProject));
                Locale.CustomAttributes = JsonConvert.SerializeObject(allProjects.First(p => p.Ticket == glConfiguration.cmsProject).CustomAttributes);
            }
            else if (allProjects.Any())
            {
                Locale.ProjectTicket = JsonConvert.SerializeObject(allProjects.First());
                Locale.CustomAttributes = JsonConvert.SerializeObject(allProjects.First().CustomAttributes);
            }

           // When this setting is "true" or "1", ignoring case, the editor's preferred content
           // language becomes the source and takes priority over the configured defaultSource.
           string localeDefault = Manager.getGLSettingValue(Common.Constants.GLSETTING_JOB_LOCALE_AS_DEFAULT);
           List<LangMap> allSourcelanguages = Manager.getSourceLanguages();

            

            if (localeDefault != null && (localeDefault.Equals("true", StringComparison.CurrentCultureIgnoreCase) ||
                                          localeDefault.Equals("1",StringComparison.CurrentCultureIgnoreCase)))
            {
                LangMap mapping = allSourcelanguages
                   .Where(s => s.EPiLanguageLocale.Equals(ContentLanguage.PreferredCulture.Name)).FirstOrDefault();

                // SourceLocale has the form "cmsLocale:mappedLocale". For example, a preferred
                // culture "sv" mapped to "sv-SE" gives "sv:sv-SE", and with no mapping the culture
                // name is repeated, giving "sv:sv".
                this.Locale.SourceLocale = ContentLanguage.PreferredCulture.Name + ":" + (mapping != null ? mapping.PDLanguageLocale : ContentLanguage.PreferredCulture.Name);
            }
            else if (!String.IsNullOrEmpty(glConfiguration.defaultSource))
            {
                LangMap mapping = allSourcelanguages
                        .Where(s => s.EPiLanguageLocale.Equals(glConfiguration.defaultSource)).FirstOrDefault();

                this.Locale.SourceLocale = glConfiguration.defaultSource + ":" + (mapping != null ? mapping.PDLanguageLocale : glConfiguration.defaultSource);
            }
            else 
            {
                // If the source-language list is null or empty, SourceLocale keeps whatever value
                // it already had.
                if (allSourcelanguages != null && allSourcelanguages.Count > 0) 
                {
                    LangMap mapping = allSourcelanguages.Where(s => s.EPiLanguageLocale.Equals(
                        ContentLanguage.PreferredCulture.Name)).FirstOrDefault(); 
                    if (mapping == null) {
                        // Without a mapping for the preferred culture, the first source language
                        // in the list is used.
                        mapping = allSourcelanguages[0];
                    }
                    this.Locale.SourceLocale = mapping.EPiLanguageLocale + ":" + mapping.PDLanguageLocale;
                }
            }
        }

        #endregion

        #region private methods
        // Returns true only for "1" or "true", ignoring case. Any other stored value, including an
        // empty one, gives false; defaultValue applies only when no setting has the key. When keys
        // repeat, the first match wins.
        private bool FindBoolSetting(
            IEnumerable<GLSetting> settings,
            string key,
            bool defaultValue = false)
        {
            GLSetting setting = settings.FirstOrDefault(s => s.name.Equals(key));
            if (setting != null)
            {
                return "1".Equals(setting.value, StringComparison.CurrentCultureIgnoreCase) ||
                    "true".Equals(setting.value, StringComparison.CurrentCultureIgnoreCase);
            }
            return defaultValue;
        }

        // Returns the value of the first setting whose name matches exactly, or an empty string
        // when the key is absent, so callers can test it with IsNullOrEmpty.
        private string FindSetting(
            IEnumerable<GLSetting> settings,
            string key)
        {
            GLSetting setting = settings.FirstOrDefault(s => s.name.Equals(key));
            if (setting != null)
            {
                return setting.value;
            }
            return string.Empty;
        }

        #endregion

        #region public utility functions 

        // Accepts an absolute date in "M/d/yyyy" form or a relative offset such as "+10d" (days),
        // "+2m" (months) or "+6h" (hours). Anything else, including null or a date in the past,
        // yields now plus one day.
        public static DateTime GetDefaultDueDate(string setting)
        {
            try
            {
                DateTime dt;
                if(DateTime.TryParseExact(setting, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out dt)) 
                {
                    // A date that parses but lies before now is not returned and falls through to
                    // the now-plus-one-day default.
                    if (dt >= DateTime.Now)
                    {
                        return dt;
                    }
                }
                else if (!string.IsNullOrEmpty(setting) && setting.Trim().StartsWith("+"))
                {
                    dt = DateTime.Now;
                    string s = setting.Trim();
                    string unit = s.Substring(s.Length - 1);
                    // The digits between "+" and the final unit letter are parsed. "+d" leaves an
                    // empty number and "+x5d" a non-numeric one; both throw, and the catch below
                    // logs and returns the default.
                    int unitsToAdd = int.Parse(s.Substring(1, s.Length - 2));
                    if (unit.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                    {
                        dt = dt.AddDays(unitsToAdd);
                    }
                    else if (unit.Equals("m", StringComparison.CurrentCultureIgnoreCase))
                    {
                        dt = dt.AddMonths(unitsToAdd);
                    }
                    else if (unit.Equals("h", StringComparison.CurrentCultureIgnoreCase))
                    {
                        dt = dt.AddHours(unitsToAdd);
                    }
                    // An unknown unit letter, as in "+5w", adds nothing and returns the current
                    // time.
                    return dt;
                }
            }
            catch (Exception e)
            {
                Manager.log(3, "Problem setting default DueDate", "GetDefaultDueDate()", e, null);
            }
            return DateTime.Now.AddDays(1);
        }

        #endregion
    }
}
