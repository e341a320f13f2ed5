/*
 * Lists the jobs of one submission page by page with a GET to submission/jobs.
 * SubmissionsJobsRequest combines the paging request with a submission id, and its parameters
 * method merges both into one dictionary. The operation returns that dictionary from parameters()
 * and uses the same object as the request object. Replies are SubmissionsJobsResponse, whose data
 * holds GCJob entries and paging fields.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class SubmissionsJobs : GCParametersOperation
    {
        private const string REQUEST_URL = "submission/jobs";
        private const Method REQUEST_METHOD = Method.Get;
        private SubmissionsJobsRequest request { get; set; }

        public SubmissionsJobs(GCConfig config, SubmissionsJobsRequest request) : base(config)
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
            return typeof(SubmissionsJobsResponse);
        }

        public override Dictionary<string, object> parameters()
        {
            return request.parameters();
        }

        public class SubmissionsJobsRequest : ConnectorPageableRequest
        {
            [JsonProperty("submission_id")]
            public long submissionId { get; set; }

            /// <summary>
            /// Both paging values default to 0 and go unchanged to ConnectorPageableRequest;
            /// submissionId is kept as a settable property.
            /// </summary>
            public SubmissionsJobsRequest(long submissionId, uint pageNumber = 0, uint pageSize = 0)
                : base(pageNumber, pageSize)
            {
                this.submissionId = submissionId;
            }

            /// <summary>
            /// Takes the paging entries from getParameters and adds submission_id; Add throws
            /// ArgumentException if that key is already present. For submission 7, the dictionary
            /// ends with submission_id = 7.
            /// </summary>
            public Dictionary<string, object> parameters()
            {
                var parameters = getParameters();
                parameters.Add("submission_id", submissionId);

                return parameters;
            }
        }

        public class SubmissionsJobsResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public SubmissionsJobsResponseData ResponseData { get; set; }
        }

        public class SubmissionsJobsResponseData : PageableResponseData
        {
            [JsonProperty("jobs_list")]
            public List<GCJob> SubmissionsJobsList { get; set; }
        }

    }
}
