/*
 * Adds a list of connector keys, sent under connector_key, to the paging fields of
 * PageableRequest.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class GCMultiConnectorPageableRequest: PageableRequest
    {
        [JsonProperty("connector_key")]
        public List<string> connectorIds { get; set; }
    }
}
