/*
 * Posts a NotifyRequest to util/notify and reads the reply as a MessageResponse. The request is
 * kept as given and returned as the body on each call.
 */
using RestSharp;
using System;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Request;

namespace TalbeRio.Connect.RestClient.Operation
{
    public class Notify : GCOperation
    {

        private const string REQUEST_URL = "util/notify";

        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Set once in the constructor; no override changes it.
        /// </summary>
        private NotifyRequest request;

        public Notify(GCConfig config, NotifyRequest request) : base(config)
        {
            this.request = request;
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

        public override Type GetResponseType()
        {
            return typeof(MessageResponse);
        }
    }
}
