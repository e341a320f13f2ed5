/*
 * Job record read from JSON. It holds submission and job ids, a source and target locale, the
 * nested state, a list of per-language jobs, and flags for cancelled, error and overdue.
 * Properties map snake_case keys through JsonProperty. The three timestamps go through the
 * Handlers DateTimeConverter and fall back to default(DateTime) when absent.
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
    public class GCJob
    {

        /// <summary>
        /// The state is a nested object with a name, a number and its own update date, not the
        /// plain string that GCConnectorTask uses.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public GCState state { get; set;}

        [JsonProperty(PropertyName = "submitter")]
        public string submitter { get; set; }

        [JsonProperty(PropertyName = "created_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime createdAt { get; set; }

        [JsonProperty(PropertyName = "translated_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime translatedDate { get; set; }

        /// <summary>
        /// A job with no due_date in the JSON keeps default(DateTime), so compare against that
        /// value rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "due_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime dueDate { get; set; }

        [JsonProperty(PropertyName = "submission_name")]
        public string submissionName { get; set; }

        [JsonProperty(PropertyName = "submission_id")]
        public long submissionId { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public long jobId { get; set; }

        [JsonProperty(PropertyName = "source_locale")]
        public Locale sourceLocale { get; set;}

        [JsonProperty(PropertyName = "target_locale")]
        public Locale targetLocale { get; set;}

        /// <summary>
        /// Each entry has its own state, target locale and job id. The list is null when the key is
        /// missing.
        /// </summary>
        [JsonProperty(PropertyName = "language_jobs")]
        public List<GCLanguageJob> languageJobs { get; set; }

        [JsonProperty(PropertyName = "is_cancelled")]
        public bool isCancelled { get; set;}

        [JsonProperty(PropertyName = "is_error")]
        public bool isError { get; set;}

        [JsonProperty(PropertyName = "is_overdue")]
        public bool isOverdue { get; set;}

        [JsonProperty(PropertyName = "connector_key")]
        public string connectorKey { get; set; }

    }


}
