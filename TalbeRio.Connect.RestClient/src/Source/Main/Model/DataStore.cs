/*
 * Request body carrying one string, which Json.NET writes under the key "datastore" because of the
 * field's JsonProperty attribute.
 */
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model
{
    public class DataStore : GCRequest
    {
        [JsonProperty(PropertyName = "datastore")] 
        public string dataStoreString;

        public DataStore(string dataStoreString)
        {
            this.dataStoreString = dataStoreString;
        }
    }
}
