using System.Collections.Generic;
using TalbeRio.Translation.Core.Notification.MessageResult;

namespace TalbeRio.Translation.Core.Notification
{
    /// <summary>
    /// Posts translation job notices to CMS users.
    /// </summary>
    public interface IEPiNotification
    {
        /// <summary>
        /// Posts a CMS notification; with no recipients it goes to the sender.
        /// </summary>
        void CreateUserMessage(TranslationProjectResult message, string sender, IEnumerable<string> recipients);
    }
}
