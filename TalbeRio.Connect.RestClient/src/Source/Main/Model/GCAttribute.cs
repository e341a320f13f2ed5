/*
 * Attribute definition read from JSON. The snake_case keys map through JsonProperty. The members
 * enabled, values, type, key and name have no attribute, so they bind by their own names, which
 * Json.NET matches case-insensitively when reading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCAttribute
    {
        [JsonProperty(PropertyName = "_id")]
        public string id { get; set; }

        [JsonProperty(PropertyName = "default_value")]
        public string defaultValue { get; set; }

        [JsonProperty(PropertyName = "is_mandatory")]
        public bool isMandatory { get; set; }

        [JsonProperty(PropertyName = "is_summary_page_enabled")]
        public bool isSummaryPageEnabled { get; set; }

        [JsonProperty(PropertyName = "is_searchable")]
        public bool isSearchable { get; set; }

        public bool enabled { get;  set; }

        [JsonProperty(PropertyName = "is_multiselect")]
        public bool isMultiselect  { get; set; }

        /// <summary>
        /// The list stays null when the JSON has no values key, so callers iterating it must check
        /// first.
        /// </summary>
        public List<string> values { get; set; }
        public string type { get; set; }
        public string key { get; set; }
        public string name { get; set; }
    }
}
