using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Submission specific request
	/// </summary>
	public class SubmissionRequest : GCRequest {

		/// <summary>
		/// Unique ID representing the submission
		/// </summary>
		[JsonProperty("submission_id")]
		public long submissionId { get; set; }


		/// <summary>
		/// Constructor
		/// </summary>
		public SubmissionRequest(long submissionId) : base() {
			this.submissionId = submissionId;
		}


		/// <summary>
		/// Convert request to dictionary
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> getParameters() {
			// If the base parameters already hold "submission_id", the Add below throws
			// ArgumentException, so the base must never emit that key.
			Dictionary<string, object> parameters = base.getParameters();
			// add after using reflection, to preserve variable sequence (json is not parsed when sent to REST API)
			parameters.Add("submission_id", submissionId);
			return parameters;
		}
	}
}
