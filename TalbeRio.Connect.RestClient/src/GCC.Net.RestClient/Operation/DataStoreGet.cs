/*
 * Describes a parameterless GET to the "datastore" endpoint: it sends no parameters and no request
 * object, and names a nested response type that Json.NET fills with the returned datastore string.
 */
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Operation;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace GCC.Net.Operation
{
    public class DataStoreGet : GCParametersOperation
    {
        private const string REQUEST_URL = ("datastore");        
        private const Method REQUEST_METHOD = Method.GET;

        public DataStoreGet(GCConfig config) : base(config)
        {
        }

        /// <summary>
        /// Returns a fresh empty dictionary on each call, so this operation supplies no parameters.
        /// </summary>
        public override Dictionary<string, object> parameters()
        {
            return new Dictionary<string, object>();
        }

        public override Method GetRequestMethod()
        {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl()
        {
            return REQUEST_URL;
        }

        public override object GetRequestObject()
        {
            // A null request object matches a GET that has no payload.
            return null;
        }
        public override Type GetResponseType()
        {
            return typeof(ConnectorsDataStoreGetResponse);
        }

        public class ConnectorsDataStoreGetResponse : GCBasicResponse
        {
            /// <summary>
            /// Required.Always makes Json.NET throw during deserialization if "response_data" is
            /// missing or null.
            /// </summary>
            [JsonProperty("response_data", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
            public ConnectorsDataStoreGetResponseData ResponseData { get; set; }
        }

        public class ConnectorsDataStoreGetResponseData
        {
            /// <summary>
            /// The datastore comes back as a plain string, and it is just as strictly required as
            /// its wrapper.
            /// </summary>
            [JsonProperty("datastore", Required = Required.Always, NullValueHandling = NullValueHandling.Ignore)]
            public string Datastore { get; set; }
        }

    }

}
