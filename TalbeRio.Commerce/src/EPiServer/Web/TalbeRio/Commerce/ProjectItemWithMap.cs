/*
 * Adds a parent type and a list of translation language maps to the base job item, plus a readable
 * label built from inherited fields.
 */
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using System;
using System.Collections.Generic;

namespace TalbeRio.Commerce
{
    public class ProjectItemWithMap : TalbeRioJobItem
    {
        public string parentType { get; set; }

        public List<TranslationLanguageMap> langMap;

        public ProjectItemWithMap()
            : base()
        {
            // Starts empty rather than null, so maps can be added at once.
            langMap = new List<TranslationLanguageMap>();
        }

        public string displayName
        {
            get
            {
                try
                {
                    // Type Product, link 5 and name Shoe give "(Product,5) Shoe"; if this throws,
                    // "unknown" is returned.
                    return "(" + this.pageType + "," + this.pageLink + ") " + this.pageName;
                }
                catch (Exception) { }
                return "unknown";
            }
        }

    }
}
