/*
 * Request body for a history check: a source locale, a list of target locales and a list of
 * content items. It inherits a list of connector keys from GCMultiConnectorRequest, so one request
 * can span several connectors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class CheckHistoryRequest: GCMultiConnectorRequest {
        [JsonProperty("source_locale")]
        public string sourceLocale { get; set; }

        [JsonProperty("target_locales")]
        public List<string> targetLocales { get; set; }

        /// <summary>
        /// Serialized under the key content, not items.
        /// </summary>
        [JsonProperty("content")]
        public List<HistoryItem> items { get; set; }

        public CheckHistoryRequest(string sourceLocale, List<string> targetLocales, List<HistoryItem> items) {
            this.sourceLocale = sourceLocale;
            this.targetLocales = targetLocales;
            this.items = items;
        }
    }

    /// <summary>
    /// One content item to look up, identified by its unique identifier and file type; both are
    /// plain settable strings with no checks.
    /// </summary>
    public class HistoryItem {
        [JsonProperty("unique_identifier")]
        public string uid { get; set; }

        [JsonProperty("file_type")]
        public string type { get; set; }
    }
}
