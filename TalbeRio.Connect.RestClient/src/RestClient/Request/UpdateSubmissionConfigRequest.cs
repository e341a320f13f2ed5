/*
 * Submission request that adds a config dictionary; SubmissionRequest holds the submission id, and
 * the given dictionary is stored as is, including null.
 */
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Submission specific request
	/// </summary>
	public class UpdateSubmissionConfigRequest : SubmissionRequest {

		public Dictionary<string, object> config { get; set; }


		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateSubmissionConfigRequest(long submissionId, Dictionary<string, object> config) : base(submissionId) {
			this.config = config;
		}


	}
}
