/*
 * Pairs a connector's key and name, mapped to the JSON fields connector_key and connector_name.
 */
namespace TalbeRio.Connect.RestClient.Model
{
    using Newtonsoft.Json;

    public class Connector
    {
        [JsonProperty("connector_key")]
        public string ConnectorKey { get; set; }

        [JsonProperty("connector_name")]
        public string ConnectorName { get; set; }

        /// <summary>
        /// The only constructor, so deserialization must pass both values to it.
        /// </summary>
        public Connector(string connectorKey, string connectorName)
        {
            ConnectorKey = connectorKey;
            ConnectorName = connectorName;
        }

    }
}
