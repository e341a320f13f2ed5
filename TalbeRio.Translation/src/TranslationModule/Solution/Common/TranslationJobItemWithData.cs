/*
 * Extends an archived job item with a list of language maps, a base link, a parent type, expired
 * languages, selection, expiry and disabled flags, a status detail and a display name. Both
 * constructors start langMap as an empty list, so callers can add to it without a null check.
 * Neither constructor sets expiredLanguages, so it stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace TalbeRio.Translation.Common
{
    [Serializable]
    public class TranslationJobItemWithData : ArchiveTranslationJobItem
    {
        public List<TranslationLanguageMap> langMap;

        public TranslationJobItemWithData()
        {
            this.langMap = new List<TranslationLanguageMap>();
        }

        /// <summary>
        /// Copies the listed archive fields one by one. This class's own properties, such as
        /// baseLink, parentType, statusDetail and the flags, keep their defaults and must be set by
        /// the caller.
        /// </summary>
        public TranslationJobItemWithData(ArchiveTranslationJobItem item)
        {
            this.createdDate = item.createdDate;
            this.Id = item.Id;
            this.indent = item.indent;
            this.langMapId = item.langMapId;
            this.newpageLink = item.newpageLink;
            this.pageLink = item.pageLink;
            this.pageName = item.pageName;
            this.pageType = item.pageType;
            this.parentLink = item.parentLink;
            this.remoteId = item.remoteId;
            this.remoteStatus = item.remoteStatus;
            this.status = item.status;
            this.workId = item.workId;
            this.langMap = new List<TranslationLanguageMap>();
        }

        public string parentType { get; set; }

        public string baseLink { get; set; }

        public HashSet<string> expiredLanguages { get; set; }

        public bool isSelected { get; set; }

        public bool isExpired { get; set; }

        public bool isDisabled { get; set; }

        public string statusDetail { get; set; }
        public string displayName {
            get
            {
                try
                {
                    // Null parts concatenate as empty text rather than throwing. For example,
                    // pageType "News", pageLink 42 and pageName "Home" give "(News,42) Home", and
                    // a null name gives "(News,42) ". The fallback "unknown" is returned only if
                    // reading a member throws.
                    return "(" + this.pageType + "," + this.pageLink + ") " + this.pageName;
                }
                catch (Exception)
                {
                }
                return "unknown";
            }
        }
    }
}
