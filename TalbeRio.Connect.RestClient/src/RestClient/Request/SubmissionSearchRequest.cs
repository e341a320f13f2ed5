using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Search filter for submissions. attributes is written as an array through
	/// DictionaryAsArrayConverter, and states go through SubmissionStatusConverter. The is_* flags
	/// are nullable ints, so null stays distinct from 0. submission_id declares 0 as its default,
	/// so Json.NET can omit it when the serializer ignores default values. searchConfigKeys is sent
	/// as search_attribute_keys.
	/// </summary>
	public class SubmissionSearchRequest : GCMultiConnectorPageableRequest {

		/// <summary>
		/// Submission attributes
		/// </summary>
		[JsonConverter(typeof(DictionaryAsArrayConverter))]
		[JsonProperty("attributes")]
		public Dictionary<string, object> attributes;


		/// <summary>
		/// Array of Submission states
		/// </summary>
		[JsonProperty("state")]
		[JsonConverter(typeof(SubmissionStatusConverter))]
		public SubmissionStatus[] submissionStatuses { get; set; }


		/// <summary>
		/// Unique ID representing the submission
		/// </summary>
		[JsonProperty("submission_id")]
		[DefaultValue(0)]
		public long submissionId { get; set; }


		/// <summary>
		/// Submission submitter
		/// </summary>
		[JsonProperty("submitter")]
		public string submitter { get; set; }


		/// <summary>
		/// Boolean to indicate if submission is cancelled
		/// </summary>
		[JsonProperty("is_cancelled")]
		public int? isCancelled { get; set; }


		/// <summary>
		/// Boolean to indicate if submission is error
		/// </summary>
		[JsonProperty("is_error")]
		public int? isError { get; set; }


		/// <summary>
		/// Boolean to indicate if submission is overdue
		/// </summary>
		[JsonProperty("is_overdue")]
		public int? isOverdue { get; set; }


		/// <summary>
		/// Submission name
		/// </summary>
		[JsonProperty("submission_name")]
		public string submissionName { get; set; }


		/// <summary>
		/// Array of tags that are associated with the submission
		/// </summary>
		[JsonProperty("tags")]
		public List<string> tags { get; set; }


		/// <summary>
		/// Boolean to indicate if submission is redelivery
		/// </summary>
		[JsonProperty("is_redelivery")]
		public int? isRedelivery { get; set; }


		/// <summary>
		/// Submission String
		/// </summary>
		[JsonProperty("search_string")]
		public string searchString { get; set; }


		/// <summary>
		/// Array of Submission metadata keys
		/// </summary>
		[JsonProperty("search_attribute_keys")]
		public List<string> searchConfigKeys { get; set; }

	}
}
