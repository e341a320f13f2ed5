using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DateTimeConverter = TalbeRio.Connect.RestClient.Handlers.DateTimeConverter;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Search filters for tasks. The DateTimeConverter alias binds that name to the Handlers
	/// converter. Unset start and end dates are DateTime.MinValue; unless the serializer skips
	/// default values, they are sent as -62135596800000. The int? flags and reference filters stay
	/// null when unset. DefaultValue(0) on submissionId only matters when default values are
	/// skipped, in which case 0 is left out.
	/// </summary>
	public class TaskSearchRequest : GCMultiConnectorPageableRequest {

		/// <summary>
		/// Array of Task states
		/// </summary>
		[JsonProperty("state")]
		[JsonConverter(typeof(TaskStatusConverter))]
		public TaskStatus[] statuses { get; set; }


		/// <summary>
		/// Task source locale
		/// </summary>
		[JsonProperty("source_locale")]
		public string sourceLocale { get; set; }


		/// <summary>
		/// Task target locale
		/// </summary>
		[JsonProperty("target_locales")]
		public List<string> targetLocales { get; set; }


		/// <summary>
		/// Unique ID representing the submission
		/// </summary>
		[JsonProperty("submission_id")]
		[DefaultValue(0)]
		public long submissionId { get; set; }


		/// <summary>
		/// Array of Task unique Identifiers
		/// </summary>
		[JsonProperty("unique_identifiers")]
		public string[] uniqueIdentifiers { get; set; }


		/// <summary>
		/// Boolean to indicate if task is cancelled
		/// </summary>
		[JsonProperty("is_cancelled")]
		public int? isCancelled { get; set; }


		/// <summary>
		/// Boolean to indicate if task is error
		/// </summary>
		[JsonProperty("is_error")]
		public int? isError { get; set; }


		/// <summary>
		/// Boolean to indicate if task is confirmed cancel
		/// </summary>
		[JsonProperty("confirm_cancel")]
		public int? isCancelConfirmed { get; set; }


		/// <summary>
		/// Submission name
		/// </summary>
		[JsonProperty("submission_name")]
		public string submissionName { get; set; }


		/// <summary>
		/// Task Path
		/// </summary>
		[JsonProperty("path")]
		public string path { get; set; }


		/// <summary>
		/// Task submitter
		/// </summary>
		[JsonProperty("submitter")]
		public string submitter { get; set; }


		/// <summary>
		/// Task search String
		/// </summary>
		[JsonProperty("search_string")]
		public string searchString { get; set; }


		/// <summary>
		/// Array of Task metadata keys
		/// </summary>
		[JsonProperty("search_meta_keys")]
		public List<string> searchMetadataKeys { get; set; }


		/// <summary>
		/// Time at which to start collecting Tasks
		/// </summary>
		[JsonProperty("start_date")]
		[JsonConverter(typeof(DateTimeConverter))]
		public DateTime creationStartDate { get; set; }
		

		/// <summary>
		/// Time at which to stop collecting Tasks
		/// </summary>		
		[JsonProperty("end_date")]
		[JsonConverter(typeof(DateTimeConverter))]
		public DateTime creationEndDate { get; set; }
	}
}
