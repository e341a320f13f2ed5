/*
 * Posts a translation-job notification through the CMS notifier on the talberio.translation
 * channel. Wait() blocks the caller until the post finishes, and a failure is thrown there wrapped
 * in an AggregateException.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.Notification;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Core.Notification.MessageResult;

namespace TalbeRio.Translation.Core.Notification
{
    /// <summary>
    /// Tells editors about their translation jobs through the CMS notifications.
    /// </summary>
    public class EPiNotification : IEPiNotification
    {
        public const string ChannelName = "talberio.translation";

        public void CreateUserMessage(TranslationProjectResult message, string sender, IEnumerable<string> recipients)
        {
            // A null recipient list falls back to the sender alone. Blank names are dropped, so an
            // empty list or a list of only blank names posts nothing.
            var users = (recipients ?? new[] { sender })
                .Where(u => !string.IsNullOrWhiteSpace(u))
                .Select(u => (INotificationUser)new NotificationUser(u))
                .ToList();
            if (users.Count == 0)
            {
                return;
            }
            ServiceLocator.Current.GetInstance<INotifier>().PostNotificationAsync(new NotificationMessage
            {
                ChannelName = ChannelName,
                TypeName = "TranslationJob",
                Sender = new NotificationUser(sender),
                Recipients = users,
                Subject = message.Subject,
                Content = message.Message
            }).Wait();
        }
    }
}
