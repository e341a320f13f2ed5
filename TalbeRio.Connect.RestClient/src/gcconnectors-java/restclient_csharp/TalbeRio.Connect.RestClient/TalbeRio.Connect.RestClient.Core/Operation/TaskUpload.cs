/*
 * Describes one call to the service: a POST to the relative path task/upload whose body is the
 * TaskRequest passed to the constructor and whose reply is read as a MessageResponse, with each
 * override returning one of these fixed pieces.
 */
using System;

using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class TaskUpload: GCOperation
    {
        private const string REQUEST_URL = "task/upload";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Public and settable, so the body can be swapped after construction; GetRequestObject
        /// returns whatever is set when it is called.
        /// </summary>
        public TaskRequest request { get; set; }

        public TaskUpload(GCConfig config, TaskRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override String GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return this.request;
        }

        public override Type GetResponseType() {
            return typeof(MessageResponse);
        }
    }
}
