/*
 * JSON model pairing a file_type string with a nested node_type_metadata object read into
 * NodeTypeMetadata.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class FileType
    {
        [JsonProperty(PropertyName = "node_type_metadata")]
        public NodeTypeMetadata nodeTypeMetadata { get; set; }

        [JsonProperty(PropertyName = "file_type")]
        public string fileType { get; set; }
    }
}
