/*
 * Reports a created submission with a POST to submission/created. This works only when the base
 * operation's API version is the v3 prefix; otherwise construction fails before the request is
 * stored.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;
using System;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class SubmissionCreated: GCOperation
    {
        private const string REQUEST_URL = "submission/created";

        private const Method REQUEST_METHOD = Method.Post;

        private SubmissionCreatedRequest request;

        public SubmissionCreated(GCConfig config, SubmissionCreatedRequest request) : base(config)
        {
            // Runs after base(config), so GetApiVersion sees the configured state. Equals is
            // called on its result, so a null version throws NullReferenceException instead of
            // NotSupportedException.
            if (!GetApiVersion().Equals(RESTAPI_V3_PREFIX))
            {
                throw new NotSupportedException("Supported only in rest-api when using api_key");
            }

            this.request = request;
        }

        public override Method GetRequestMethod()
        {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl()
        {
            return REQUEST_URL;
        }

        public override object GetRequestObject()
        {
            return request;
        }

        public override Type GetResponseType()
        {
            return typeof(MessageResponse);
        }
    }
}
