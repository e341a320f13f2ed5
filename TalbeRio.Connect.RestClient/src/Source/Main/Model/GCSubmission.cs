/*
 * Submission record read from JSON. It holds the id and name, submitter, nested state, source
 * locale, language jobs, flags for cancelled, error and overdue, and config and attribute maps.
 * Properties map snake_case keys through JsonProperty. The dates use the Handlers
 * DateTimeConverter.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCSubmission
    {
        [JsonProperty(PropertyName = "state")]
        public GCState state { get; set;}

        [JsonProperty(PropertyName = "submitter")]
        public string submitter { get; set; }

        [JsonProperty(PropertyName = "created_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime createdAt { get; set; }

        [JsonProperty(PropertyName = "due_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime dueDate { get; set; }

        [JsonProperty(PropertyName = "submission_name")]
        public string submissionName { get; set; }

        [JsonProperty(PropertyName = "submission_id")]
        public long submissionId { get; set; }

        /// <summary>
        /// The Handlers DictionaryAsArrayConverter reads this key into a string-to-string
        /// dictionary, whereas GCConnectorTask reads the same key as a list of strings.
        /// </summary>
        [JsonProperty(PropertyName = "pd_submission_id")]
        [JsonConverter(typeof(DictionaryAsArrayConverter))]
        public Dictionary<string, string> pdSubmissionIds { get; set;}

        [JsonProperty(PropertyName = "source_locale")]
        public Locale sourceLocale { get; set;}

        [JsonProperty(PropertyName = "language_jobs")]
        public List<GCLanguageJob> languageJobs { get; set; }

        [JsonProperty(PropertyName = "is_cancelled")]
        public bool isCancelled { get; set;}

        [JsonProperty(PropertyName = "is_error")]
        public bool isError { get; set;}

        [JsonProperty(PropertyName = "is_overdue")]
        public bool isOverdue { get; set;}

        /// <summary>
        /// The config and attributes maps are typed object, so nested values arrive as Json.NET
        /// tokens or primitives.
        /// </summary>
        [JsonProperty(PropertyName = "config")]
        public Dictionary<string, Object> config { get; set; }

        [JsonProperty(PropertyName = "attributes")]
        public Dictionary<string, Object> attributes { get; set;}

        [JsonProperty(PropertyName = "connector_key")]
        public string connectorKey { get; set; }
    }
}
