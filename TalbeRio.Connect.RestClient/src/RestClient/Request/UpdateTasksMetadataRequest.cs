using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Sends one metadata hash together with the task ID list inherited from TasksRequest.
	/// </summary>
	public class UpdateTasksMetadataRequest : TasksRequest {

		/// <summary>
		/// A JSON hash which contains the key value pairs associated with the task
		/// </summary>
		[JsonProperty("task_metadata")]
		public Dictionary<string, object> metadata { get; set; }

		public UpdateTasksMetadataRequest(List<long> taskIds, Dictionary<string, object> metadata) : base(taskIds) {
			this.metadata = metadata;
		}
	}
}
