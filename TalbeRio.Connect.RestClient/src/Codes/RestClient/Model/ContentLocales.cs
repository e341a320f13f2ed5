/*
 * A content id together with the list of its target locales.
 */
namespace TalbeRio.Connect.RestClient.Model
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ContentLocales
    {
        [JsonProperty("content_id")]
        public string contentId { get; set; }
        [JsonProperty("target_locale")]
        public List<string> targetLocales { get; set; }
    }
}
