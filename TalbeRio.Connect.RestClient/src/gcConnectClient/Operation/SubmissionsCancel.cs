/*
 * Cancels a submission by POSTing a SubmissionRequest to submission/cancel, answered with a
 * MessageResponse. The request can be given whole or built from a submission id.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;
using System;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class SubmissionsCancel : GCOperation
    {

        private const string REQUEST_URL = "submission/cancel";

        private const Method REQUEST_METHOD = Method.Post; 

        /// <summary>
        /// Public field; replacing it after construction changes what the next GetRequestObject
        /// call returns.
        /// </summary>
        public SubmissionRequest request;

        public SubmissionsCancel(GCConfig config, SubmissionRequest request) : base(config)
        {
            this.request = request;
        }

        /// <summary>
        /// Wraps the id in a new SubmissionRequest.
        /// </summary>
        public SubmissionsCancel(GCConfig config, long submissionId) : base(config)
        {
            this.request = new SubmissionRequest(submissionId);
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
