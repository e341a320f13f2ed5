/*
 * Content item record read from JSON. It holds its ids, the owning connector instance, path and
 * sequence number, audit fields with two converted timestamps, status, translatability, and
 * preview and context URLs. Properties map snake_case keys through JsonProperty. The timestamps go
 * through the Handlers DateTimeConverter. The fields match GCFile's, except that this class has no
 * target_context_url.
 */
using System;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

namespace TalbeRio.Connect.RestClient.Model
{
    public class GCContent
    {

        /// <summary>
        /// Two separate identifiers exist: this one comes from _id, and contentId comes from
        /// content_id.
        /// </summary>
        [JsonProperty(PropertyName = "_id")]
        public string id { get; set; }

        [JsonProperty(PropertyName = "content_id")]
        public string contentId { get; set; }

        [JsonProperty(PropertyName = "connector_instance_id")]
        public long connectorInstanceId { get; set; }

        [JsonProperty(PropertyName = "submitter")]
        public string submitter { get; set; }

        [JsonProperty(PropertyName = "path")]
        public string path { get; set; }

        /// <summary>
        /// This is an Int32, so a JSON number above 2147483647 cannot be read into it, although
        /// GCConnectorTask reads the same key as long.
        /// </summary>
        [JsonProperty(PropertyName = "sequence_number")]
        public int sequenceNumber { get; set; }

        [JsonProperty(PropertyName = "updated_by")]
        public string updatedBy { get; set; }

        [JsonProperty(PropertyName = "created_by")]
        public string createdBy { get; set; }

        /// <summary>
        /// If the key is absent, the property keeps default(DateTime) because it cannot be null.
        /// </summary>
        [JsonProperty(PropertyName = "updated_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime updatedAt { get; set; }

        [JsonProperty(PropertyName = "created_at")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime createdAt { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string status { get; set; }

        [JsonProperty(PropertyName = "is_translatable")]
        public bool isTranslatable { get; set; }

        /// <summary>
        /// Typed as a plain string here, whereas the task models read node_metadata as a
        /// dictionary.
        /// </summary>
        [JsonProperty(PropertyName = "node_metadata")]
        public string nodeMetadata { get; set; }

        [JsonProperty(PropertyName = "file_type")]
        public string fileType { get; set; }

        [JsonProperty(PropertyName = "unique_identifier")]
        public string uniqueIdentifier { get; set; }

        [JsonProperty(PropertyName = "public_preview_url")]
        public string publicPreviewUrl { get; set; }

        [JsonProperty(PropertyName = "context_url")]
        public string contextUrl { get; set; }

        [JsonProperty(PropertyName = "pd_classifier")]
        public string pdClassifier { get; set; }

        [JsonProperty(PropertyName = "file_path")]
        public string filePath { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }

    }
}
