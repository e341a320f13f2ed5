/*
 * Request that names several tasks at once; the id list is stored by reference and serializes as
 * task_ids.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient.Request {
	public class TasksRequest : GCRequest {

		/// <summary>
		/// List of Task IDs
		/// </summary>
		[JsonProperty("task_ids")]
		public List<long> taskIds { get; }


		public TasksRequest(List<long> taskIds) : base() {
			this.taskIds = taskIds;
		}
	}
}
