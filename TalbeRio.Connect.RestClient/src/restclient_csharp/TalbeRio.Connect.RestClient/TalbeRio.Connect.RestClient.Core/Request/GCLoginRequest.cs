/*
 * Internal login payload that holds a username, password and user agent. No attributes rename the
 * fields, so serialized keys match the property names as written, including user_agent.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    internal class GCLoginRequest {
        public string username { get; set; }
        public string password { get; set; }
        public string user_agent { get; set; }

        public GCLoginRequest(string username, string password, string user_agent)
        {
            this.username = username;
            this.password = password;
            this.user_agent = user_agent;
        }
    }
}
