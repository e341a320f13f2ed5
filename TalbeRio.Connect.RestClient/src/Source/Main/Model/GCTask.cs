/*
 * Task record read from JSON, a narrower form of GCConnectorTask. It has job, task, node and
 * content ids, a status string, target locale, submission id and name, metadata maps, error and
 * cancel flags, and a last_updated time parsed by the Handlers DateTimeConverter. Every property
 * binds to its snake_case key through JsonProperty.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCTask
    {

        [JsonProperty(PropertyName = "job_id")]
        public long jobId { get; set;}

        [JsonProperty(PropertyName = "task_id")]
        public long taskId { get; set;}

        [JsonProperty(PropertyName = "node_id")]
        public string nodeId { get; set;}

        [JsonProperty(PropertyName = "content_id")]
        public string contentId { get; set;}

        [JsonProperty(PropertyName = "name")]
        public string name { get; set;}
      
        [JsonProperty(PropertyName = "node_type")]
        public string nodeType { get; set;}

        [JsonProperty(PropertyName = "unique_identifier")]
        public string uniqueIdentifier { get; set;}

        /// <summary>
        /// Read from the key status, while GCConnectorTask reads a state key instead.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public string status { get; set; }

        /// <summary>
        /// Only the target locale is present. There is no source_locale in this model.
        /// </summary>
        [JsonProperty(PropertyName = "target_locale")]
       public Locale targetLocale { get; set;}

       [JsonProperty(PropertyName = "submission_name")]
       public string submissionName { get; set;}

       [JsonProperty(PropertyName = "submission_id")]
       public long submissionId { get; set;}

       [JsonProperty(PropertyName = "last_updated")]
       [JsonConverter(typeof(DateTimeConverter))]
       public DateTime lastUpdated { get; set;}

       /// <summary>
       /// Untyped maps: nested objects and arrays come back as JObject or JArray.
       /// </summary>
       [JsonProperty(PropertyName = "metadata")]
       public Dictionary<string, Object> metadata { get; set;}

       [JsonProperty(PropertyName = "node_metadata")]
       public Dictionary<string, Object> nodeMetadata { get; set;}

       [JsonProperty(PropertyName = "error_message")]
       public string errorMessage { get; set;}

       [JsonProperty(PropertyName = "is_cancelled")]
       public bool isCancelled { get; set;}

        [JsonProperty(PropertyName = "is_error")]
        public bool isError { get; set;}

        /// <summary>
        /// Bound to confirm_cancel in the JSON, kept apart from isCancelled above.
        /// </summary>
        [JsonProperty(PropertyName = "confirm_cancel")]
        public bool isCancelConfirmed { get; set;}

    }


}
