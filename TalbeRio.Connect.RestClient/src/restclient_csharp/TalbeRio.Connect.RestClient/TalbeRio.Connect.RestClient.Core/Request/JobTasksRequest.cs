/*
 * Filter for fetching a job's tasks: task statuses through TaskStatusConverter, locale, submission
 * id, identifier lists, integer flags and a metadata dictionary. It sits on
 * ConnectorPageableRequest, whose getParameters returns only the connector key and paging, none of
 * these filters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class JobTasksRequest : ConnectorPageableRequest
    {
        [JsonProperty("state")]
        [JsonConverter(typeof(TaskStatusConverter))]
        public TaskStatus[] statuses { get; set; }

        [JsonProperty("locale")]
        public string locale { get; set; }

        [JsonProperty("submission_id")]
        [DefaultValue(0)]
        public long submissionId { get; set; }

        /// <summary>
        /// unique_identifiers and content_ids are separate arrays. Either may stay null.
        /// </summary>
        [JsonProperty("unique_identifiers")]
        public string[] uniqueIdentifiers { get; set; }

        [JsonProperty("content_ids")]
        public string[] contentIds { get; set; }

        [JsonProperty("is_cancelled")]
        public int isCancelled { get; set; }

        [JsonProperty("is_error")]
        public int isError { get; set; }

        /// <summary>
        /// The property name differs from the JSON key: it is written as confirm_cancel.
        /// </summary>
        [JsonProperty("confirm_cancel")]
        public int isCancelConfirmed { get; set; }

        [JsonProperty("metadata")]
        public Dictionary<string, object> metadata { get; set; }

        /// <summary>
        /// Paging is fixed at 0 and 0 here, so it is off until pageNumber or pageSize is set
        /// through the properties. The integer flags and metadata are not constructor arguments.
        /// </summary>
        public JobTasksRequest(TaskStatus[] statuses = null, string locale = null, long submissionId = 0, string[] uniqueIdentifiers = null, string[] contentIds = null) : base(0,0)
        {
            this.statuses = statuses;
            this.locale = locale;
            this.submissionId = submissionId;
            this.uniqueIdentifiers = uniqueIdentifiers;
            this.contentIds = contentIds;
        }
    }

}
