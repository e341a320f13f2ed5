/*
 * Describes the connector REST API as one command object per endpoint. Each concrete operation
 * derives from GCOperation and supplies a relative path, a RestSharp HTTP method, a body object
 * and the type its JSON reply is read into; GCParametersOperation adds a parameters() dictionary
 * for query values. GCOperation builds the base URL from the shared GCConfig, choosing the api or
 * rest-api prefix by whether an apiKey is set, and GCV2Operation swaps in v2. Nested request and
 * response classes map snake_case JSON names through Newtonsoft attributes, and most read their
 * payload from response_data.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json;
using RestSharp;

namespace TalbeRio.Connect.RestClient.Operation {
    /// <summary>
    /// Fetches the connector list by GET connector/list, with an empty ConnectorsRequest as the
    /// body object and no query values.
    /// </summary>
    public class Connectors : GCParametersOperation {
        private const string REQUEST_URL = "connector/list";
        private const Method REQUEST_METHOD = Method.Get;


        public Connectors(GCConfig config) : base(config) {
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return new ConnectorsRequest();
        }

        public override Type GetResponseType() {
            return typeof(ConectorsResponse);
        }

        /// <summary>
        /// Returns a fresh empty dictionary, not null, so this operation yields no query values but
        /// still a usable collection.
        /// </summary>
        public override Dictionary<string, object> parameters() {
            return new Dictionary<string, object>();
        }

        public class ConnectorsRequest : GCRequest {
        }

        /// <summary>
        /// GetResponseType refers to this type under this exact name, so a rename must change both
        /// places; response_data is read straight into the list of connectors.
        /// </summary>
        public class ConectorsResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public List<Connector> Connectors { get; set; }
        }
    }

    /// <summary>
    /// Reads the configuration of one connector by GET connector/config, identified only by the
    /// connector key held in the config.
    /// </summary>
    public class ConnectorsConfig : GCParametersOperation {
        private const string REQUEST_URL = "connector/config";
        private const Method REQUEST_METHOD = Method.Get;

        public ConnectorsConfig(GCConfig config) : base(config) {
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return new ConnectorsConfigRequest();
        }

        public override Type GetResponseType() {
            return typeof(ConnectorsConfigResponse);
        }

        /// <summary>
        /// Reads config.connectorKey on every call rather than at construction, so a change to the
        /// config before sending is picked up.
        /// </summary>
        public override Dictionary<string, object> parameters() {
            var result = new Dictionary<string, object>();
            result.Add("connector_key", config.connectorKey);
            return result;
        }

        public class ConnectorsConfigRequest : GCRequest {
        }

        public class ConnectorsConfigResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ConnectorsConfigResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Payload of connector/config. Lists, flags and names are each mapped from their
        /// snake_case JSON key, and the available states are nested one level deeper.
        /// </summary>
        public class ConnectorsConfigResponseData {
            [JsonProperty("supported_locales")]
            public List<LocaleConfig> SupportedLocales { get; set; }

            [JsonProperty("language_directions")]
            public List<LanguageDirection> LanguageDirections { get; set; }

            [JsonProperty("file_types")]
            public List<string> FileTypes { get; set; }

            [JsonProperty("submission_options")]
            public SubmissionOptions SubmissionOptions { get; set; }

            [JsonProperty("available_states")]
            public ConnectorsConfigAvailableStates availableStates { get; set; }

            [JsonProperty("workflows")]
            public List<string> Workflows {get; set;}

            [JsonProperty("is_multi_source_locale_supported")]
            public bool IsMultiSourceLocaleSupported {get; set;}

            [JsonProperty("connector_name")]
            public string ConnectorName {get; set;}
            
			[JsonProperty("connector_type")]
            public string ConnectorType {get; set;}
        }

        /// <summary>
        /// State names grouped under the JSON keys submission, job and task.
        /// </summary>
        public class ConnectorsConfigAvailableStates {
            [JsonProperty("submission")]
            public List<string> submissionStates {get; set;}

            [JsonProperty("job")]
            public List<string> jobStates {get; set;}

            [JsonProperty("task")]
            public List<string> taskStates {get; set;}     

        }
    }

    /// <summary>
    /// Posts a batch of log entries to util/log as the JSON body under logs; the reply is read as a
    /// MessageResponse.
    /// </summary>
    public class ConnectorsLog : GCOperation {
        private const string REQUEST_URL = "util/log";
        private const Method REQUEST_METHOD = Method.Post;


        /// <summary>
        /// Built once in the constructor and returned unchanged by GetRequestObject, so every send
        /// posts the same entries list object.
        /// </summary>
        private ConnectorsLogRequest request;
        public ConnectorsLog(GCConfig config, List<LogEntry> logEntries) : base(config) {
            request = new ConnectorsLogRequest(logEntries);

            // If the new request carries no connector key, or only whitespace, it takes the one
            // from the config; a key already present is kept.
            if (String.IsNullOrWhiteSpace(request.connectorKey)) {
                request.connectorKey = config.connectorKey;
            }
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(MessageResponse);
        }

        public class ConnectorsLogRequest : GCRequest {
            [JsonProperty("logs")]
            public List<LogEntry> logEntries { get; set; }

            public ConnectorsLogRequest(List<LogEntry> logEntries) {
                this.logEntries = logEntries;
            }
        }
    }

    /// <summary>
    /// Lists content by GET content/list, with paging values taken from an optional ContentRequest.
    /// </summary>
    public class Content : GCParametersOperation {
        private const string REQUEST_URL = "content/list";
        private const Method REQUEST_METHOD = Method.Get;

        /// <summary>
        /// Null when the single-argument constructor is used; both GetRequestObject and
        /// parameters() then return null.
        /// </summary>
        private ContentRequest request { get; set; }

        public Content(GCConfig config) : base(config) {
        }

        public Content(GCConfig config, ContentRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        /// <summary>
        /// With no request there are no query values and the result is null; otherwise the paging
        /// values come from the request's getParameters through its parameters wrapper.
        /// </summary>
        public override Dictionary<string, object> parameters() {
            if (null == request) {
                return null;
            }

            return request.parameters();
        }

        public override Type GetResponseType() {
            return typeof(ContentResponse);
        }

        /// <summary>
        /// Wraps getParameters from PageableRequest; both page values default to 0 when omitted.
        /// </summary>
        public class ContentRequest : PageableRequest {
            public ContentRequest(uint pageNumber = 0,
                uint pageSize = 0) : base(pageNumber, pageSize) {
            }

            public Dictionary<string, object> parameters() {
                return getParameters();
            }
        }

        public class ContentResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ContentResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Adds content_list to the paging fields inherited from PageableResponseData.
        /// </summary>
        public class ContentResponseData : PageableResponseData {
            [JsonProperty("content_list")]
            public List<GCContent> contentList { get; set; }
        }
    }

    /// <summary>
    /// Uploads content data by POST content/upload/data; the same request object serves as the body
    /// and, through getParameters, as the source of query values.
    /// </summary>
    public class ContentData : GCParametersOperation {
        private const string REQUEST_URL = "content/upload/data";
        private const Method REQUEST_METHOD = Method.Post;

        /// <summary>
        /// Public and settable, so the request can be replaced after construction; GetRequestObject
        /// and parameters() read it at call time.
        /// </summary>
        public UploadContentRequest request { get; set; }

        public ContentData(GCConfig config, UploadContentRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        /// <summary>
        /// getParameters is called on request directly, so request must be set before this runs.
        /// </summary>
        public override Dictionary<string, object> parameters() {
            return request.getParameters();
        }

        public override Type GetResponseType() {
            return typeof(ContentDataResponse);
        }
        
        public class ContentDataResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ContentDataResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// Reply payload carrying the uploaded item's name and its content_id.
        /// </summary>
        public class ContentDataResponseData {
            [JsonProperty("name")]
            public string name { get; set; }

            [JsonProperty("content_id")]
            public string contentId { get; set; }
        }
    }

    /// <summary>
    /// Follows the same flow as ContentData, but against content/upload/file with an
    /// UploadContentFileRequest.
    /// </summary>
    public class ContentFile : GCParametersOperation {
        private const string REQUEST_URL = "content/upload/file";
        private const Method REQUEST_METHOD = Method.Post;

        public UploadContentFileRequest request { get; set; }

        public ContentFile(GCConfig config, UploadContentFileRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        /// <summary>
        /// As in ContentData, request must be non-null here, since getParameters is called on it
        /// directly.
        /// </summary>
        public override Dictionary<string, object> parameters() {
            return request.getParameters();
        }

        public override Type GetResponseType() {
            return typeof(ContentFileResponse);
        }
        
        public class ContentFileResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ContentFileResponseData ResponseData { get; set; }
        }

        public class ContentFileResponseData {
            [JsonProperty("name")]
            public string name { get; set; }

            [JsonProperty("content_id")]
            public string contentId { get; set; }
        }
    }

    /// <summary>
    /// Posts a CheckHistoryRequest to content/history and reads the content_history list from the
    /// reply.
    /// </summary>
    public class CheckHistory : GCOperation {
        private const string REQUEST_URL = "content/history";
        private const Method REQUEST_METHOD = Method.Post;

        private CheckHistoryRequest request { get; set; }

        public CheckHistory(GCConfig config, CheckHistoryRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        /// <summary>
        /// Where the base returns an empty list, this one returns 400 and 404; a new list is built
        /// on every call.
        /// </summary>
        public override List<int> allowedStatuses() {
            List<int> result = new List<int>();
            result.Add(400);
            result.Add(404);
            return result;
        }

        public override Type GetResponseType() {
            return typeof(CheckHistoryResponse);
        }

        public class CheckHistoryResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public CheckHistoryResponseData ResponseData { get; set; }
        }

        public class CheckHistoryResponseData {
            [JsonProperty("content_history")]
            public List<ContentHistory> ContentHistory { get; set; }
        }
    }

    
    /// <summary>
    /// Uploads a reference by POST content/upload/reference; the reply carries only a reference_id.
    /// </summary>
    public class ContentReference : GCParametersOperation {
        private const string REQUEST_URL = "content/upload/reference";
        private const Method REQUEST_METHOD = Method.Post;

        public UploadContentReferenceRequest request { get; set; }

        public ContentReference(GCConfig config, UploadContentReferenceRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Dictionary<string, object> parameters() {
            return request.getParameters();
        }

        public override Type GetResponseType() {
            return typeof(ContentReferenceResponse);
        }
        
        public class ContentReferenceResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ContentReferenceResponseData ResponseData { get; set; }
        }

        public class ContentReferenceResponseData {
            [JsonProperty("reference_id")]
            public string referenceId { get; set; }
        }
    }

    /// <summary>
    /// Uploads context material. The path depends on the request's contextType, while the method,
    /// body and query values stay the same for every type.
    /// </summary>
    public class Context : GCParametersOperation {
        private const string REQUEST_URL_HTML = "context/upload/html";
        private const string REQUEST_URL_XSLT = "context/upload/xslt";
        private const string REQUEST_URL_ZIP = "context/upload/zip";
        private const Method REQUEST_METHOD = Method.Post;

        public UploadFileContextRequest request { get; set; }

        public Context(GCConfig config, UploadFileContextRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        /// <summary>
        /// Maps the three known context types to their upload paths, e.g. ZIP gives
        /// context/upload/zip. Any other value throws ArgumentException, and this happens when the
        /// URL is asked for, not when the operation is constructed.
        /// </summary>
        public override string GetOperationUrl() {
            if (UploadFileContextRequest.ContextType.HTML.Equals(request.contextType)) {
                return REQUEST_URL_HTML;
            } else if (UploadFileContextRequest.ContextType.ZIP.Equals(request.contextType)) {
                return REQUEST_URL_ZIP;
            } else if (UploadFileContextRequest.ContextType.XSLT.Equals(request.contextType)) {
                return REQUEST_URL_XSLT;
            } else {
                throw new ArgumentException("Value of contextType is unknown");
            }
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Dictionary<string, object> parameters() {
            return request.getParameters();
        }

        public override Type GetResponseType() {
            return typeof(ContextResponse);
        }
        
        public class ContextResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ContextResponseData ResponseData { get; set; }
        }

        /// <summary>
        /// context_url is kept as plain text; nothing here parses it.
        /// </summary>
        public class ContextResponseData {
            [JsonProperty("context_url")]
            public string contextUrl { get; set; }
        }
    }

    /// <summary>
    /// Reads context configuration by GET context/config; the reply carries a list of xslt_configs
    /// strings.
    /// </summary>
    public class ContextConfig : GCParametersOperation {
        private const string REQUEST_URL = "context/config";
        private const Method REQUEST_METHOD = Method.Get;

        /// <summary>
        /// Created in the constructor, so an empty ContextConfigRequest is always the body object.
        /// </summary>
        private ContextConfigRequest request;

        public ContextConfig(GCConfig config) : base(config) {
            request = new ContextConfigRequest();
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(ContextConfigResponse);
        }

        /// <summary>
        /// Returns null rather than an empty dictionary, unlike Connectors, so code reading
        /// parameters() sees null for this operation.
        /// </summary>
        public override Dictionary<string, object> parameters() {
            return null;
        }

        public class ContextConfigRequest : GCRequest {
        }

        public class ContextConfigResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public ContextConfigResponseData ResponseData { get; set; }
        }

        public class ContextConfigResponseData {
            [JsonProperty("xslt_configs")]
            public List<String> xsltConfigs { get; set; }
        }
    }

    /// <summary>
    /// Deletes datastore entries by DELETE datastore/key, with the keys sent in the body as
    /// datastore_keys.
    /// </summary>
    public class DataStoreDelete : GCOperation {
        private const string REQUEST_URL = "datastore/key";
        private const Method REQUEST_METHOD = Method.Delete;

        private DataStoreDeleteRequest request;

        public DataStoreDelete(GCConfig config, List<string> keys) : base(config) {
            request = new DataStoreDeleteRequest(keys);
            // The connector key is always set from the config, whereas ConnectorsLog fills it only
            // when blank.
            request.connectorKey = config.connectorKey;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(MessageResponse);
        }
        
        public class DataStoreDeleteRequest : GCRequest {
            /// <summary>
            /// A public field rather than a property; Newtonsoft still serializes it under
            /// datastore_keys.
            /// </summary>
            [JsonProperty("datastore_keys")]
            public List<string> keys;

            public DataStoreDeleteRequest(List<string> keys) {
                this.keys = keys;
            }
        }
    }

    /// <summary>
    /// Fetches the whole datastore by GET datastore, with no body and no query values; the
    /// datastore comes back as a single string.
    /// </summary>
    public class DataStoreGet : GCParametersOperation {
        private const string REQUEST_URL = "datastore";
        private const Method REQUEST_METHOD = Method.Get;

        public DataStoreGet(GCConfig config) : base(config) {
        }

        public override Dictionary<string, object> parameters() {
            return new Dictionary<string, object>();
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return null;
        }

        public override Type GetResponseType() {
            return typeof(ConnectorsDataStoreGetResponse);
        }

        public class ConnectorsDataStoreGetResponse : GCBasicResponse {
            /// <summary>
            /// Required.AllowNull makes response_data mandatory in the JSON but lets it be null;
            /// NullValueHandling.Ignore leaves the property unset when the value is null.
            /// </summary>
            [JsonProperty("response_data", Required = Required.AllowNull, NullValueHandling = NullValueHandling.Ignore)]
            public ConnectorsDataStoreGetResponseData ResponseData { get; set; }
        }

        public class ConnectorsDataStoreGetResponseData {
            [JsonProperty("datastore", Required = Required.AllowNull, NullValueHandling = NullValueHandling.Ignore)]
            public string Datastore { get; set; }
        }
    }

    public class DataStoreGetEntry<T> : GCParametersOperation {
        private const string REQUEST_URL = "datastore/key";
        private const Method REQUEST_METHOD = Method.Get;

        private string key;

        public DataStoreGetEntry(GCConfig config, string key) : base(config) {
            this.key = key;
        }

        /// <summary>
        /// The query shape depends on GetApiVersion. With an apiKey it returns rest-api, and the
        /// key goes as a plain string under datastore_keys; otherwise it goes as a one-element list
        /// under datastore_keys_serialize. E.g. key a gives datastore_keys=a or
        /// datastore_keys_serialize=[a].
        /// </summary>
        public override Dictionary<string, object> parameters() {
            var result = new Dictionary<string, object>();

            if (GetApiVersion().Equals(RESTAPI_V3_PREFIX)) {
                result.Add("datastore_keys", key);
            } else {
                result.Add("datastore_keys_serialize", new List<string>() {key});
            }

            return result;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        /// <summary>
        /// This GET has no body; the key travels only through parameters().
        /// </summary>
        public override object GetRequestObject() {
            return null;
        }

        public override Type GetResponseType() {
            return typeof(ConnectorsDataStoreGetEntryResponse);
        }

        public class ConnectorsDataStoreGetEntryRequest {
            [JsonProperty("datastore_keys")]
            public List<string> keys;
        }

        public class ConnectorsDataStoreGetEntryResponse : GCBasicResponse {
            [JsonProperty("response_data", Required = Required.AllowNull, NullValueHandling = NullValueHandling.Ignore)]
            public DataStoreGetEntryKeys ResponseData { get; set; }
        }

        /// <summary>
        /// The reply lists the entries found under datastore_keys.
        /// </summary>
        public class DataStoreGetEntryKeys {
            [JsonProperty("datastore_keys")]
            public List<DataStoreGetEntryKey> datastore;
        }

        public class DataStoreGetEntryKey {
            /// <summary>
            /// JsonExtensionData gathers every JSON property not mapped to a member into keyValues.
            /// This class has no other members, so all of an entry's key/value pairs land here,
            /// whatever the key names are.
            /// </summary>
            [JsonExtensionData]
            public IDictionary<string, Newtonsoft.Json.Linq.JToken> keyValues;
        }
    }

    /// <summary>
    /// Lists datastore key names by GET datastore/key/list; an empty request object is the body and
    /// parameters() is null.
    /// </summary>
    public class DataStoreKeys : GCParametersOperation {
        private const string REQUEST_URL = "datastore/key/list";
        private const Method REQUEST_METHOD = Method.Get;

        private ConnectorsDataStoreKeysRequest request;

        public DataStoreKeys(GCConfig config) : base(config) {
            request = new ConnectorsDataStoreKeysRequest();
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(DataStoreKeysResponse);
        }

        public override Dictionary<string, object> parameters() {
            return null;
        }

        public class ConnectorsDataStoreKeysRequest : GCRequest {
        }

        public class DataStoreKeysResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public DataStoreKeysResponseData responseData { get; set; }
        }

        public class DataStoreKeysResponseData : GCBasicResponse {
            [JsonProperty("data_store_keys")]
            public List<string> Keys { get; set; }
        }
    }

    /// <summary>
    /// Replaces the datastore by POST datastore. It also overrides GetRequestJson to build the body
    /// as text from the stored dictionary.
    /// </summary>
    public class DataStorePost : GCOperation {
        private const string REQUEST_URL = "datastore";
        private const Method REQUEST_METHOD = Method.Post;

        private Dictionary<string, object> request;

        public DataStorePost(GCConfig config, string json) : base(config) {
            request = new Dictionary<string, object>();
            // The dictionary key is the URL constant, whose value is datastore, which is also the
            // property name GetRequestJson writes.
            request.Add(REQUEST_URL, json);
            request.Add("connector_key", config.connectorKey);
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        /// <summary>
        /// The stored json string is spliced in unquoted, so it must itself be a JSON value; only
        /// the connector key is wrapped in quotes. E.g. json {"a":1} and key k give
        /// {"datastore":{"a":1}, "connector_key":"k"}.
        /// </summary>
        public override string GetRequestJson() {
            return "{\"" + REQUEST_URL + "\":" + request[REQUEST_URL] + ", \"connector_key\":\"" + request["connector_key"] + "\"}";
        }

        public override Type GetResponseType() {
            return typeof(MessageResponse);
        }
    }

    /// <summary>
    /// Sets one datastore entry by PUT datastore/key, using a flat dictionary of the entry key to
    /// its value plus connector_key.
    /// </summary>
    public class DataStorePut : GCOperation {
        private const string REQUEST_URL = "datastore/key";
        private const Method REQUEST_METHOD = Method.Put;

        private Dictionary<string, object> request;

        public DataStorePut(GCConfig config, DataStoreEntry data) : base(config) {
            request = new Dictionary<string, object>();
            // Dictionary.Add throws ArgumentException if data.key is itself connector_key, because
            // the next line adds that key too; a null data.key also throws.
            request.Add(data.key, data.value);
            request.Add("connector_key", config.connectorKey);
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(MessageResponse);
        }
    }

    /// <summary>
    /// Requests a submission deliverable by POST submission/download/deliverable with a
    /// SubmissionRequest body.
    /// </summary>
    public class DownloadDeliverable : GCOperation {
        private const string REQUEST_URL = "submission/download/deliverable";
        private const Method REQUEST_METHOD = Method.Post;

        public SubmissionRequest request { get; set; }

        public DownloadDeliverable(GCConfig config, SubmissionRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }

        public override object GetRequestObject() {
            return request;
        }

        /// <summary>
        /// Returns null, so this operation names no type to read its reply into.
        /// </summary>
        public override Type GetResponseType() {
            return null;
        }
    }

    /// <summary>
    /// Root of every operation. It holds the shared GCConfig that the base URL, the API prefix and
    /// several subclasses' connector keys are read from on each call.
    /// </summary>
    public abstract class GCOperation {
        /// <summary>
        /// Besides forming the default path, this string is the token GetWebApiUrl2 looks for and
        /// replaces in the configured URL.
        /// </summary>
        public const string DEFAULT_API_VERSION = "v3";
        public const string API_V3_PREFIX = "api";
        public const string RESTAPI_V3_PREFIX = "rest-api";
        public GCConfig config;

        protected GCOperation(GCConfig config) {
            this.config = config;
        }

        public abstract string GetOperationUrl();

        public abstract RestSharp.Method GetRequestMethod();

        public abstract object GetRequestObject();

        public abstract Type GetResponseType();

        /// <summary>
        /// The base returns a fresh empty list; CheckHistory overrides it with 400 and 404.
        /// </summary>
        public virtual List<int> allowedStatuses() {
            return new List<int>();
        }

        /// <summary>
        /// A blank or whitespace apiKey gives apiUrl + api/v3/, otherwise apiUrl + rest-api/v3/.
        /// apiUrl is joined with no separator, so base/ yields base/api/v3/ while base yields
        /// baseapi/v3/.
        /// </summary>
        public virtual string GetWebApiUrl() {
            var apiUrl = config.apiUrl;
            if (String.IsNullOrWhiteSpace(config.apiKey)) {
                return apiUrl + API_V3_PREFIX + @"/" + DEFAULT_API_VERSION + @"/";
            } else {
                return apiUrl + RESTAPI_V3_PREFIX + @"/" + DEFAULT_API_VERSION + @"/";
            }
        }

        /// <summary>
        /// Returns the path prefix, not a version number: api without an apiKey, rest-api with one,
        /// matching the choice made in GetWebApiUrl.
        /// </summary>
        public string GetApiVersion() {
            if (String.IsNullOrWhiteSpace(config.apiKey)) {
                return API_V3_PREFIX;
            } else {
                return RESTAPI_V3_PREFIX;
            }
        }

        /// <summary>
        /// Builds a base URL for another version from apiUrl alone, without the api or rest-api
        /// prefix. If apiUrl lacks v3, a slash (when missing) and the version are appended; then
        /// every v3 in the text is replaced. E.g. base/api/v3/ with v2 gives base/api/v2/, and base
        /// gives base/v2/.
        /// </summary>
        protected string GetWebApiUrl2(string apiVersion) {
            var apiUrl = config.apiUrl;
            if (!apiUrl.Contains(DEFAULT_API_VERSION)) {
                if (!apiUrl.EndsWith("/")) {
                    apiUrl = apiUrl + "/";
                }
                apiUrl = apiUrl + apiVersion + "/";
            }
            return apiUrl.Replace(DEFAULT_API_VERSION, apiVersion);
        }

        /// <summary>
        /// The base returns null; DataStorePost overrides it with hand-built JSON.
        /// </summary>
        public virtual string GetRequestJson() {
            return null;
        }
    }

    /// <summary>
    /// Adds parameters() for operations that carry query values; the implementations here return an
    /// empty dictionary, null, or values taken from their request.
    /// </summary>
    public abstract class GCParametersOperation : GCOperation {
        protected GCParametersOperation(GCConfig config) : base(config) {
        }

        public abstract Dictionary<string, object> parameters();
    }

    /// <summary>
    /// Targets v2 by routing GetWebApiUrl through GetWebApiUrl2, which skips the apiKey-based
    /// prefix choice.
    /// </summary>
    public abstract class GCV2Operation : GCOperation {
        private const string API_VERSION = "v2";

        protected GCV2Operation(GCConfig config) : base(config) {
        }

        public override string GetWebApiUrl() {
            return GetWebApiUrl2(API_VERSION);
        }
    }

    /// <summary>
    /// Searches jobs by POST job/list with a JobSearchRequest body; the results come back pageable
    /// under jobs_list.
    /// </summary>
    public class Jobs : GCOperation {
        private const string REQUEST_URL = "job/list";
        private const Method REQUEST_METHOD = Method.Post;

        private JobSearchRequest request { get; set; }

        public Jobs(GCConfig config, JobSearchRequest request) : base(config) {
            this.request = request;
        }

        public override Method GetRequestMethod() {
            return REQUEST_METHOD;
        }

        public override string GetOperationUrl() {
            return REQUEST_URL;
        }
 
        public override object GetRequestObject() {
            return request;
        }

        public override Type GetResponseType() {
            return typeof(JobsResponse);
        }

        public class JobsResponse : GCBasicResponse {
            [JsonProperty("response_data")]
            public JobsResponseData ResponseData { get; set; }
        }

        public class JobsResponseData : PageableResponseData {
            [JsonProperty("jobs_list")]
            public List<GCJob> jobsList { get; set; }
        }
    }
}
