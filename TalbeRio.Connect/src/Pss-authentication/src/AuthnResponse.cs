/*
 * Target for Newtonsoft deserialization of the authn and sessions replies; JSON members with other
 * names are ignored, and absent ones stay null.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace TalbeRio.Connect.Pss.Authentication.Model
{
    public class AuthnResponse
    {
        public string stateToken { get; set; }

        public string expiresAt { get; set; }

        public string status { get; set; }

        public string sessionToken { get; set; }

    }
   
}
