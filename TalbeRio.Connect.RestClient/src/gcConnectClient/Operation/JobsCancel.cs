/*
 * Cancels a job by POSTing a JobRequest to job/cancel and reading the reply as a MessageResponse.
 * A caller can pass a prepared request or just a job id, which is wrapped in a new JobRequest.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;
using System;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class JobsCancel : GCOperation
    {

        private const string REQUEST_URL = "job/cancel";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Public and mutable, so it can be replaced after construction, and the change shows up in
        /// the next GetRequestObject call.
        /// </summary>
        public JobRequest request;

        public JobsCancel(GCConfig config, JobRequest request) : base(config)
        {
            this.request = request;
        }

        public JobsCancel(GCConfig config, long jobId) : base(config)
        {
            this.request = new JobRequest(jobId);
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
