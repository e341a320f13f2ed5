/*
 * Request body pairing a string key with a value of any type; with no JsonProperty attributes,
 * Json.NET writes both fields under their own names, "key" and "value".
 */
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalbeRio.Connect.RestClient.Model
{
    public class DataStoreEntry : GCRequest
    {
        public string key;
        public object value;

        public DataStoreEntry(string key, object value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
