/*
 * Builds a POST to the "datastore" endpoint from a caller-supplied JSON string and the configured
 * connector key. Both values are stored in a dictionary at construction. The request is expected
 * to answer with a MessageResponse.
 */
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Operation;
using RestSharp;
using System;
using System.Collections.Generic;

namespace GCC.Net.Operation
{
    public class DataStorePost: GCOperation
    {
        private const string REQUEST_URL = ("datastore");
        private const Method REQUEST_METHOD = Method.POST;

        private Dictionary<string, object> request;

        public  DataStorePost(GCConfig config, string json) : base(config)
        {
            request = new Dictionary<string, object>();
            // The URL constant doubles as the body key "datastore", and the json is stored
            // unparsed.
            request.Add(REQUEST_URL, json);
            request.Add("connector_key", config.connectorKey);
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
            return request;
        }

        public override string GetRequestJson()
        {
            // The datastore value is spliced in raw, so it must already be valid JSON. For
            // example, {"a":1} with key k yields {"datastore":{"a":1}, "connector_key":"k"}.
            return "{\"datastore\":" + request[REQUEST_URL]?.ToString() + ", \"connector_key\":\"" + request["connector_key"]?.ToString() + "\"}";
        }

        public override Type GetResponseType()
        {
            return typeof(MessageResponse);
        }
    }
}
