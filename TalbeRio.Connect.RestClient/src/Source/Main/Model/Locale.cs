/*
 * Locale as read from JSON: a locale code string and its display name.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class Locale
    {

        [JsonProperty(PropertyName = "locale")]
        public string locale {get; set;}

        [JsonProperty(PropertyName = "locale_display_name")]
        public string localeDisplayName { get; set; }
    }
}
