/*
 * Task request that carries an error report: TaskRequest holds the task id, and the message and
 * optional stack trace serialize as error_message and error_stacktrace.
 */
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request {
	public class TaskErrorRequest : TaskRequest {

		public TaskErrorRequest(long taskId, string errorMessage) : base(taskId) {
			this.errorMessage = errorMessage;
		}

		/// <summary>
		/// Same as the two-argument form, but also sets the stack trace.
		/// </summary>
		public TaskErrorRequest(long taskId, string errorMessage, string errorStacktrace) : base(taskId) {
			this.errorMessage = errorMessage;
			this.errorStacktrace = errorStacktrace;
		}


		[JsonProperty("error_message")]
		public string errorMessage { get; set; }


		[JsonProperty("error_stacktrace")]
		public string errorStacktrace { get; set; }
	}
}
