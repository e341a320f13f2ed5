/*
 * Filter for listing submissions: paging from PageableRequest plus attributes, statuses through
 * SubmissionStatusConverter, submission id, submitter, name, tags and integer flags. Only the
 * paging fields reach the inherited getParameters; the rest travel as JSON keys.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Request
{

    public class SubmissionListRequest : PageableRequest
    {
        /// <summary>
        /// A public field, not a property, which Json.NET serializes too. It is not set by the
        /// constructor, so it stays null unless assigned.
        /// </summary>
        [JsonProperty("attributes")]
        public Dictionary<string, object> attributes;

        [JsonProperty("state")]
        [JsonConverter(typeof(SubmissionStatusConverter))]
        public SubmissionStatus[] submissionStatuses { get; set; }

        [JsonProperty("submission_id")]
        [DefaultValue(0)]
        public long submissionId { get; set; }

        [JsonProperty("submitter")]
        public string submitter { get; set; }

        /// <summary>
        /// Plain ints, so an unset flag is 0 and cannot be told apart from an explicit 0.
        /// </summary>
        [JsonProperty("is_cancelled")]
        public int isCancelled { get; set; }

        [JsonProperty("is_error")]
        public int isError { get; set; }

        [JsonProperty("is_overdue")]
        public int isOverdue { get; set; }

        [JsonProperty("submission_name")]
        public string submissionName { get; set; }

        /// <summary>
        /// Tags go out as a JSON array under tags and stay null unless assigned.
        /// </summary>
        [JsonProperty("tags")]
        public List<string> tags { get; set; }

        [JsonProperty("is_redelivery")]
        public int isRedelivery { get; set; }

        /// <summary>
        /// The status parameter is spelled SubmissionStatuses, capitalized. Paging is passed to the
        /// base constructor and then assigned again with the same values. Name, tags, attributes
        /// and the flags are not constructor arguments.
        /// </summary>
        public SubmissionListRequest(uint pageNumber = 0, uint pageSize = 0,
            SubmissionStatus[] SubmissionStatuses = null, long submissionId = 0L, string submitter = null) : base(pageNumber, pageSize)
        {
            this.submissionStatuses = SubmissionStatuses;
            this.submissionId = submissionId;
            this.submitter = submitter;
            this.pageNumber = pageNumber;
            this.pageSize = pageSize;
        }
    }
}
