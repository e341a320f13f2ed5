/*
 * Subject and text of a notification about a translation job.
 */
namespace TalbeRio.Translation.Core.Notification.MessageResult
{
    public class TranslationProjectResult
    {
        public string Subject { get; set; }
        public string Message { get; set; }
    }
}
