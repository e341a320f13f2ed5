/*
 * Defines the data shapes that carry translation jobs through the program: in-memory classes for
 * jobs, per-language jobs, job items, page properties and language maps, plus Episerver Dynamic
 * Data Store classes whose attributes map their properties to named store columns. A
 * TranslationJob holds TranslationLanguageJob objects. Each of those keeps a private item list
 * that is reached only through GetItems, SetItems and AddItem, and TranslationJob.AllPages
 * flattens these lists. TranslationXmlItem carries one page with its TranslatableProperty list,
 * and TalbeRioJobItemWithData extends it with language maps and selection flags. Many classes
 * offer an asString method that joins their fields into one semicolon-separated key and value
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.Core;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace TalbeRio.Translation.Common
{

    /// <summary>
    /// ProjectItemData
    /// </summary>
    public class ObsolatedProjectItemData
    {
        /// <summary>
        /// Plain property bag with no store attributes, so it is not mapped to a store by anything
        /// in this class. Its status is an int rather than a TranslationStatus, and its ids are
        /// Guids.
        /// </summary>
        public Guid Id { get; set; }
        public Guid projectItemId { get; set; }
        public string projectLanguage { get; set; }
        public string remoteStatus { get; set; }
        public string remoteId { get; set; }
        public int status { get; set; }
        public string sourceMD5 { get; set; }
        public DateTime sentDate { get; set; }
        public DateTime receivedDate { get; set; }
        public DateTime importDate { get; set; }
        public string subname { get; set; }
        public DateTime cancelDate { get; set; }
        public string pdProjectName { get; set; }
        public string lastModifiedBy { get; set; }
        public string epiVersion { get; set; }
        /// <summary>
        /// Starts as false, so an instance that never sets the flag reads as not auto-published.
        /// </summary>
        public Boolean autoPublishItem { get; set; } = false;
        public string pageType { get; set; }
        public string pageLink { get; set; }
        public string baseLink { get; set; }
        public string parentLink { get; set; }
        public Guid workId { get; set; }
        public string pageName { get; set; }
        public string userAgent { get; set; }

    }
    /// <summary>
    /// TalbeRioJobItem
    /// </summary>
    public class ObsolatedTalbeRioJobItem
    {
        #region Properties



        /// <summary>
        /// Same fields as ObsolatedProjectItemData, except that the item is tied to a LanguageJobId
        /// and a postAction replaces the boolean auto-publish flag.
        /// </summary>
        public Guid Id { get; set; }

        public Guid LanguageJobId { get; set; }

        public string projectLanguage { get; set; }

        public string remoteStatus { get; set; }

        public string remoteId { get; set; }

        public int status { get; set; }

        public string sourceMD5 { get; set; }

        public DateTime sentDate { get; set; }

        public DateTime receivedDate { get; set; }

        public DateTime importDate { get; set; }

        public string subname { get; set; }

        public DateTime cancelDate { get; set; }

        public string pdProjectName { get; set; }

        public string lastModifiedBy { get; set; }

        public string epiVersion { get; set; }

        /// <summary>
        /// This is a public field, not a property, and it starts at NONE. Code that reflects only
        /// over properties will not see it.
        /// </summary>
        public PostTranslationAction postAction = PostTranslationAction.NONE;


        public string pageType { get; set; }

        public string pageLink { get; set; }

        public string baseLink { get; set; }

        public string parentLink { get; set; }

        public Guid workId { get; set; }

        public string pageName { get; set; }

        public string userAgent { get; set; }

        /// <summary>
        /// Builds one line such as "Id=&lt;guid&gt;;pl=12;bl=…;prLang=de;remoteStatus=…". In C#
        /// string concatenation a null field contributes nothing, so unset strings show as empty
        /// values instead of throwing. The keys mix '=' and ':' separators, and postAction, the
        /// dates, pageType and pageName are not included.
        /// </summary>
        public string asString()
        {
            return "Id=" + Id.ToString() + ";pl=" + pageLink
                + ";bl=" + baseLink + ";prl=" + parentLink
                + ";prLang=" + projectLanguage + ";remoteStatus=" + remoteStatus + ";remoteId:" + remoteId
                + ";status:" + status.ToString() + ";md5:" + sourceMD5 + ";subname:" + subname + ";projname:" + pdProjectName
                + ";epiversion:" + epiVersion + ";userAgent:" + userAgent;
        }


        #endregion Properties
    }

    /// <summary>
    /// PageProperty
    /// </summary>
    public class PageProperty
    {
        #region Properties

        /// <summary>
        /// Describes one property of a content type. It holds its id, the owning contentTypeId and
        /// the translatable, prevent and localized flags. stringLength is kept as text, not as a
        /// number.
        /// </summary>
        public Guid Id { get; set; }

        public int propertyId { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public int contentTypeId { get; set; }
        public string displayName { get; set; }
        public Boolean translatable { get; set; }

        public Boolean prevent { get; set; }

        public Boolean localized { get; set; }
        public string stringLength { get; set; }

        public string asString()
        {

            // With propertyId 5, contentTypeId 3, translatable true and stringLength "255", this
            // yields "id:<guid>;propertyId:5contentTypeId:3;translatable:True;stringLength:255".
            // There is no separator between the propertyId value and the contentTypeId key, and
            // bool.ToString gives "True". The name, type, displayName, prevent and localized
            // values are left out.
            return "id:" + Id.ToString() + ";propertyId:" + propertyId.ToString() + "contentTypeId:" + contentTypeId.ToString()
                + ";translatable:" + translatable.ToString() + ";stringLength:" + stringLength;
        }


        #endregion Properties
    }

    /// <summary>
    /// Extends the archived page record with its language map entries and with selection, expiry
    /// and disabled flags.
    /// </summary>
    [Serializable]
    public class TalbeRioJobItemWithData : ArchiveTranslationJobItem
    {
        /// <summary>
        /// Public field that both constructors set to a new empty list, so it is non-null after
        /// construction unless a caller replaces it.
        /// </summary>
        public List<TranslationLanguageMap> langMap;
        public TalbeRioJobItemWithData()
        {
            langMap = new List<TranslationLanguageMap>();
        }
        /// <summary>
        /// Copies thirteen fields from item. Members not listed here keep their defaults:
        /// Properties stays the empty list from the base initializer, while parentContentType,
        /// parentPageLink, PostAction and ProjectLanguage stay null. A null item throws
        /// NullReferenceException at the first access.
        /// </summary>
        public TalbeRioJobItemWithData(ArchiveTranslationJobItem item)
        {

            createdDate = item.createdDate;
            Id = item.Id;
            indent = item.indent;
            langMapId = item.langMapId;
            newpageLink = item.newpageLink;
            pageLink = item.pageLink;
            pageName = item.pageName;
            pageType = item.pageType;
            parentLink = item.parentLink;
            remoteId = item.remoteId;
            remoteStatus = item.remoteStatus;
            status = item.status;
            workId = item.workId;
            langMap = new List<TranslationLanguageMap>();

        }
        /// <summary>
        /// For pageType "ArticlePage", pageLink "42" and pageName "News" this returns
        /// "(ArticlePage,42) News". Null parts become empty text, giving for example "(,42) ".
        /// </summary>
        public string displayName
        {
            get
            {
                try
                {
                    return "(" + pageType + "," + pageLink + ") " + pageName;
                }
                catch (Exception e)
                {

                }
                return "unknown";

            }
        }
        public string parentType { get; set; }
        public string baseLink { get; set; }
        /// <summary>
        /// No constructor sets this, so it is null until assigned and must be created before
        /// anything is added to it.
        /// </summary>
        public HashSet<string> expiredLanguages { get; set; }
        /// <summary>
        /// The three flags default to false on construction and in both constructors.
        /// </summary>
        public Boolean isSelected { get; set; }
        public Boolean isExpired { get; set; }
        public Boolean isDisabled { get; set; }
        public string statusDetail { get; set; }
    }
    /// <summary>
    /// ProjectLanguages
    /// </summary>
    public class ProjectLanguage
    {
        #region Properties

        /// <summary>
        /// Ties one target language to the project identified by projectId.
        /// </summary>
        public Guid Id { get; set; }



        public Guid projectId { get; set; }

        public string targetLanguage { get; set; }




        /// <summary>
        /// For example "id:&lt;guid&gt;;projectId:&lt;guid&gt;;targetLang:fr-FR".
        /// </summary>
        public string asString()
        {

            return "id:" + Id.ToString() + ";projectId:" + projectId.ToString() + ";targetLang:" + targetLanguage;
        }

        #endregion Properties
    }

    #region Translation Job classes

    #region Subclasses

    /// <summary>
    /// Holds one property to translate. Depending on the constructor used, it carries either a
    /// string value or the raw propertyDataObject.
    /// </summary>
    [Serializable]
    public class TranslatableProperty
    {
        /// <summary>
        /// Leaves every member null, including xhtmlFragments and stringLength.
        /// </summary>
        public TranslatableProperty()
        {
        }

        public object propertyDataObject {  get; set; }
        public string name { get; set; } 
        public string value { get; set; }
        public string stringLength { get; set; }

        /// <summary>
        /// None of the constructors fill this list, so it is null until a caller assigns it.
        /// </summary>
        public List<XhtmlFragment> xhtmlFragments { get; set; }

        /// <summary>
        /// stringLength is kept only when it is not blank and not exactly "0". For example, "255"
        /// is stored, while null, "", "  " and "0" all leave it null. " 0" with spaces is not equal
        /// to "0", so it would be stored.
        /// </summary>
        public TranslatableProperty(string name, string value, string stringLength = null)
        {

            this.name = name;
            this.value = value;
            if (!String.IsNullOrWhiteSpace(stringLength))
            {
                if (!stringLength.Equals("0"))
                {
                    this.stringLength = stringLength;
                }

            }
        }

        /// <summary>
        /// Because string is more specific than object, a second argument whose static type is
        /// string selects the overload above. Any other type selects this one and leaves value
        /// null. The stringLength rule is the same as in the string overload.
        /// </summary>
        public TranslatableProperty(string name, object propertyDataObject, string stringLength = null)
        {

            this.name = name;
            this.propertyDataObject = propertyDataObject;
            if (!String.IsNullOrWhiteSpace(stringLength))
            {
                if (!stringLength.Equals("0"))
                {
                    this.stringLength = stringLength;
                }

            }
        }
    }

    /// <summary>
    /// Pairs a text piece with its position so that translated text can be matched back to the
    /// fragment it came from.
    /// </summary>
    public class XhtmlFragment
    {
        // This property stores the index of the DocumentFragment data value  
        // within the XhtmlString list. 
        public int index { get; set; }

        public string value { get; set; }

        /// <summary>
        /// Stores both values as given, without checking the index against any list.
        /// </summary>
        public XhtmlFragment(int index, string value)
        {
            this.index = index;
            this.value = value;
        }
    }

    #endregion Subclasses


    /// <summary>
    /// Represents a translation job that is send to a translation management system (TMS).
    /// </summary>
    public class TranslationJob
    {
        /// <summary>
        /// In-memory form of a job. Its JobLanguages hold the per-language jobs and, through them,
        /// the items.
        /// </summary>
        public Guid Id { get; set; }

        public string JobName { get; set; }

        public Guid workId { get; set; }

        public TranslationStatus Status { get; set; }

        public string remoteId { get; set; }

        public long submissionId { get; set; }

        public DateTime createdDate { get; set; }


        public string SourceLocale { get; set; }

        public int ExcludeUnchanged { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string Instructions { get; set; } = String.Empty;

        public int IncludeExpiredTargets { get; set; }

        public string Creator { get; set; }

        public PostTranslationAction PostAction { get; set; }

        public DateTime DueDate { get; set; }

        public string workflowId { get; set; }

        public string ProjectTicket { get; set; }

        public string pdProjectName { get; set; }

        public string customAttributes { get; set; }
        public string epiProjectJson { get; set; }
        public DateTime lastModifiedDate { get; set; }
        /// <summary>
        /// Starts as an empty list so that AllPages can call Any without a null check. Assigning
        /// null through the setter makes AllPages throw.
        /// </summary>
        public IList<TranslationLanguageJob> JobLanguages { get; set; } = new List<TranslationLanguageJob>();




        /// <summary>
        /// Gets all the translation job items in the translation job.
        /// </summary>
        /// <returns>Translation job items.</returns>
        public List<TranslationJobItem> AllPages()
        {
            // Concatenates the items of each language job in JobLanguages order into a new list.
            // The items themselves are the same objects, not copies. A page that has an item in
            // three language jobs therefore appears three times. With no language jobs, the result
            // is a fresh empty list.
            if (JobLanguages.Any())
            {
                return JobLanguages.SelectMany(x => x.GetItems()).ToList();
            }
            else
            {
                return new List<TranslationJobItem>();

            }
        }

        /// <summary>
        /// ToLongDateString uses the current culture and drops the time of day, so the due and
        /// created parts change with the server culture. An unset DateTime prints as the first day
        /// of year 1.
        /// </summary>
        public string asString()
        {
            return "id:" + Id.ToString() + ";JobName:" + JobName + ";workId:" + workId.ToString()
                + ";status:" + Status.ToString() + ";SourceLocale:" + SourceLocale + ";creator:" + Creator
                + ";postAction:" + PostAction.ToString() + ";ProjectTicket:" + ProjectTicket + ";projname:" + pdProjectName
                + ";iet:" + IncludeExpiredTargets.ToString() + ";sid:" + submissionId.ToString()
                + ";due:" + DueDate.ToLongDateString() + ";created:" + createdDate.ToLongDateString();
        }
    }

    /// <summary>
    /// Represents a single translation job item that is sent to a translation management system (TMS).
    /// </summary>
    public class TranslationJobItem
    {
        #region Properties

        /// <summary>
        /// In-memory job item. Its status is an int, not a TranslationStatus.
        /// </summary>
        public Guid Id { get; set; }

        public Guid LanguageJobId { get; set; }

        public string projectLanguage { get; set; }

        public string remoteId { get; set; }

        public int status { get; set; }
        public DateTime sentDate { get; set; }

        public DateTime receivedDate { get; set; }

        public DateTime importDate { get; set; }

        public string subname { get; set; }

        public DateTime cancelDate { get; set; }

        public string pdProjectName { get; set; }

        public string lastModifiedBy { get; set; }

        public string epiVersion { get; set; }

        public string pageType { get; set; }

        /// <summary>
        /// Kept alongside the string pageLink. Nothing in this class keeps the two in agreement, so
        /// each one must be set on its own.
        /// </summary>
        public ContentReference ContentLink { get; set; }

        public string pageLink { get; set; }

        public string baseLink { get; set; }

        public string parentLink { get; set; }

        public Guid workId { get; set; }

        public string pageName { get; set; }

        public string userAgent { get; set; }

        public string error { get; set; }

        /// <summary>
        /// Same layout as ObsolatedTalbeRioJobItem.asString without remoteStatus and md5.
        /// ContentLink, pageType, pageName, error and the dates are not included.
        /// </summary>
        public string asString()
        {
            return "Id=" + Id.ToString() + ";pl=" + pageLink
                + ";bl=" + baseLink + ";prl=" + parentLink
                + ";prLang=" + projectLanguage + ";remoteId:" + remoteId
                + ";status:" + status.ToString() + ";subname:" + subname + ";projname:" + pdProjectName
                + ";epiversion:" + epiVersion + ";userAgent:" + userAgent;
        }

        #endregion Properties
    }

    /// <summary>
    /// Represents a translation job for a specific language.
    /// </summary>
    public class TranslationLanguageJob
    {
        #region Properties

        /// <summary>
        /// In-memory per-language job. Its items are kept private and are changed only through the
        /// methods below.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the translation job that the language job is linked to.
        /// </summary>
        public Guid TranslationJobId { get; set; }

  
        public string SourceLocale { get; set; }

        public string TargetLocale { get; set; }

        public string EpiProjectName { get; set; }

        public string EpiProjectURL { get; set; }

        public TranslationStatus Status { get; set; }

        public int EpiProjectId { get; set; }

        public DateTime lastModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets the items in the translation job.
        /// </summary>
        private List<TranslationJobItem> Items { get; set; }


        #endregion Properties

        #region Constructor

        /// <summary>
        /// Creates the list here so that GetItems and AddItem work straight after construction.
        /// </summary>
        public TranslationLanguageJob()
        {
            Items = new List<TranslationJobItem>();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Gets all translation job items.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TranslationJobItem> GetItems()
        {
            // Returns the internal list itself, not a copy. Items added later through AddItem
            // appear in a reference obtained earlier, and adding while that reference is being
            // enumerated throws InvalidOperationException.
            return this.Items;
        }



        /// <summary>
        /// Sets the translation job items in the translation job.
        /// </summary>
        /// <param name="items"></param>
        public void SetItems(IEnumerable<TranslationJobItem> items)
        {

            // ToList copies the given sequence into a new list, so later changes to the caller's
            // collection do not reach this job. Passing null throws ArgumentNullException.
            Items = items.ToList();
        }

        /// <summary>
        /// Adds a translation job item to the translation job.
        /// </summary>
        /// <param name="itemData"></param>
        public void AddItem(TranslationJobItem itemData)
        {
            // There is no check for duplicates or null, so adding the same item twice makes it
            // appear twice in GetItems and in AllPages.
            Items.Add(itemData);

        }


        #endregion Public methods
    }

    /// <summary>
    /// Links a page and a work id to one locale, together with its checked, exists and unavailable
    /// flags.
    /// </summary>
    public class TranslationLanguageMap
    {
        #region Properties

        public Guid Id { get; set; }

        public int langMapId { get; set; }

        public string pageLink { get; set; }

        public Guid workId { get; set; }

        public string localeId { get; set; }


        /// <summary>
        /// This is an int, not a bool, and asString prints its number as is.
        /// </summary>
        public int isChecked { get; set; }

       /// <summary>
       /// Both flags are false unless they are set. Neither flag appears in asString.
       /// </summary>
       public Boolean isExists { get; set; } = false;
        public Boolean isUnavailable { get; set; } 
        #endregion Properties



        /// <summary>
        /// For example
        /// "id:&lt;guid&gt;;langMapId:3;pageLink:42;workId:&lt;guid&gt;;localeId:de-DE;isChecked:1".
        /// </summary>
        public string asString()
        {
            return "id:" + Id.ToString() + ";langMapId:" + langMapId.ToString() + ";pageLink:" + pageLink
                + ";workId:" + workId.ToString() + ";localeId:" + localeId + ";isChecked:" + isChecked.ToString();
        }
    }

    /// <summary>
    /// Represents a translation job that is send to a translation management system (TMS).
    /// </summary>
    [Serializable]
    public class TranslationXmlItem
    {
        /// <summary>
        /// One page in an exported translation document, with its place in the tree (indent,
        /// parentLink) and its properties.
        /// </summary>
        public Guid Id { get; set; }

        public int indent { get; set; }
        public string pageLink { get; set; }

        public string parentLink { get; set; }

        public string pageName { get; set; }

        public Guid workId { get; set; }

        public int status { get; set; }

        public string remoteId { get; set; }

        /// <summary>
        /// This is an int here, while ObsolatedTalbeRioJobItem stores remoteStatus as a string.
        /// </summary>
        public int remoteStatus { get; set; }

        public string newpageLink { get; set; }

        public string pageType { get; set; }

        /// <summary>
        /// Starts as an empty list, so properties can be added without creating the list first.
        /// </summary>
        public IList<TranslatableProperty> Properties { get; set; } = new List<TranslatableProperty>();

        public int langMapId { get; set; }

        public DateTime createdDate { get; set; }
        public string parentContentType {  get; set; }
        public string parentPageLink { get; set; }
        private Boolean isModified { get; set; }
        /// <summary>
        /// Kept as text here, unlike the PostTranslationAction enum used by TranslationJob.
        /// </summary>
        public string PostAction { get; set; }

        public string ProjectLanguage { get; set; }

        /// <summary>
        /// Prints status and remoteStatus as numbers. Properties, PostAction, ProjectLanguage, the
        /// parent fields and createdDate are not included.
        /// </summary>
        public string asString()
        {
            return "id:" + Id.ToString() + ";pageLink:" + pageLink + ";parent:" + parentLink
                + ";pageName:" + pageName + ";type:" + pageType + ";workId:" + workId.ToString()
                + ";status:" + status.ToString() + ";remoteId:" + remoteId + ";remoteStatus:"
                + remoteStatus.ToString() + ";langMapId:" + langMapId.ToString();
        }
    }

    /// <summary>
    /// A page of an exported translation document, as archived in the store GLProjectItem.
    /// </summary>
    [Serializable]
    public class ArchiveTranslationJobItem : TranslationXmlItem
    {
    }

    #endregion Translation Job classes
}


namespace TalbeRio.Translation.Common.Database
{
    /// <summary>
    /// Lets Episerver's Dynamic Data Store create this store and remap its columns to match the
    /// class automatically. The attribute still applies to the class even with the doc comment in
    /// between.
    /// </summary>
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]

    /// <summary>
    /// TalbeRioJobItem
    /// </summary>
    public class GlJobItemTmp
    {
        #region Properties

        /// <summary>
        /// Indexed columns such as this one can be used to look up rows. The same four (Guid,
        /// LanguageJobId, RemoteId, WorkId) are indexed in TalbeRioJobItem.
        /// </summary>
        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "Guid")]
        public Guid guid { get; set; }

        /// <summary>
        /// Stored as a string, whereas TranslationJobItem holds LanguageJobId as a Guid, so copying
        /// between them needs a conversion.
        /// </summary>
        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "LanguageJobId")]
        public string LanguageJobId { get; set; }

        [EPiServerDataColumn(ColumnName = "ProjectLanguage")]
        public string projectLanguage { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "RemoteId")]
        public string remoteId { get; set; }

        [EPiServerDataColumn(ColumnName = "Status")]

        public int status { get; set; }
        [EPiServerDataColumn(ColumnName = "SentDate")]

        public DateTime sentDate { get; set; }
        [EPiServerDataColumn(ColumnName = "ReceivedDate")]

        public DateTime receivedDate { get; set; }
        [EPiServerDataColumn(ColumnName = "ImportDate")]

        public DateTime importDate { get; set; }
        [EPiServerDataColumn(ColumnName = "SubName")]

        public string subname { get; set; }
        [EPiServerDataColumn(ColumnName = "CancelDate")]

        public DateTime cancelDate { get; set; }
        
        [EPiServerDataColumn(ColumnName = "LastModifiedBy")]
        public string lastModifiedBy { get; set; }
        [EPiServerDataColumn(ColumnName = "EpiVersion")]

        public string epiVersion { get; set; }
        [EPiServerDataColumn(ColumnName = "PageType")]

        public string pageType { get; set; }
        [EPiServerDataColumn(ColumnName = "PageLink")]

        public string pageLink { get; set; }
        [EPiServerDataColumn(ColumnName = "BaseLink")]

        public string baseLink { get; set; }
        [EPiServerDataColumn(ColumnName = "ParentLink")]

        public string parentLink { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "WorkId")]
        public Guid workId { get; set; }
        [EPiServerDataColumn(ColumnName = "PageName")]
        public string pageName { get; set; }
        [EPiServerDataColumn(ColumnName = "UserAgent")]
        public string userAgent { get; set; }
        /// <summary>
        /// Property Md5 maps to column "MD5". The column name, not the property name, is what is
        /// stored.
        /// </summary>
        [EPiServerDataColumn(ColumnName = "MD5")]
        public string Md5 { get; set; }

        [EPiServerDataColumn(ColumnName = "Error")]
        public string error { get; set; }

        /// <summary>
        /// Same layout as TalbeRioJobItem.asString, ending with ";md5:" and the hash.
        /// </summary>
        public string asString()
        {
            return "Id=" + guid.ToString() + ";pl=" + pageLink
                + ";bl=" + baseLink + ";prl=" + parentLink
                + ";prLang=" + projectLanguage + ";remoteId:" + remoteId
                + ";status:" + status.ToString() + ";subname:" + subname
                + ";epiversion:" + epiVersion + ";userAgent:" + userAgent + ";md5:" + Md5; ;
        }


        #endregion Properties
    }

    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    /// <summary>
    /// Represents a translation job that is send to a translation management system (TMS).
    /// </summary>
    public class TalbeRioJob
    {
        /// <summary>
        /// Maps the store's own Identity to the "Id" column, separate from the indexed guid.
        /// </summary>
        [EPiServerDataColumn(ColumnName = "Id")]
        public Identity EPiServerId { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "Guid")]
        public Guid guid { get; set; }


        [EPiServerDataColumn(ColumnName = "JobName")]
        public string JobName { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "WorkId")]
        public Guid workId { get; set; }

        /// <summary>
        /// Indexed, so jobs can be queried by their TranslationStatus.
        /// </summary>
        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "Status")]
        public TranslationStatus Status { get; set; }

        [EPiServerDataColumn(ColumnName = "RemoteId")]
        public string remoteId { get; set; }

        [EPiServerDataColumn(ColumnName = "SubmissionId")]
        public long submissionId { get; set; }

        [EPiServerDataColumn(ColumnName = "CreatedDate")]
        public DateTime createdDate { get; set; }


        [EPiServerDataColumn(ColumnName = "SourceLocale")]
        public string SourceLocale { get; set; }


        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        [EPiServerDataColumn(ColumnName = "Instructions")]
        public string Instructions { get; set; } = String.Empty;

        [EPiServerDataColumn(ColumnName = "Creator")]
        public string Creator { get; set; }

        
        [EPiServerDataColumn(ColumnName = "DueDate")]
        public DateTime DueDate { get; set; }

        [EPiServerDataColumn(ColumnName = "ProjectTicket")]
        public string ProjectTicket { get; set; }

        /// <summary>
        /// Holds JSON text that getTranslationProject turns back into a
        /// TranslationProjectSerialized.
        /// </summary>
        [EPiServerDataColumn(ColumnName = "EpiProjectJson")]
        public string epiProjectJson { get; set; }
        [EPiServerDataColumn(ColumnName = "LastModified")]
        public DateTime lastModifiedDate { get; set; }

        /// <summary>
        /// For example "id:&lt;guid&gt;:;JobName:Spring;workId:&lt;guid&gt;;status:Sent;…". The
        /// dates follow the current culture, as in TranslationJob.asString.
        /// </summary>
        public override string ToString()
        {
            return "id:" + guid.ToString() + ":;JobName:" + JobName + ";workId:" + workId.ToString()
                + ";status:" + Status.ToString() + ";SourceLocale:" + SourceLocale + ";creator:" + Creator
             + ";ProjectTicket:" + ProjectTicket
                + ";sid:" + submissionId.ToString()
                + ";due:" + DueDate.ToLongDateString() + ";created:" + createdDate.ToLongDateString();
        }
        /// <summary>
        /// Returns null when epiProjectJson is null or whitespace, and also when deserialization
        /// throws, in which case the exception is swallowed. The JSON text "null" also yields null.
        /// Each call builds a new object, so changes to the result are not written back to
        /// epiProjectJson.
        /// </summary>
        public TalbeRio.Translation.Core.TranslationProjectSerialized getTranslationProject()
        {
            TalbeRio.Translation.Core.TranslationProjectSerialized p;
            if (!String.IsNullOrWhiteSpace(epiProjectJson))
            {
                try
                {
                    p = (TalbeRio.Translation.Core.TranslationProjectSerialized)Newtonsoft.Json.JsonConvert.DeserializeObject(epiProjectJson, typeof(TalbeRio.Translation.Core.TranslationProjectSerialized));
                }
                catch (Exception)
                {
                    p = null;
                }
            }
            else
            {
                return null;
            }
            return p;


        }

        /// <summary>
        /// Delegates to ToString, so both calls give the same text.
        /// </summary>
        public string asString()
        {
            return ToString();

        }
    }

    /// <summary>
    /// Has the same columns and indexes as GlJobItemTmp, plus the Identity mapped to "Id".
    /// </summary>
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]

    /// <summary>
    /// TalbeRioJobItem
    /// </summary>
    public class TalbeRioJobItem
    {
        #region Properties

        [EPiServerDataColumn(ColumnName = "Id")]
        public Identity EPiServerId { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "Guid")]
        public Guid guid { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "LanguageJobId")]
        public string LanguageJobId { get; set; }

        [EPiServerDataColumn(ColumnName = "ProjectLanguage")]
        public string projectLanguage { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "RemoteId")]
        public string remoteId { get; set; }

        [EPiServerDataColumn(ColumnName = "Status")]
        public int status { get; set; }

        [EPiServerDataColumn(ColumnName = "SentDate")]
        public DateTime sentDate { get; set; }
        [EPiServerDataColumn(ColumnName = "ReceivedDate")]
        public DateTime receivedDate { get; set; }
        [EPiServerDataColumn(ColumnName = "ImportDate")]
        public DateTime importDate { get; set; }
        [EPiServerDataColumn(ColumnName = "SubName")]
        public string subname { get; set; }
        [EPiServerDataColumn(ColumnName = "CancelDate")]
        public DateTime cancelDate { get; set; }
 


        [EPiServerDataColumn(ColumnName = "LastModifiedBy")]
        public string lastModifiedBy { get; set; }
        [EPiServerDataColumn(ColumnName = "EpiVersion")]
        public string epiVersion { get; set; }
        [EPiServerDataColumn(ColumnName = "PageType")]
        public string pageType { get; set; }
        [EPiServerDataColumn(ColumnName = "PageLink")]
        public string pageLink { get; set; }
        [EPiServerDataColumn(ColumnName = "BaseLink")]
        public string baseLink { get; set; }
        [EPiServerDataColumn(ColumnName = "ParentLink")]
        public string parentLink { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "WorkId")]
        public Guid workId { get; set; }
        [EPiServerDataColumn(ColumnName = "PageName")]
        public string pageName { get; set; }

        [EPiServerDataColumn(ColumnName = "UserAgent")]
        public string userAgent { get; set; }
        [EPiServerDataColumn(ColumnName = "MD5")]
        public string Md5 { get; set; }
        [EPiServerDataColumn(ColumnName = "Error")]
        public string error { get; set; }

        /// <summary>
        /// For example
        /// "Id=&lt;guid&gt;;pl=42;bl=…;prLang=de;remoteId:…;status:4;subname:…;epiversion:…;userAgent:…;md5:…".
        /// </summary>
        public string asString()
        {
            return "Id=" + guid.ToString() + ";pl=" + pageLink
                + ";bl=" + baseLink + ";prl=" + parentLink
                + ";prLang=" + projectLanguage + ";remoteId:" + remoteId
                + ";status:" + status.ToString() + ";subname:" + subname
                + ";epiversion:" + epiVersion + ";userAgent:" + userAgent + ";md5:" + Md5;
        }


        #endregion Properties
    }

    /// <summary>
    /// Store form of a per-language job, indexed by guid, workId and TalbeRioJobId.
    /// </summary>
    [EPiServerDataStore(AutomaticallyRemapStore = true, AutomaticallyCreateStore = true)]
    /// <summary>
    /// Represents a translation job for a specific language.
    /// </summary>
    public class TalbeRioLanguageJob
    {
        #region Properties

        [EPiServerDataColumn(ColumnName = "Id")]
        public Identity EPiServerId { get; set; }

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "Guid")]
        public Guid guid { get; set; }
    

        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "WorkId")]
        public Guid workId { get; set; }

        /// <summary>
        /// Stored as a string, unlike the Guid TranslationJobId of TranslationLanguageJob.
        /// </summary>
        [EPiServerDataIndex]
        [EPiServerDataColumn(ColumnName = "TalbeRioJobId")]
        public string TalbeRioJobId { get; set; }

        [EPiServerDataColumn(ColumnName = "SourceLocale")]
        public string SourceLocale { get; set; }

        [EPiServerDataColumn(ColumnName = "TargetLocale")]
        public string TargetLocale { get; set; }


        [EPiServerDataColumn(ColumnName = "EpiProjectName")]
        public string EpiProjectName { get; set; }
        [EPiServerDataColumn(ColumnName = "EpiProjectURL")]
        public string EpiProjectURL { get; set; }

        [EPiServerDataColumn(ColumnName = "Status")]
        public TranslationStatus Status { get; set; }


        [EPiServerDataColumn(ColumnName = "EpiProjectId")]
        public int EpiProjectId { get; set; }
        



        [EPiServerDataColumn(ColumnName = "LastModifiedDate")]

        public DateTime lastModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets the items in the translation job.
        /// </summary>
        private List<TalbeRioJobItem> Items { get; set; }


        #endregion Properties

        #region Constructor

        /// <summary>
        /// Starts the private Items list empty.
        /// </summary>
        public TalbeRioLanguageJob()
        {
            Items = new List<TalbeRioJobItem>();
        }

        #endregion Constructor
    }

}
