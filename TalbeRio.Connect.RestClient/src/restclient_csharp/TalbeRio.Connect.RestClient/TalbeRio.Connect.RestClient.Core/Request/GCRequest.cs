/*
 * Root request type that holds one optional connector key. getParameters turns it into a parameter
 * map, and subclasses start their own maps from that.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class GCRequest
    {
        [JsonProperty("connector_key")]
        public string connectorKey { get; set; }

        public Dictionary<string, object> getParameters()
        {
            var parameters = new Dictionary<string, object>();

            // A null, empty or whitespace key is left out, so the map can come back empty.
            if(!string.IsNullOrWhiteSpace(connectorKey))
            {
                parameters.Add("connector_key", connectorKey);
            }

            return parameters;
        }
    }
}
