/*
 * Defines the request and response shapes for submitting content, and the operation that sends
 * them as a POST to content/submit. A caller builds a SubmissionsSubmitRequest through one of its
 * two validating constructors and sets any optional properties. It then passes the request with a
 * GCConfig to ContentSubmit, which fills in a missing connector key from the config. The base
 * operation reads the method, URL, body and response type from the four overrides. The reply's
 * data carries the new submission id and a list of job ids with their connector locales.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Operation
{
    /// <summary>
    /// Holds one request and exposes it to the base operation through the four overrides below.
    /// </summary>
    public class ContentSubmit : GCOperation
    {

        /// <summary>
        /// The five get-only properties can only be assigned by a constructor, so a request has
        /// passed the required-field checks before it exists. The settable properties are optional
        /// extras.
        /// </summary>
        public class SubmissionsSubmitRequest : GCRequest
        {
            [JsonProperty("submission_name")]
            public string submissionName { get; }
            [JsonProperty("due_date")]
            [JsonConverter(typeof(DateTimeConverter))]
            public DateTime dueDate { get; }
            [JsonProperty("content_list")]
            public string[] contentList { get; }
            [JsonProperty("source_locale")]
            public string sourceLocale { get; }
            [JsonProperty("target_locale")]
            public string[] targetLocales { get; }

            /// <summary>
            /// These optional fields stay null unless the caller sets them after construction.
            /// </summary>
            [JsonProperty("instructions")]
            public string instructions { get; set; }
            [JsonProperty("submitter")]
            public string submitter { get; set; }
            [JsonProperty("callback_url")]
            public string callbackUrl { get; set; }
            [JsonProperty("reference_file_list")]
            public List<string> referenceFileList { get; set; }
            [JsonProperty("attributes")]
            public Dictionary<string, object> attributes { get; set; }
            [JsonProperty("config")]
            public Dictionary<string, object> config { get; set; }

            /// <summary>
            /// Filled only by the second constructor, as the alternative to pairing contentList
            /// with targetLocales.
            /// </summary>
            [JsonProperty("content_list_locale")]
            public ContentLocales[] contentLocales { get; set; }

            [JsonProperty("owners_list")]
            public List<String> owners { get; set; }

            [JsonProperty("workflow")]
            public List<string> workflow { get; set; }

            /// <summary>
            /// Builds a request from a flat list of content ids plus target locales. Each check
            /// throws a plain Exception before any property is assigned, so a failed call leaves
            /// nothing half built; contentLocales stays null.
            /// </summary>
            public SubmissionsSubmitRequest(string submissionName, DateTime dueDate, string sourceLocale, string[] targetLocales, string[] contentList)
            {
                if (string.IsNullOrWhiteSpace(submissionName))
                {
                    throw new Exception("Submission Name is required");
                }

                // The due date is compared against local now. A date one hour before now throws,
                // while a date equal to now passes, because only a negative result is rejected.
                if (dueDate.CompareTo(DateTime.Now) < 0)
                {
                    throw new Exception("DueDate must be after current date");
                }

                if (string.IsNullOrWhiteSpace(sourceLocale))
                {
                    throw new Exception("Source Locale is required");
                }

                if (targetLocales == null || targetLocales.Length == 0)
                {
                    throw new Exception("At least one target locale is required");
                }

                if (contentList == null || contentList.Length == 0)
                {
                    throw new Exception("At least one ContentId is required");
                }

                this.submissionName = submissionName;
                this.dueDate = dueDate;
                this.sourceLocale = sourceLocale;
                this.targetLocales = targetLocales;
                this.contentList = contentList;
            }

            /// <summary>
            /// Alternative form that takes content-and-locale pairs. Here targetLocales and
            /// contentList stay null, and no target locale check is made.
            /// </summary>
            public SubmissionsSubmitRequest(string submissionName, DateTime dueDate, string sourceLocale, ContentLocales[] contentLocales)
            {
                if (string.IsNullOrWhiteSpace(submissionName))
                {
                    throw new Exception("Submission Name is required");
                }

                if (dueDate.CompareTo(DateTime.Now) < 0)
                {
                    throw new Exception("DueDate must be after current date");
                }

                if (string.IsNullOrWhiteSpace(sourceLocale))
                {
                    throw new Exception("Source Locale is required");
                }

                if (contentLocales == null || contentLocales.Length == 0)
                {
                    throw new Exception("At least one ContentLocale is required");
                }

                this.submissionName = submissionName;
                this.dueDate = dueDate;
                this.sourceLocale = sourceLocale;
                this.contentLocales = contentLocales;
            }


        }

        public class SubmissionsSubmitResponse : GCBasicResponse
        {
            [JsonProperty("response_data")]
            public SubmissionsSubmitResponseData ResponseData { get; set; }
        }

        public class SubmissionsSubmitResponseData : PageableResponseData
        {
            [JsonProperty("submission_id")]
            public long submissionId { get; set; }

            [JsonProperty("jobs")]
            public List<SubmissionSubmitJob> jobs { get; set; }
        }

        public class SubmissionSubmitJob
        {
            [JsonProperty("job_id")]
            public long jobId { get; set; }

            [JsonProperty("connector_locale")]
            public string connectorLocale { get; set; }
        }

        private const string REQUEST_URL = "content/submit";

        private const Method REQUEST_METHOD = Method.Post;

        private SubmissionsSubmitRequest request { get; set; }

        /// <summary>
        /// A null request throws NullReferenceException at the connectorKey check. A key already on
        /// the request is kept; only a null, empty or whitespace key is replaced from config, which
        /// changes the caller's request object.
        /// </summary>
        public ContentSubmit(GCConfig config, SubmissionsSubmitRequest request) : base(config)
        {
            this.request = request;

            if (string.IsNullOrWhiteSpace(request.connectorKey))
            {
                request.connectorKey = config.connectorKey;
            }
        }


        public override Method GetRequestMethod()
        {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl()
        {
            return REQUEST_URL;
        }

        public override object GetRequestObject()
        {
            return request;
        }

        public override Type GetResponseType()
        {
            return typeof(SubmissionsSubmitResponse);
        }
    }
}
