/*
 * Starts a session with a POST to login, building the body from the user name, password and user
 * agent held in the GCConfig. The reply is read directly as SessionStartResponseData, not through
 * a GCBasicResponse wrapper, and yields the access token, its type and its lifetime.
 */
using RestSharp;
using System;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class Login : GCOperation
    {

        public class SessionStartRequest
        {
            [JsonProperty("username")]
            public string username;
            [JsonProperty("password")]
            public string password;
            [JsonProperty("user_agent")]
            public string userAgent;

            public SessionStartRequest(string userName, string password, string userAgent)
            {
                this.username = userName;
                this.password = password;
                this.userAgent = userAgent;
            }
        }

        public class SessionStartResponseData
        {
            /// <summary>
            /// Required.Always makes Json.NET fail deserialization when access_token is missing or
            /// null, so a reply without a token cannot produce a session object.
            /// </summary>
            [JsonProperty(PropertyName = "access_token", Required = Required.Always)]
            public string UserSessionKey { get; set; }
            [JsonProperty(PropertyName = "token_type")]
            public string Type { get; set; }
            [JsonProperty(PropertyName = "expires_in")]
            public long ExpiresIn { get; set; }
        }

        private const string REQUEST_URL = "login";

        private const Method REQUEST_METHOD = Method.Post;

        public Login(GCConfig config) : base(config)
        {
        }

        public override Method GetRequestMethod()
        {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl()
        {
            return REQUEST_URL;
        }

        /// <summary>
        /// Builds a new body on each call from the config values at that moment, so later changes
        /// to config affect later logins.
        /// </summary>
        public override object GetRequestObject()
        {
            return new SessionStartRequest(config.userName, config.password, config.userAgent);
        }

        public override Type GetResponseType()
        {
            return typeof(SessionStartResponseData);
        }
    }
}
