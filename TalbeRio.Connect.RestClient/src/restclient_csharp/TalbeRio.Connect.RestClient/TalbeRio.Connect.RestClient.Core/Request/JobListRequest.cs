/*
 * Filter for listing jobs: paging from PageableRequest plus job statuses, submission id,
 * submitter, locale and three integer flags. Statuses are written under state through
 * JobStatusConverter. Only paging reaches the inherited getParameters.
 */
using System.ComponentModel;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class JobListRequest : PageableRequest
    {
        /// <summary>
        /// The array is handed to JobStatusConverter as a whole, so the wire form of state depends
        /// on that converter.
        /// </summary>
        [JsonProperty("state")]
        [JsonConverter(typeof(JobStatusConverter))]
        public JobStatus[] jobStatuses { get; set; }

        [JsonProperty("submission_id")]
        [DefaultValue(0)]
        public long submissionId { get; set; }

        [JsonProperty("submitter")]
        public string submitter { get; set; }

        [JsonProperty("locale")]
        public string locale { get; set; }

        /// <summary>
        /// Plain ints, so an unset flag holds 0 and cannot be told apart from an explicit 0.
        /// </summary>
        [JsonProperty("is_cancelled")]
        public int isCancelled { get; set; }

        [JsonProperty("is_error")]
        public int isError { get; set; }

        [JsonProperty("is_overdue")]
        public int isOverdue { get; set; }

        /// <summary>
        /// The paging arguments go to the base constructor and are then assigned again, which
        /// leaves the same values. All arguments are optional, so new JobListRequest() gives page
        /// 0, size 0 and no status filter.
        /// </summary>
        public JobListRequest(uint pageNumber = 0, uint pageSize = 0,
            JobStatus[] jobStatuses = null, long submissionId = 0L, string submitter = null) : base(pageNumber, pageSize)
        {
            this.jobStatuses = jobStatuses;
            this.submissionId = submissionId;
            this.submitter = submitter;
            this.pageNumber = pageNumber;
            this.pageSize = pageSize;
        }
    }
}
