/*
 * Reads a submission's status with a GET to submission/status. The SubmissionRequest supplies the
 * parameter dictionary through parameters() and is also returned as the request object; the reply
 * data is a GCState.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class SubmissionsStatus : GCParametersOperation
    {

        /// <summary>
        /// Same shape as the job status reply: response_data maps straight to a GCState.
        /// </summary>
        public class SubmissionsStatusResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public GCState ResponseData { get; set; }
        }

        private const string REQUEST_URL = "submission/status";

        private const Method REQUEST_METHOD = Method.Get;

        public SubmissionRequest request;

        public SubmissionsStatus(GCConfig config, SubmissionRequest request) : base(config)
        {
            this.request = request;
        }

        /// <summary>
        /// Wraps a bare id in a new SubmissionRequest.
        /// </summary>
        public SubmissionsStatus(GCConfig config, long submissionId) : base(config)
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
            return typeof(SubmissionsStatusResponse);
        }

        /// <summary>
        /// Passes getParameters through unchanged; no keys are added here.
        /// </summary>
        public override Dictionary<string, object> parameters()
        {
            return request.getParameters();
        }
    }
}
