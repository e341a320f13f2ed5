/*
 * Shared status and message envelope. APiUtils reads every reply into it to check status before
 * deserializing the full type; MessageResponse adds raw response_data, and PageableResponseData
 * carries paging counts.
 */
using System;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Handlers
{
    public class GCBasicResponse
    {
        /// <summary>
        /// Stays 0 when the JSON has no status field; doDownload treats 0 as not an error.
        /// </summary>
        public int status { get; set; }
        public String message { get; set; }

        public GCBasicResponse()
        {

        }

        public GCBasicResponse(String message, int status)
        {
            this.status = status;
            this.message = message;
        }

    }

    public class MessageResponse : GCBasicResponse
    {
        [JsonProperty("response_data")]
        public Object ResponseData { get; set; }

        public MessageResponse() : base()
        {
        }
    }

    public class PageableResponseData
    {
        [JsonProperty("current_page_number")]
        public int currentPageNumber { get; set; }

        [JsonProperty("total_records_count")]
        public int totalRecordsCount { get; set; }

        [JsonProperty("total_result_pages_count")]
        public int totalResultPagesCount { get; set; }
    }
}
