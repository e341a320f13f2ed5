/*
 * Holds connection settings: credentials, target url, timeout, user agent, a proxy list and a
 * per-request connection-check flag. Nothing here sets defaults or validates them, so proxies is
 * null until assigned.
 */
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.Config
{
    public class ProjectDirectorConfig
    {
        public string password
        {
            get;
            set;
        }

        public List<ProxyConfig> proxies
        {
            get;
            set;
        }

        /// <summary>
        /// Carries [Obsolete], whose message tells callers to add entries to the proxies list
        /// instead.
        /// </summary>
        [Obsolete("Add ProxyConfig to 'proxies' list instead")]
        public ProxyConfig proxy
        {
            get;
            set;
        }

        public int timeOut
        {
            get;
            set;
        }

        public string url
        {
            get;
            set;
        }

        public string username
        {
            get;
            set;
        }

        public string userAgent
        {
            get;
            set;
        }

        public bool checkConnectionOnEachRequest
        {
            get;
            set;
        }
    }
}
