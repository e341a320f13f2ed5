/*
 * Holds four settable strings naming an adaptor, its version, the client version and a technology
 * product, each null until assigned.
 */
namespace TalbeRio.Connect.Config
{
    public class TechTrackerConfig
    {
        public string adaptorName
        {
            get;
            set;
        }

        public string adaptorVersion
        {
            get;
            set;
        }

        public string clientVersion
        {
            get;
            set;
        }

        public string technologyProduct
        {
            get;
            set;
        }
    }
}
