// Stand-in for EPiServer.Notification, the CMS notifications to editors: messages are accepted and go nowhere.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EPiServer.Notification
{
    public interface INotificationUser { }

    public class NotificationUser : INotificationUser
    {
        /// <summary>
        /// The user name is dropped and not kept on the object.
        /// </summary>
        public NotificationUser(string userName) { }
    }

    public class NotificationMessage
    {
        public string ChannelName { get; set; }
        public string TypeName { get; set; }
        public INotificationUser Sender { get; set; }
        public IEnumerable<INotificationUser> Recipients { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
    }

    public interface INotifier
    {
        Task PostNotificationAsync(NotificationMessage notification);
    }

    internal class Notifier : INotifier
    {
        public Task PostNotificationAsync(NotificationMessage notification) => Task.CompletedTask;
    }
}
