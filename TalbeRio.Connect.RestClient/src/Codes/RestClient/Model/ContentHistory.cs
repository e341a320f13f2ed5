/*
 * One content history record: last update time, version, identifier, task id, change-detection
 * data, and source and target connector locales.
 */
namespace TalbeRio.Connect.RestClient.Model
{
    using Handlers;
    using Newtonsoft.Json;
    using System;

    public class ContentHistory
    {
        /// <summary>
        /// Read and written as epoch milliseconds through DateTimeConverter, not as a date string.
        /// </summary>
        [JsonProperty("last_updated")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime lastUpdated { get; set; }
        [JsonProperty("version")]
        public string version { get; set; }
        [JsonProperty("unique_identifier")]
        public String uniqueIdentifier { get; set; }
        [JsonProperty("task_id")]
        public long taskId { get; set; }
        [JsonProperty("change_detection_data")]
        public string changeDetectionData { get; set; }
        [JsonProperty("source_connector_locale")]
        public String sourceLocale { get; set; }
        [JsonProperty("target_connector_locale")]
        public String targetLocale { get; set; }
    }
}
