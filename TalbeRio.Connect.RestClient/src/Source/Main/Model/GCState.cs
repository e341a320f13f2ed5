/*
 * JSON model of a workflow state: a state name, a numeric state number, and a last update time
 * parsed by the Handlers DateTimeConverter.
 */
using System;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCState
    {

        [JsonProperty(PropertyName = "state_name")]
        public string stateName { get; set; }

        [JsonProperty(PropertyName = "state_number")]
        public int stateNumber { get; set;}

        [JsonProperty(PropertyName = "last_update_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime lastUpdateDate { get; set; }

    }
}
