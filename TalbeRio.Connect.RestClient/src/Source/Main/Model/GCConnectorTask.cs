/*
 * Task record read from JSON: ids that tie it to a submission, job, node and content item, the
 * source and target locales, a state string, error and cancel flags, and three timestamps. Every
 * property binds to a snake_case key through JsonProperty. The DateTime fields are parsed by the
 * DateTimeConverter from the Handlers namespace. The two metadata maps are typed object, so
 * Json.NET fills them with primitives or JToken values that callers must cast or convert.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalbeRio.Connect.RestClient.Request;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json.Converters;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCConnectorTask
    {

        [JsonProperty(PropertyName = "submission_id")]
        public long submissionId { get; set;}
       
        [JsonProperty(PropertyName = "job_id")]
        public long jobId { get; set;}
      
        [JsonProperty(PropertyName = "task_id")]
        public long taskId { get; set;}

        /// <summary>
        /// Node and content ids are strings, while the submission, job and task ids above are
        /// longs.
        /// </summary>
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

        [JsonProperty(PropertyName = "state")]
        public string state { get; set;}
       
        [JsonProperty(PropertyName = "target_locale")]
        public Locale targetLocale { get; set;}

        [JsonProperty(PropertyName = "source_locale")]
        public Locale sourceLocale { get; set;}
       
        [JsonProperty(PropertyName = "submission_name")]
        public string submissionName { get; set;}

        /// <summary>
        /// DateTime is a value type, so when the key is absent the property keeps default(DateTime)
        /// rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "last_updated")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime lastUpdated { get; set;}

        /// <summary>
        /// Nested JSON objects in this map arrive as JObject and arrays as JArray, not as typed
        /// models.
        /// </summary>
        [JsonProperty(PropertyName = "metadata")]
        public Dictionary<String, Object> metadata { get; set;}

        [JsonProperty(PropertyName = "node_metadata")]
        public Dictionary<String, Object> nodeMetadata { get; set;}

        [JsonProperty(PropertyName = "error_message")]
        public string errorMessage { get; set;}

        [JsonProperty(PropertyName = "is_cancelled")]
        public bool isCancelled { get; set;}

        [JsonProperty(PropertyName = "is_error")]
        public bool isError { get; set;}
        
        /// <summary>
        /// The JSON key is confirm_cancel, even though the property name reads as a flag name.
        /// </summary>
        [JsonProperty(PropertyName = "confirm_cancel")]
        public bool isCancelConfirmed { get; set;}

        [JsonProperty(PropertyName = "path")]
        public string path { get; set;}

        /// <summary>
        /// Read as long here, while GCContent and GCFile read the same key as int.
        /// </summary>
        [JsonProperty(PropertyName = "sequence_number")]
        public long sequenceNumber { get; set;}

        [JsonProperty(PropertyName = "created_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime createdAt { get; set;}

        [JsonProperty(PropertyName = "completion_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime completionDate { get; set;}

        /// <summary>
        /// The JSON key is singular, but its value is a list of strings. GCSubmission reads the
        /// same key into a dictionary instead.
        /// </summary>
        [JsonProperty(PropertyName = "pd_submission_id")]
        public List<string> pdSubmissionIds { get; set;}

        [JsonProperty(PropertyName = "submitter")]
        public string submitter { get; set;}
        
        [JsonProperty(PropertyName = "connector_key")]
        public string connectorKey { get; set; }

        [JsonProperty(PropertyName = "connector_name")]
        public string connectorName { get; set; }
    }
}
