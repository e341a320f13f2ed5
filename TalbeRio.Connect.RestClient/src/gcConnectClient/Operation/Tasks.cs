/*
 * Searches tasks with a POST to task/list, sending a TaskSearchRequest body. The reply is read as
 * TasksSearchResponse, a page of GCConnectorTask entries with paging fields.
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
    public class Tasks : GCOperation
    {
        private const string REQUEST_URL = "task/list";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Set only by the constructor; the base operation gets it back from GetRequestObject.
        /// </summary>
        private TaskSearchRequest request { get; set; }

        public Tasks(GCConfig config, TaskSearchRequest request) : base(config)
        {
            this.request = request;
        }


        public class TasksSearchResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public TasksSearchResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Task entries here are GCConnectorTask, not the GCTask type used by the job and
        /// submission task lists.
        /// </summary>
        public class TasksSearchResponseData : PageableResponseData
        {
            [JsonProperty("tasks_list")]
            public List<GCConnectorTask> tasksList { get; set; }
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
            return typeof(TasksSearchResponse);
        }
    }
}
