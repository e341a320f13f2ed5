/*
 * JSON model pairing a source_locale and a target_locale, both held as plain strings.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class LanguageDirection
    {
        [JsonProperty(PropertyName = "source_locale")] 
        public string sourceLocale { get; set; }

        [JsonProperty(PropertyName = "target_locale")]
        public string targetLocale { get; set; }
    }
}
