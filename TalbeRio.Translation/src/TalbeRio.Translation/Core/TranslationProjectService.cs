using EPiServer.Core;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Static holder; CloneSubmission reads TranslationRoot as the parent folder for cloned jobs
    /// and for picking unique names.
    /// </summary>
    public class TranslationProjectService
    {
        /// <summary>
        /// The folder under which translation jobs (TranslationProject) are kept; set at start-up.
        /// </summary>
        public static ContentReference TranslationRoot { get; set; }
    }
}
