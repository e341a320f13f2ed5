using Newtonsoft.Json;
using System.Collections.Generic;


namespace TalbeRio.Connect.RestClient.Request {
	public class TaskRequest : GCRequest {

		/// <summary>
		/// ID representing Task specific request
		/// </summary>
		[JsonProperty("task_id")]
		public long taskId { get; }


		public TaskRequest(long taskId) : base() {
			this.taskId = taskId;
		}


		public Dictionary<string, object> getParameters() {
			// task_id is appended after the base entries; Add throws ArgumentException if the base
			// already returned that key.
			Dictionary<string, object> parameters = base.getParameters();
			// add after using reflection, to preserve variable sequence (json is not parsed when sent to REST API)
			parameters.Add("task_id", taskId);
			return parameters;
		}

	}
}
