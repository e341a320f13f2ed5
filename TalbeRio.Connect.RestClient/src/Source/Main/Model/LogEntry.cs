/*
 * Log record sent as JSON. The constructor takes level, timestamp, message and origin, and checks
 * the level against a fixed set. The other fields, such as the guid, method, class, data,
 * stacktrace, job and submission ids and error details, are set afterwards through their setters.
 * The timestamp goes through the Handlers DateTimeConverter.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using TalbeRio.Connect.RestClient.Request;

namespace TalbeRio.Connect.RestClient.Model
{
    public class LogEntry
    {
        
        [JsonProperty(PropertyName = "guid")]
        public string guid { get; set; }

        [JsonProperty(PropertyName = "method")]
        public string method { get; set; }

        [JsonProperty(PropertyName = "origin")]
        public string origin { get; set; }

        /// <summary>
        /// The JSON key is the word class, which is reserved in C#, so the property is named
        /// className.
        /// </summary>
        [JsonProperty(PropertyName = "class")]
        public string className { get; set; }

        [JsonProperty(PropertyName = "data")]
        public Dictionary<string, Object> data { get; set; }

        [JsonProperty(PropertyName = "level")]
        public string level { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime timestamp { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string message { get; set; }

        [JsonProperty(PropertyName = "stacktrace")]
        public string stacktrace { get; set; }

        /// <summary>
        /// Job and submission ids are strings here, unlike the long ids on the task and job models.
        /// </summary>
        [JsonProperty(PropertyName = "jobid")]
        public string jobId { get; set; }

        [JsonProperty(PropertyName = "submission_id")]
        public string submissionId { get; set; }

        [JsonProperty(PropertyName = "errordetails")]
        public string errorDetails { get; set; }
        
        /// <summary>
        /// The level is compared case-insensitively against debug, info, warn and error. Any other
        /// value throws before a field is set. A null level fails every Equals check and throws
        /// too, so ToLower is never reached with null. Example: "WARN" passes and is stored as
        /// "warn", while "trace" throws.
        /// </summary>
        public LogEntry(string level, DateTime timestamp, string message, string origin)
        {
            if (!"info".Equals(level, StringComparison.OrdinalIgnoreCase) && !"debug".Equals(level, StringComparison.OrdinalIgnoreCase) && !"warn".Equals(level, StringComparison.OrdinalIgnoreCase) && !"error".Equals(level, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Level must be one of [debug, info, warn, error]");
            }

            // Lowercasing here makes the stored level match the spelling of the list regardless of
            // the input's case.
            this.level = level.ToLower();
            this.timestamp = timestamp;
            this.message = message;
            this.origin = origin;
        }
    }
}
