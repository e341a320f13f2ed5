/*
 * Request body base that carries a list of connector keys under connector_key instead of a single
 * key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class GCMultiConnectorRequest
    {
        [JsonProperty("connector_key")]
        public List<string> connectorIds { get; set; }
    }
}
