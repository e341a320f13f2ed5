/*
 * Request that names one job by id on top of the inherited connector key. Its getParameters adds
 * job_id to the map built by GCRequest.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Request
{
    
    public class JobRequest : GCRequest
    {
        [JsonProperty("job_id")]
        public long jobId { get; set; }

        public JobRequest(long jobId)
        {
            this.jobId = jobId;
        }

        /// <summary>
        /// Hides GCRequest.getParameters without the new keyword. job_id is added on every call,
        /// even when it is 0. Example: key k and jobId 42 give connector_key=k and job_id=42.
        /// </summary>
        public Dictionary<string, object> getParameters()
        {
            var parameters = base.getParameters();

            parameters.Add("job_id", jobId);

            return parameters;
        }
    }
}
