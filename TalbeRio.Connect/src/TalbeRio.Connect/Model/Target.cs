/*
 * Holds one target: its identifier, its document's identifier and name, the submission name and
 * the target locale.
 */
namespace TalbeRio.Connect.Model
{
    public class Target
    {
        public string ticket { get; set; }
        public string documentTicket { get; set; }
        public string documentName { get; set; }
        public string submissionName { get; set; }
        public string targetLocale { get; set; }
    }
}
