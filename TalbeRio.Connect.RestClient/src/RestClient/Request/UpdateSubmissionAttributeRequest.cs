/*
 * Submission request that adds an attribute dictionary; SubmissionRequest holds the submission id,
 * and the dictionary is stored exactly as passed in.
 */
using System.Collections.Generic;


namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Submission attribute update request
	/// </summary>
	public class UpdateSubmissionAttributeRequest : SubmissionRequest {

		public Dictionary<string, object> attributes { get; set; }


		public UpdateSubmissionAttributeRequest(long submissionId, Dictionary<string, object> attributes) : base(submissionId) {
			this.attributes = attributes;
		}
	}
}
