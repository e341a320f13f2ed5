/*
 * Tells the service that a submission was created, pairing its numeric submission id with a
 * transport submission id under the given connector key.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class SubmissionCreatedRequest : GCRequest
    {
        [JsonProperty("submission_id")]
        public long submissionId { get; set; }

        [JsonProperty("transport_submission_id")]
        public string transportSubmissionId { get; set; }

        /// <summary>
        /// connectorKey is inherited from GCRequest. Passing it here means the key goes into the
        /// JSON body and into getParameters whenever it is not blank.
        /// </summary>
        public SubmissionCreatedRequest(long submissionId, string transportSubmissionId, string connectorKey)
        {
            this.submissionId = submissionId;
            this.transportSubmissionId = transportSubmissionId;
            this.connectorKey = connectorKey;
        }
    }
}
