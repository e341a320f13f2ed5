/*
 * Reports a task error by POSTing a TaskErrorRequest to task/error and reading the reply as a
 * MessageResponse.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;
using System;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class TasksError : GCOperation
    {
        private const string REQUEST_URL = "task/error";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Uses TaskErrorRequest rather than the plain TaskRequest taken by the other task
        /// operations, and is returned unchanged as the body.
        /// </summary>
        private TaskErrorRequest request { get; set; }

        public TasksError(GCConfig config, TaskErrorRequest request) : base(config)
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
            return typeof(MessageResponse);
        }
    }
}
