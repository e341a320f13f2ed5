/*
 * Node type metadata read from JSON. It holds a rule file path, an icon URL, a default extension,
 * and a nested classifier. The classifier has a list of patterns, each pairing a regex with a
 * classifier value, plus a default classifier.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class NodeTypeMetadata
    {
        [JsonProperty(PropertyName = "cd_rule_file_path")]
        public string cdRuleFilePath { get; set; }

        [JsonProperty(PropertyName = "pd_classifier")]
        public PdClassifier pdClassifier { get; set; }

        [JsonProperty(PropertyName = "icon_url")]
        public string iconUrl { get; set; }

        [JsonProperty(PropertyName = "default_extension")]
        public string defaultExtension { get; set; }
    }

    /// <summary>
    /// Groups the classifier_patterns list with the default_classifier string. The list is null
    /// when the JSON omits it.
    /// </summary>
    public class PdClassifier
    {
        [JsonProperty(PropertyName = "classifier_patterns")]
        public List<ClassifierPattern> classifierPatterns { get; set; }

        [JsonProperty(PropertyName = "default_classifier")]
        public string defaultClassifier { get; set; }

    }

    /// <summary>
    /// One pair of a classifier value and a regex pattern, both stored as raw strings and not
    /// compiled here.
    /// </summary>
    public class ClassifierPattern
    {
        [JsonProperty(PropertyName = "classifier_value")]
        public string classifierValue { get; set; }

        [JsonProperty(PropertyName = "regex_pattern")]
        public string regexPattern { get; set; }
    }

}
