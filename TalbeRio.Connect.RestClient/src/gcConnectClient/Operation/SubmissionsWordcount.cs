/*
 * Fetches word counts for one submission with a GET to submission/wordcount, sending the
 * SubmissionRequest's parameters through parameters(). The reply is a SubmissionsWordcountResponse
 * whose response_data object holds a wordcount_data list. That inner object derives from
 * GCBasicResponse rather than PageableResponseData.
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
    public class SubmissionsWordcount : GCParametersOperation
    {
        public class SubmissionsWordcountResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public SubmissionsWordcountResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Nested inside the outer response, so the word count entries sit at
        /// response_data.wordcount_data in the JSON.
        /// </summary>
        public class SubmissionsWordcountResponseData : GCBasicResponse
        {
            [JsonProperty("wordcount_data")]
            public List<Wordcount> wordcounts { get; set; }
        }

        private const string REQUEST_URL = "submission/wordcount";

        private const Method REQUEST_METHOD = Method.Get;

        public SubmissionRequest request;

        public SubmissionsWordcount(GCConfig config, SubmissionRequest request) : base(config)
        {
            this.request = request;
        }

        /// <summary>
        /// Wraps a bare id in a new SubmissionRequest.
        /// </summary>
        public SubmissionsWordcount(GCConfig config, long submissionId) : base(config)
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

        /// <summary>
        /// Returns getParameters as is, with no extra keys.
        /// </summary>
        public override Dictionary<string, object> parameters()
        {
            return request.getParameters();
        }

        public override Type GetResponseType()
        {
            return typeof(SubmissionsWordcountResponse);
        }
    }
}
