namespace TalbeRio.Connect.RestClient
{
    /// <summary>
    /// Connect platform still uses the old school .NET WebRequest class, so make sure the syntax matches with "http://proxy:port" and respectively "https://proxy:port".
    /// </summary>
    public class GCProxyConfig
    {
        /// <summary>
        /// Get-only, so only the URL constructor sets it; the host/port constructor leaves it null.
        /// </summary>
        public string proxyUrl { get; }
        public string proxyHost { get; set; }
        /// <summary>
        /// Both credentials stay null when omitted in either constructor.
        /// </summary>
        public string proxyPassword { get; set; }
        /// <summary>
        /// Stays 0, with proxyHost null, when the URL constructor is used, so check which form was
        /// supplied.
        /// </summary>
        public int proxyPort { get; set; }
        public string proxyUser { get; set; }
        public bool useAsWSUrl { get; set; }

        /// <summary>
        /// Constructor to set proxy
        /// </summary>
        /// <param name="proxyHost">Proxy Host</param>
        /// <param name="proxyPort">Proxy Port</param>
        /// <param name="proxyUser">Proxy User</param>
        /// <param name="proxyPassword">Proxy Password</param>
        /// <param name="useAsWSUrl">Force proxy to be used in all Web Requests</param>
        public GCProxyConfig(string proxyHost, int proxyPort, string proxyUser = null, string proxyPassword = null, bool useAsWSUrl = false)
        {
            this.proxyHost = proxyHost;
            this.proxyPort = proxyPort;
            this.proxyUser = proxyUser;
            this.proxyPassword = proxyPassword;
            this.useAsWSUrl = useAsWSUrl;
        }

        /// <summary>
        /// Constructor to set proxy
        /// </summary>
        /// <param name="proxyUrl">Proxy URL: http://proxy:port, https://proxy:port</param>
        /// <param name="proxyUser">Proxy User</param>
        /// <param name="proxyPassword">Proxy Password</param>
        /// <param name="useAsWSUrl">Force proxy to be used in all Web Requests</param>
        public GCProxyConfig(string proxyUrl, string proxyUser = null, string proxyPassword = null, bool useAsWSUrl = false)
        {
            // Host and port are not parsed from this URL; they keep their defaults.
            this.proxyUrl = proxyUrl;
            this.proxyUser = proxyUser;
            this.proxyPassword = proxyPassword;
            this.useAsWSUrl = useAsWSUrl;
        }
    }
}
