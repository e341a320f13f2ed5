/*
 * Root for paged requests that carries a page number and a page size. getParameters turns them
 * into a map, leaving out any value of 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;

namespace TalbeRio.Connect.RestClient.Request
{
    public class PageableRequest
    {
        [JsonProperty("page_number")]
        [DefaultValue(0)]
        public uint pageNumber { get; set; }

        [JsonProperty("page_size")]
        [DefaultValue(0)]
        public uint pageSize { get; set; }

        public PageableRequest(uint pageNumber = 0, uint pageSize = 0)
        {
            this.pageNumber = pageNumber;
            this.pageSize = pageSize;
        }

        /// <summary>
        /// Builds a fresh map that holds only paging keys. Example: page 3, size 0 gives only
        /// page_number=3, and 0 and 0 give an empty map. uint rules out negative values.
        /// </summary>
        public Dictionary<string, object> getParameters()
        {
            var parameters = new Dictionary<string, object>();

            if (pageNumber > 0)
            {
                parameters.Add("page_number", pageNumber);
            }

            if (pageSize > 0)
            {
                parameters.Add("page_size", pageSize);
            }

            return parameters;
        }
    }
}
