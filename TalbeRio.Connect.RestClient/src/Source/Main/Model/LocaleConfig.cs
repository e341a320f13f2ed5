/*
 * Locale mapping read from JSON. It links a label, a pd_locale and a connector_locale, flags
 * whether the locale is a source, and holds target rules and post-processing steps as untyped
 * nested collections.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class LocaleConfig
    {

        [JsonProperty(PropertyName = "locale_label")]
        public string localeLabel { get; set;}

        [JsonProperty(PropertyName = "pd_locale")]
        public string pdLocale { get; set;}

        [JsonProperty(PropertyName = "connector_locale")]
        public string connectorLocale { get; set;}

        [JsonProperty(PropertyName = "is_source")]
        public bool isSource { get; set;}

        /// <summary>
        /// The shape is a list of maps, where each map's values are further string-to-object maps,
        /// so every leaf needs a cast.
        /// </summary>
        [JsonProperty(PropertyName = "target_rules")]
        public List<Dictionary<string, Dictionary<string,Object>>> targetRules { get; set; }

        /// <summary>
        /// Each step is an untyped map, so nested values arrive as Json.NET tokens or primitives.
        /// </summary>
        [JsonProperty(PropertyName = "post_processing")]
        public List<Dictionary<string, Object>> postProcessing { get; set; }
    }
}
