using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request {
	public class WordcountRequest : GCRequest {

		/// <summary>
		/// ID of Job for which wordcount is requested
		/// </summary>
		[JsonProperty("job_id")]
		public long jobId { get; }


		/// <summary>
		/// Carries just the job ID; jobId is read-only once constructed.
		/// </summary>
		public WordcountRequest(long jobId) : base() {
			this.jobId = jobId;
		}


	}
}
