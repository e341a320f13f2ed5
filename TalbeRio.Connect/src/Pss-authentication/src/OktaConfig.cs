/*
 * Settings Okta reads on every call. url is the base that endpoint paths such as /api/v1/authn are
 * appended to directly, and getDomain derives the cookie key from it.
 */
namespace TalbeRio.Connect.Pss.Authentication.Model
{
    public class OktaConfig
    {
        public string url;
        public string username;
        public string password;
        public string stateToken = "";

        public string clientId = "";

        public string nonce = "";

        public string redirectUri = "";

        public string response_type = "code";

        public string scope;
    }
}
