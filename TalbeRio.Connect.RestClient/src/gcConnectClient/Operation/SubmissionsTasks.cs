/*
 * Lists the tasks of one submission page by page with a GET to submission/tasks.
 * SubmissionsTasksRequest adds a submission id to the paging request and builds its parameters
 * from the paging entries plus submission_id. The operation passes that dictionary on from
 * parameters(). Replies are SubmissionsTasksResponse, listing GCTask entries alongside paging
 * fields.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using RestSharp;
using static TalbeRio.Connect.RestClient.Operation.JobsTasks;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class SubmissionsTasks : GCParametersOperation
    {
        private const string REQUEST_URL = "submission/tasks";
        private const Method REQUEST_METHOD = Method.Get;
        private SubmissionsTasksRequest request { get; set; }

        public SubmissionsTasks(GCConfig config, SubmissionsTasksRequest request) : base(config)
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
            return typeof(SubmissionsTasksResponse);
        }

        public override Dictionary<string, object> parameters()
        {
            return request.parameters();
        }

        public class SubmissionsTasksRequest : ConnectorPageableRequest
        {
            [JsonProperty("submission_id")]
            public long submissionId { get; set; }

            /// <summary>
            /// Page number and size default to 0 and are forwarded unchanged to
            /// ConnectorPageableRequest.
            /// </summary>
            public SubmissionsTasksRequest(long submissionId, uint pageNumber = 0, uint pageSize = 0)
                : base(pageNumber, pageSize)
            {
                this.submissionId = submissionId;
            }

            /// <summary>
            /// Adds submission_id to the dictionary from getParameters; Dictionary.Add throws
            /// ArgumentException when that key already exists. For submission 12, the paging
            /// entries are followed by submission_id = 12.
            /// </summary>
            public Dictionary<string, object> parameters()
            {
                var parameters = getParameters();
                parameters.Add("submission_id", submissionId);

                return parameters;
            }

        }

        public class SubmissionsTasksResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public SubmissionsTasksResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Uses the same tasks_list key and GCTask type as the job tasks reply.
        /// </summary>
        public class SubmissionsTasksResponseData : PageableResponseData
        {
            [JsonProperty("tasks_list")]
            public List<GCTask> submissionsTasksList { get; set; }
        }
    }
}
