/*
 * Per-language job entry read from JSON: its nested state, creation and translation timestamps
 * parsed by the Handlers DateTimeConverter, a target locale object and a numeric job id. GCJob and
 * GCSubmission hold these in their language_jobs lists.
 */
using System;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCLanguageJob
    {

        [JsonProperty(PropertyName = "state")]
        public GCState state { get; set;}

        [JsonProperty(PropertyName = "created_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime createdAt { get; set; }

        [JsonProperty(PropertyName = "translated_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime translatedDate { get; set; }

        [JsonProperty(PropertyName = "target_locale")]
        public Locale targetLocale { get; set;}

        [JsonProperty(PropertyName = "job_id")]
        public long jobId { get; set; }

    }
}
