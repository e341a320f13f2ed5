/*
 * Describes a PUT to submission/attribute that sends an UpdateSubmissionAttributeRequest and reads
 * the reply as a MessageResponse. The constructor makes sure the request carries a connector key,
 * taking it from the config when the caller left it blank, so the overrides only hand back fixed
 * values and the prepared request.
 */
using System;

using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;
using RestSharp;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class UpdateSubmissionAttributes: GCOperation
    {
        private const string REQUEST_URL = "submission/attribute";

        private const Method REQUEST_METHOD = Method.Put;

        private UpdateSubmissionAttributeRequest request { get; set; }

        public UpdateSubmissionAttributes(GCConfig config, UpdateSubmissionAttributeRequest request) : base(config) {
            this.request = request;

            // Null, empty or whitespace-only keys all count as missing. The assignment writes into
            // the caller's own request object, so the caller sees the filled key afterwards. A
            // null request throws NullReferenceException here.
            if(String.IsNullOrWhiteSpace(request.connectorKey))
            {
                request.connectorKey = config.connectorKey;
            }
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override String GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(MessageResponse);
        }
    }
}
