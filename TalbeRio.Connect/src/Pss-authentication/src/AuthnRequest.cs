/*
 * Holds the JSON body sendAuthRequest posts: the user credentials, the state token and an options
 * object. The constructor sets all four, and JsonContent.Create serializes them.
 */
namespace TalbeRio.Connect.Pss.Authentication.Model
{
    public class AuthnRequest
    {
        public string username { get; set; }

        public string password { get; set; }

        public string stateToken { get; set; }

        public AuthnRequestOptions options { get; set; }

        public AuthnRequest(string username, string password, string stateToken, AuthnRequestOptions options)
        {
            this.username = username;
            this.password = password;
            this.options = options;

            this.stateToken = stateToken;
        }

    }

   
}
