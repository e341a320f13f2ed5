/*
 * String constants grouped by prefix: content property names, catalog entry type names, database
 * table names, two save status values and a catalog id property name. Being const, each value is
 * copied into any code that uses it at build time.
 */
namespace TalbeRio.Commerce
{
    public class Constants
    {
        public const string PROPERTY_SEO_TITLE = "SEOTitle";
        public const string PROPERTY_SEO_DESCRIPTION = "SEODescription";
        public const string PROPERTY_SEO_KEYWORDS = "SEOKeywords";
        public const string PROPERTY_SEO_INFORMATION = "SeoInformation";

        public const string TYPE_PRODUCT = "Product";
        public const string TYPE_NODE = "Node";
        public const string TYPE_VARIATION = "Variation";

        /// <summary>
        /// All table names share the GL prefix and must match the stored table names exactly.
        /// </summary>
        public const string TABLE_CONFIG = "GLConfig";
        public const string TABLE_LANG_MAP = "GLLanguageMap";
        public const string TABLE_TRANS_LANG_MAP = "GLTranslationLanguageMap";
        public const string TABLE_PROJECT = "GLProject";
        public const string TABLE_PROJECT_ITEM = "GLProjectItem";
        public const string TABLE_PROJECT_ITEM_DATA = "GLProjectItemData";
        public const string TABLE_PROJECT_LANGUAGE = "GLProjectLanguage";
        public const string TABLE_PROPERTY_CONFIG = "GLPropertyConfig";
        public const string TABLE_GLSETTING = "GLSetting";

        /// <summary>
        /// The status values are lower case, unlike the other constants here.
        /// </summary>
        public const string SAVE_STATUS_DRAFT = "draft";
        public const string SAVE_STATUS_READY = "ready";
        public const string PROPERTY_CATALOG_ID = "CatalogId";

       
    }
}
