/*
 * Describes one proxy, either by host and port or by a full URL, with optional credentials and a
 * useAsWSUrl flag that both non-default constructors set to false.
 */
namespace TalbeRio.Connect.Config
{
    public class ProxyConfig
    {
        public ProxyConfig()
        {
        }

        public ProxyConfig(string proxyHost, int proxyPort)
        {
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            useAsWSUrl = false;
        }

        public ProxyConfig(string proxyUrl)
        {
            this.proxyUrl = proxyUrl;
            useAsWSUrl = false;
        }

        /// <summary>
        /// Has a getter only, so the string constructor is the one place it gets a value; the other
        /// constructors leave it null.
        /// </summary>
        public string proxyUrl { get; }

        public string proxyHost
        {
            get;
            set;
        }

        public string proxyPassword
        {
            get;
            set;
        }

        public int proxyPort
        {
            get;
            set;
        }

        public string proxyUser
        {
            get;
            set;
        }

        public bool useAsWSUrl
        {
            get;
            set;
        }
    }
}
