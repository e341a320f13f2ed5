/*
 * Request body that asks for the history of one content item, given by its unique identifier and
 * file type, from a source locale into a list of target locales. It inherits a settable connector
 * key from GCRequest.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class ContentHistoryRequest: GCRequest {
        /// <summary>
        /// The four properties are get-only and are set only by the constructor. Json.NET still
        /// writes them out under the keys shown.
        /// </summary>
        [JsonProperty("unique_identifier")]
        public string uniqueIdentifier { get; }

        [JsonProperty("file_type")]
        public string fileType { get; }

        [JsonProperty("source_locale")]
        public string sourceLocale { get; }

        [JsonProperty("target_locales")]
        public List<string> targetLocales { get; }

        public ContentHistoryRequest(string uniqueIdentifier, string fileType, string sourceLocale, List<string> targetLocales) {
            this.uniqueIdentifier = uniqueIdentifier;
            this.fileType = fileType;
            this.sourceLocale = sourceLocale;
            this.targetLocales = targetLocales;
        }
    }
}
