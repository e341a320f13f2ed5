/*
 * Lists a job's tasks page by page with a GET to job/tasks. JobsTasksRequest adds a job id to the
 * paging request and builds its parameter dictionary from the base paging entries plus job_id. The
 * operation hands that dictionary out through parameters(). Replies arrive as JobsTasksResponse,
 * whose data lists GCTask entries together with paging fields.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using RestSharp;
using static TalbeRio.Connect.RestClient.Operation.Submissions;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class JobsTasks : GCParametersOperation
    {
        private const string REQUEST_URL = "job/tasks";

        private const Method REQUEST_METHOD = Method.Get;

        private JobsTasksRequest request { get; set; }

        public JobsTasks(GCConfig config, JobsTasksRequest request) : base(config)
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
            return typeof(JobsTasksResponse);
        }

        public override Dictionary<string, object> parameters()
        {
            return request.parameters();
        }

        public class JobsTasksRequest : ConnectorPageableRequest
        {
            [JsonProperty("job_id")]
            public long jobId { get; set; }

            /// <summary>
            /// Page number and size default to 0 and are passed straight to
            /// ConnectorPageableRequest.
            /// </summary>
            public JobsTasksRequest(long jobId, uint pageNumber = 0, uint pageSize = 0)
                : base(pageNumber, pageSize)
            {
                this.jobId = jobId;
            }

            /// <summary>
            /// Takes the dictionary from getParameters and adds job_id; Dictionary.Add throws
            /// ArgumentException if getParameters already returned a job_id key. For job 42, the
            /// result holds the paging entries plus job_id = 42.
            /// </summary>
            public Dictionary<string, object> parameters()
            {
                var parameters = getParameters();
                parameters.Add("job_id", jobId);

                return parameters;
            }

        }

        public class JobsTasksResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public JobsTasksResponseData ResponseData { get; set; }
        }

        public class JobsTasksResponseData : PageableResponseData
        {
            [JsonProperty("tasks_list")]
            public List<GCTask> jobsTasksList { get; set; }
        }
    }
}
