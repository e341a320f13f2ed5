/*
 * Downloads a task with a GET to task/download, sending the TaskRequest's parameters through
 * parameters(). Unlike every other operation here, it gives no response type and returns null from
 * GetResponseType.
 */
using System.Collections.Generic;
using System;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class TasksDownload : GCParametersOperation
    {
        private const string REQUEST_URL =  "task/download";

        private const Method REQUEST_METHOD = Method.Get;

        /// <summary>
        /// Public with a setter, so a caller can swap the request between calls.
        /// </summary>
        public TaskRequest request { get; set; }

        public TasksDownload(GCConfig config, TaskRequest request) : base(config)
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

        public override Dictionary<string, object> parameters()
        {
            return request.getParameters();
        }

        public override Type GetResponseType()
        {
            return null;
        }
    }
}
