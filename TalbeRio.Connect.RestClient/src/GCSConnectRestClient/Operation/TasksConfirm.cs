/*
 * Confirms a task download by POSTing a TaskRequest to task/download/confirm. The request is
 * stored unchanged and returned as the body, and the reply is read as TasksConfirmResponse, whose
 * data holds an is_success flag.
 */
using RestSharp;
using System;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class TasksConfirm : GCOperation
    {
        private const string REQUEST_URL = "task/download/confirm";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Set once by the constructor; a null argument is stored as is, since nothing checks it.
        /// </summary>
        private TaskRequest request { get; set; }

        public TasksConfirm(GCConfig config, TaskRequest request) : base(config)
        {
            this.request = request;
        }

        public class TasksConfirmResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public TasksConfirmResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Carries the paging fields of PageableResponseData alongside the single success flag.
        /// </summary>
        public class TasksConfirmResponseData : PageableResponseData
        {
            [JsonProperty("is_success")]
            public bool isSuccess { get; set; }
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
            return typeof(TasksConfirmResponse);
        }
    }
}
