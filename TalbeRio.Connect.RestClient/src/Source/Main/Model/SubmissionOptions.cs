/*
 * JSON model listing the attribute definitions and the config definitions available for a
 * submission, both as lists of GCAttribute.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class SubmissionOptions
    {
        [JsonProperty(PropertyName = "attributes")]
        public List<GCAttribute> attributes { get; set; }

        [JsonProperty(PropertyName = "config")]
        public List<GCAttribute> config { get; set; }
    }
}
