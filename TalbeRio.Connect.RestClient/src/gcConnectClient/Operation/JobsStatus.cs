/*
 * Reads a job's status with a GET to job/status. Unlike the POST operations, it derives from
 * GCParametersOperation and supplies the request's own parameter dictionary through parameters().
 * The same request is still returned as the request object, and the response data is a GCState.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using RestSharp;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class JobsStatus : GCParametersOperation
    {

        public class JobsStatusResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public GCState ResponseData { get; set; }
        }

        private const string REQUEST_URL = "job/status";

        private const Method REQUEST_METHOD = Method.Get;

        public JobRequest request;

        public JobsStatus(GCConfig config, JobRequest request) : base(config)
        {
            this.request = request;
        }

        /// <summary>
        /// Convenience form that wraps a bare job id in a new JobRequest.
        /// </summary>
        public JobsStatus(GCConfig config, long jobId) : base(config)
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
            return typeof(JobsStatusResponse);
        }

        /// <summary>
        /// Delegates to JobRequest.getParameters, so the keys sent are exactly the ones that method
        /// produces.
        /// </summary>
        public override Dictionary<string, object> parameters()
        {
            return request.getParameters();
        }
    }
}
