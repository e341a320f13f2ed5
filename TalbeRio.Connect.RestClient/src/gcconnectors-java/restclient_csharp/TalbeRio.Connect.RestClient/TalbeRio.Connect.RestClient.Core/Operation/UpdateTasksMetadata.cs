/*
 * Describes a PUT to task/metadata that sends an UpdateTasksMetadataRequest and reads the reply
 * into the nested UpdateTasksMetadataResponse type. That response adds a response_data object to
 * the common GCBasicResponse fields, and inside it a list of FailedTask entries read from the
 * failed_task_id key.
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
    public class UpdateTasksMetadata: GCOperation
    {
        private const string REQUEST_URL = "task/metadata";

        private const Method REQUEST_METHOD = Method.Put;

        private UpdateTasksMetadataRequest request { get; set; }

        public UpdateTasksMetadata(GCConfig config, UpdateTasksMetadataRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override String GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(UpdateTasksMetadataResponse);
        }

        /// <summary>
        /// Returned by GetResponseType, so a reply to this operation is deserialized into this
        /// shape rather than into MessageResponse.
        /// </summary>
        public class UpdateTasksMetadataResponse: GCBasicResponse {
            [JsonProperty("response_data")]
            public UpdateTasksMetadataResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// The JSON key is singular (failed_task_id) but it maps to a list; a reply that lacks the
        /// key leaves FailedTasks null rather than empty.
        /// </summary>
        public class UpdateTasksMetadataResponseData {
            [JsonProperty("failed_task_id")]
            public List<FailedTask> FailedTasks { get; set; }
        }
    }
}
