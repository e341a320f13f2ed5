/*
 * Searches submissions with a POST to submission/list, sending a SubmissionSearchRequest as the
 * body. The reply is read as SubmissionsResponse, a page of GCSubmission entries with paging
 * fields.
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
    public class Submissions : GCOperation
    {
        private const string REQUEST_URL = "submission/list";
        private const Method REQUEST_METHOD = Method.Post;
        private SubmissionSearchRequest request { get; set; }

        /// <summary>
        /// The request is optional; when it is omitted, GetRequestObject returns null.
        /// </summary>
        public Submissions(GCConfig config, SubmissionSearchRequest request = null) : base(config)
        {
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
            return typeof(SubmissionsResponse);
        }

        public class SubmissionsResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public SubmissionsResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Extends PageableResponseData, so paging details arrive alongside the submission_list
        /// entries.
        /// </summary>
        public class SubmissionsResponseData : PageableResponseData
        {
            [JsonProperty("submission_list")]
            public List<GCSubmission> SubmissionsList { get; set; }
        }


    }
}
