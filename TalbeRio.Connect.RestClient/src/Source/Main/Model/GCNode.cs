/*
 * Node description built in code. Its constructor rejects a missing id, name or type, then fills
 * the node_id, name and node_type properties, which have no setters. The classifier and metadata
 * are optional and may stay null. JsonProperty attributes give the snake_case keys used when the
 * object is serialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCNode
    {
        [JsonProperty(PropertyName = "node_id")]
        public string nodeId { get;  }

        [JsonProperty(PropertyName = "name")]
        public string name { get; }

        [JsonProperty(PropertyName = "node_type")]
        public string nodeType { get; }

        [JsonProperty(PropertyName = "pd_classifier")]
        public string pdClassifier { get; set; }

        [JsonProperty(PropertyName = "node_metadata")]
        public Dictionary<string, object> metadata { get; set; }

        /// <summary>
        /// The checks run in the order id, name, type, and the first failure throws before any
        /// field is set. Whitespace-only counts as missing. Example: new GCNode("a1", "  ", "html")
        /// throws "Name is required". fileId is stored as nodeId and fileType as nodeType.
        /// </summary>
        public GCNode(string fileId, string name, string fileType, string pdClassifier = null, Dictionary<string, object> metadata = null)
        {
            if (string.IsNullOrWhiteSpace(fileId)) {
                throw new Exception("FileId is required");
            }   
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("Name is required");
            }
            if (string.IsNullOrWhiteSpace(fileType))
            {
                throw new Exception("File type is required");
            }

            this.nodeId = fileId;
            this.name = name;
            this.nodeType = fileType;
            // Both optional arguments default to null and are stored unchanged.
            this.pdClassifier = pdClassifier;
            this.metadata = metadata;
        }
    }

}
