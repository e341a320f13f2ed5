/*
 * Payload for sending a notification message that can be tied to a job and a task. Only the
 * message is set by the constructor; jobId and taskId stay 0 and subject stays null until
 * assigned.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class NotifyRequest : GCRequest
    {
        [JsonProperty("job_id")]
        public long jobId { get; set; }

        [JsonProperty("task_id")]
        public long taskId { get; set; }

        [JsonProperty("subject")]
        public string subject { get; set; }

        [JsonProperty("message")]
        public string message { get; set; }

        public NotifyRequest(string message)
        {
            this.message = message;
        }
    }
}
