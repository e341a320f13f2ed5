using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// Interface for adapter to provide communication to Episerver Commerce.
    /// </summary>
    public interface ICommerceAdapter
    {
        /// <summary>
        /// Used as test when connecting to Commerce adapter.
        /// </summary>
        /// <returns></returns>
        string IsInstalled();


        /// <summary>
        /// Gets translatable properties for a page.
        /// </summary>
        /// <param name="pageLink"></param>
        /// <param name="pageType"></param>
        /// <param name="sourceLanguage"></param>
        /// <returns></returns>
        List<TranslatableProperty> GetProperties(string pageLink, string pageType, string sourceLanguage);

        /// <summary>
        /// Gets all childs for a content.
        /// </summary>
        /// <param name="contentLink"></param>
        /// <param name="level">0 is only direct. -1 is any level</param>
        /// <param name="maxValues">0 is no limit</param>
        /// <returns></returns>
        List<String> GetChilds(string contentLink, int level, int maxValues);

        /// <summary>
        /// Gets variation content for a product
        /// </summary>
        /// <param name="contentLink"></param>
        /// <returns></returns>
        List<string> GetVariations(string contentLink);

        /// <summary>
        /// Gets commerce content type.
        /// </summary>
        /// <param name="contentLink"></param>
        /// <returns></returns>

        string GetCommerceContentType(string contentLink);

    }

    /// <summary>
    /// Defines the action taken after the translations of a translation job are imported.
    /// </summary>
    public enum PostTranslationAction
    {
        /// <summary>
        /// No post translation action defined for a translation job.
        /// </summary>
        NONE,

        /// <summary>
        /// When translated content is imported, the content is automatically published.
        /// </summary>
        AUTO_PUBLISH,

        /// <summary>
        /// An Episerver project must be approved by the editor once all translations are finished
        /// </summary>
        PROJECT_APPROVAL
    }

    /// <summary>
    /// Defines the status of a translation job.
    /// </summary>
    public enum TranslationStatus
    {
        /// <summary>
        /// Translation job is created, but not yet sent to the translation management system.
        /// </summary>
        Created,

        /// <summary>
        /// Translation job is waiting to be sent to the translation management system.
        /// </summary>
        WaitingToSend,

        /// <summary>
        /// Translation job is being sent to the translation management system.
        /// </summary>
        Sending,

        /// <summary>
        /// Translation job is sent to the translation management system, with instructions to be handled ahead of the regular jobs.
        /// </summary>
        SentAhead,

        /// <summary>
        /// Translation job is sent to the translation management system.
        /// </summary>
        Sent,

        /// <summary>
        /// Translation job translations are being received from the translation management system.
        /// </summary>
        Receiving,

        /// <summary>
        /// Translation job translations are received from the translation management system.
        /// </summary>
        Received,

        /// <summary>
        /// Translation job translations are ready for importing to the CMS.
        /// </summary>
        ReadyForImport,

        /// <summary>
        /// Translation job is being imported to the CMS.
        /// </summary>
        Importing,

        /// <summary>
        /// Translation job is imported to the CMS.
        /// </summary>
        Imported,

        /// <summary>
        /// Translation job is published.
        /// </summary>
        Published,

        /// <summary>
        /// Translation job is not sent to the translation management system.
        /// </summary>
        NoSend,

        /// <summary>
        /// Translation job (or language translation job) is cancelled from the translation managemnet system.
        /// </summary>
        NotExists,

        
        /// <summary>
        /// Translation job is marked as to be cancelled in the translation management system.
        /// </summary>
        ToCancel,

        /// <summary>
        /// Translation job is canceled in the translation management system.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Translation job is in state of an error. Either during the sending process to the translation management system, or the receiving of translations from the translation management system.
        /// </summary>
        Error,

        /// <summary>
        /// Translation job is archived and doesn't appear in the translation dashboard.
        /// </summary>
        Archived,

        /// <summary>
        /// Translation job import resulted in an error.
        /// </summary>
        ImportError,
        /// <summary>
        /// Translation job export resulted in an error.
        /// </summary>
        ExportError,
        /// <summary>
        /// Translation job item was already sent in an earlier job and is left to that job.
        /// </summary>
        Skipped
    }
}
