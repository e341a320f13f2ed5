/*
 * JSON model pairing a numeric task_id with a message string, each mapped by its JsonProperty
 * name.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class FailedTask
    {
        [JsonProperty(PropertyName = "task_id")]
        public long taskId { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string message { get; set; }
    }
}
