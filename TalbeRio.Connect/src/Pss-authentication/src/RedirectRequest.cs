/*
 * Holds request and response shapes for the later steps. RedirectRequest is posted as JSON by
 * callback and getHtml, and TokenRequest becomes getToken's form body through getDictionary.
 * TokenResponse receives the token endpoint's JSON, and SessionRequest is sendSessionRequest's
 * body.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using TalbeRio.Connect.Pss.Authentication.Model;
using TalbeRio.Connect.Pss.Authentication;
using System.Text.Json;

using System.Text.Json.Serialization;

namespace TalbeRio.Connect.Pss.Authentication.Model
{
    public class RedirectRequest
    {
        public string code { get; set; }

        public string state { get; set; }

        public RedirectRequest(string code, string state)
        {
            this.code = code;
            this.state = state;
        }




    }

    public class TokenRequest
    {

        public string grant_type = "authorization_code";

        public string redirect_uri = "";


        public string code = "";

        public string client_id = "";

        /// <summary>
        /// Sent as the PKCE code_verifier; with S256 the server hashes it and compares the result
        /// to the code_challenge that authorize sends.
        /// </summary>
        public string code_verifier = "CODE_VERIFIER_PLACEHOLDER";

        /// <summary>
        /// Builds a new map of the five fields on each call, so values assigned before the call are
        /// the ones sent.
        /// </summary>
        public  Dictionary<string, string> getDictionary()
        {
            return new Dictionary<string, string> {
                {"client_id", client_id},
                {"code", code},
                {"redirect_uri", redirect_uri},
                {"code_verifier", code_verifier},
                {"grant_type", grant_type }
            };
        }
    }

    public class TokenResponse
    {
        public string token_type;
        public string access_token;
        public string scope;

        public string id_token;

        public int expires_in;
    }

    public class SessionRequest
    {
        public string sessionToken;
    }
}
