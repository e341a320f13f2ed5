using System;

namespace TalbeRio.Translation.Core.DataModels
{
    /// <summary>
    /// The settings of a translation job (a TranslationProject content item), as the submission works on them.
    /// </summary>
    public class TranslationProjectDataModel
    {
        public string ContentLink { get; set; }
        public string Name { get; set; }
        public string CreatedBy { get; set; }
        public string SourceLocale { get; set; }
        // comma-separated
        public string TargetLocales { get; set; }
        public string ProjectTicket { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset due date reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime DueDate { get; set; }
        public string Instructions { get; set; }
        public string PostTranslationAction { get; set; }
        public string SubmissionPrefix { get; set; }
        // comma-separated content links left out of the submission
        public string ExcludeItems { get; set; }
        // comma-separated: Page, Block, Media, Product, Node
        public string RefContentType { get; set; }
        public string ReferencedContent { get; set; }
        /// <summary>
        /// Defaults to 0 when the job never sets it.
        /// </summary>
        public int RefDepth { get; set; }
        /// <summary>
        /// All the flags below default to false when not set.
        /// </summary>
        public bool IncludeChildItems { get; set; }
        public bool IncludeReferencedContent { get; set; }
        public bool IncludeProductVariations { get; set; }
        public bool IncludeExpiredSource { get; set; }
        public bool IncludeExpiredTarget { get; set; }
        public bool IncludeUnchangedContent { get; set; }
        public bool IncludeDuplicateRequest { get; set; }
        public bool ExcludeExpiredChilds { get; set; }
        public bool ExcludeExpiredReferences { get; set; }
    }
}
