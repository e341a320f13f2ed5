/*
 * Describes a node-based job submission in two forms. Json.NET attributes name each property for
 * direct serialization of the object, and getParameters builds a separate key/value dictionary on
 * top of the base request's parameters. Before storing anything, the constructor rejects a missing
 * job name, a past due date, a blank source locale, and empty target or node collections. A
 * constructed instance therefore starts out with those required values. The optional fields can be
 * changed through their setters at any time before getParameters runs.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    public class JobSubmitNodesRequest : GCRequest
    {
        [JsonProperty("job_name")]
        public string jobName { get; }

        /// <summary>
        /// DateTimeConverter controls the due date's text only for direct serialization of the
        /// object.
        /// </summary>
        [JsonProperty("due_date")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime dueDate { get; }

        [JsonProperty("instructions")]
        public string instructions { get; set; }

        [JsonProperty("source_locale")]
        public string sourceLocale { get; }

        [JsonProperty("target_locale")]
        public string[] targetLocales { get; }

        /// <summary>
        /// When the object itself is serialized, the node list appears under tasks_list;
        /// getParameters uses the key nodes_list for the same data.
        /// </summary>
        [JsonProperty("tasks_list")]
        public List<GCNode> nodesList { get; }

        [JsonProperty("submitter")]
        public string submitter { get; set; }

        [JsonProperty("callback_url")]
        public string callbackUrl { get; set; }

        [JsonProperty("attributes")]
        public Dictionary<string, object> attributes { get; set; }

        [JsonProperty("config")]
        public string config { get; set; }

        public JobSubmitNodesRequest(string jobName,
            DateTime dueDate, string sourceLocale, string[] targetLocales, List<GCNode> nodes, 
            string instructions = null, string submitter = null, Dictionary<string, object> attributes = null, string config = null)
        {

            if(string.IsNullOrWhiteSpace(jobName))
            {
                throw new Exception("Job Name is required");
            }

            // The comparison is against local DateTime.Now and ignores Kind, so a UTC due date is
            // compared by its raw ticks.
            if(dueDate.CompareTo(DateTime.Now) < 0)
            {           
                throw new Exception("DueDate must be after current date");
            }

            if (string.IsNullOrWhiteSpace(sourceLocale))
            {
                throw new Exception("Source Locale is required");
            }

            if(targetLocales == null || targetLocales.Length == 0)
            {
                throw new Exception("At least one target locale is required");
            }

            if(nodes == null || nodes.Count <= 0)
            {
                throw new Exception("At least one Node is required");
            }

            this.jobName = jobName;
            this.dueDate = dueDate;
            this.sourceLocale = sourceLocale;
            this.targetLocales = targetLocales;
            // The list is stored by reference, so clearing the caller's list after construction
            // would make getParameters send an empty array despite the check above.
            this.nodesList = nodes;
            this.instructions = instructions;
            this.submitter = submitter;
            this.attributes = attributes;
            this.config = config;
        }

        public Dictionary<string, object> getParameters()
        {
            // The base parameters come first, and adding a key they already contain makes
            // Dictionary.Add throw an ArgumentException.
            var parameters = base.getParameters();

            parameters.Add("job_name", jobName);
            parameters.Add("due_date", dueDate);
            parameters.Add("source_lang", sourceLocale);
            // Target locales are sent as one JSON array string, for example ["en-US"] for a single
            // locale.
            parameters.Add("target_locale", JsonConvert.SerializeObject(targetLocales));
            parameters.Add("nodes_list", JsonConvert.SerializeObject(nodesList));

            if(!string.IsNullOrWhiteSpace(instructions))
            {
                parameters.Add("instructions", instructions);
            }

            if(!string.IsNullOrWhiteSpace(submitter))
            {
                parameters.Add("submitter", submitter);
            }

            if (!string.IsNullOrWhiteSpace(callbackUrl))
            {
                parameters.Add("callback_url", callbackUrl);
            }

            // Attributes are JSON-encoded as a whole. For example, a dictionary with priority = 2
            // becomes the string {"priority":2}, and an empty dictionary is left out.
            if (attributes != null && attributes.Count > 0)
            {
                parameters.Add("attributes", JsonConvert.SerializeObject(attributes));
            }

            if (!string.IsNullOrWhiteSpace(config))
            {
                parameters.Add("config", config);
            }

            return parameters;
        }
    }

}
