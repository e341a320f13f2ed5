/*
 * Fetches word counts for one job with a GET to job/wordcount. It sends the JobRequest's
 * parameters through parameters() and reads the reply as a list of WordcountSummary entries.
 */
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class JobsWordcount : GCParametersOperation
    {

        /// <summary>
        /// Here response_data is a plain list rather than a pageable object, so the reply has no
        /// paging fields to read.
        /// </summary>
        public class JobsWordcountResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public List<WordcountSummary> ResponseData { get; set; }
        }

        private const string REQUEST_URL = "job/wordcount";

        private const Method REQUEST_METHOD = Method.Get;

        public JobRequest request;

        public JobsWordcount(GCConfig config, JobRequest request) : base(config)
        {
            this.request = request;
        }

        /// <summary>
        /// Wraps a bare job id in a new JobRequest.
        /// </summary>
        public JobsWordcount(GCConfig config, long jobId) : base(config)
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
            return typeof(JobsWordcountResponse);
        }

        /// <summary>
        /// Calls getParameters on request, so a request field set to null throws
        /// NullReferenceException.
        /// </summary>
        public override Dictionary<string, object> parameters()
        {
            return request.getParameters();
        }
    }
}
