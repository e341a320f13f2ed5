using System;

namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// MD5 of a sent source version; store GLChangeHistory (read by the database upgrade).
    /// </summary>
    public class ChangeHistory
    {
        public Guid TranslationJobItemId { get; set; }
        public string SourceLocale { get; set; }
        public string TargetLocale { get; set; }
        public string SourceVersion { get; set; }
        /// <summary>
        /// Checksum as text. It matches a fresh GeneralMethods.encryptString result only if it was
        /// made the same way, as 32 lowercase hex characters.
        /// </summary>
        public string MD5 { get; set; }
    }

    /// <summary>
    /// Oldest form of a submission; store GLProject (read by the database upgrade).
    /// </summary>
    public class ObsolatedGLProject
    {
        public Guid Id { get; set; }
        public Guid workId { get; set; }
        public string projectName { get; set; }
        public string creator { get; set; }
        public string instructions { get; set; }
        public string projectTicket { get; set; }
        public string remoteId { get; set; }
        public string sourceLanguage { get; set; }
        public DateTime createdDate { get; set; }
        public DateTime dueDate { get; set; }
        public bool autoPublish { get; set; }
        public int projectStatus { get; set; }
    }
}
