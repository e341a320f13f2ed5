/*
 * Filter for searching jobs across several connectors, with paging inherited through
 * GCMultiConnectorPageableRequest. It adds statuses, submission and job ids, submitter, locale,
 * and four nullable flags that are null until the caller sets them.
 */
using System.ComponentModel;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class JobSearchRequest : GCMultiConnectorPageableRequest
    {
        [JsonProperty("state")]
        [JsonConverter(typeof(JobStatusConverter))]
        public JobStatus[] jobStatuses { get; set; }

        [JsonProperty("submission_id")]
        [DefaultValue(0)]
        public long submissionId { get; set; }

        /// <summary>
        /// The JSON key is spelled submissionName as it stands, unlike the snake_case keys beside
        /// it.
        /// </summary>
        [JsonProperty("submissionName")]
        public string submissionName { get; set; }

        [JsonProperty("job_id")]
        [DefaultValue(0)]
        public long jobId { get; set; }

        [JsonProperty("submitter")]
        public string submitter { get; set; }

        [JsonProperty("locale")]
        public string locale { get; set; }

        /// <summary>
        /// Nullable, so a flag can stay unset (null) as distinct from 0.
        /// </summary>
        [JsonProperty("is_cancelled")]
        public int? isCancelled { get; set; }

        [JsonProperty("is_error")]
        public int? isError { get; set; }

        [JsonProperty("is_overdue")]
        public int? isOverdue { get; set; }

        [JsonProperty("is_redelivery")]
        public int? isRedelivery { get; set; }

        /// <summary>
        /// No base constructor is named, so PageableRequest's defaults of 0 and 0 run first and are
        /// then overwritten by the two assignments below. The constructor does not set jobId,
        /// locale, submissionName or the flags.
        /// </summary>
        public JobSearchRequest(uint pageNumber = 0, uint pageSize = 0,
            JobStatus[] jobStatuses = null, long submissionId = 0L, string submitter = null)
        {
            this.jobStatuses = jobStatuses;
            this.submissionId = submissionId;
            this.submitter = submitter;
            this.pageNumber = pageNumber;
            this.pageSize = pageSize;
        }
    }
}
