/*
 * Confirms a task cancellation by POSTing a TaskRequest to task/cancel/confirm, answered with a
 * MessageResponse. It follows the same pattern as the task cancel operation and differs only in
 * its URL.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;
using System;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class TasksConfirmCancellation : GCOperation
    {
        private const string REQUEST_URL = "task/cancel/confirm";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Set once in the constructor and returned unchanged as the body.
        /// </summary>
        private TaskRequest request { get; set; }

        public TasksConfirmCancellation(GCConfig config, TaskRequest request) : base(config)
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
