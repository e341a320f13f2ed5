/*
 * Holds status, page name and job locale strings; all start null because the constructor sets
 * nothing.
 */
namespace TalbeRio.Translation.Service
{
    public class NotifyEmailData
    {
        public NotifyEmailData()
        {
        }

        public string Status { get; set; }

        public string PageName { get; set; }

        public string JobNameLocale { get; set; }
    }
}
