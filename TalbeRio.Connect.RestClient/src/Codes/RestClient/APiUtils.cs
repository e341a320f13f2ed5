/*
 * Sends API operations through RestSharp, optionally through an HTTP proxy, and turns the replies
 * into typed objects or raw bytes. There are three entry points: doRequest sends a JSON body,
 * doRequestWithParameters sends query, form and file parameters, and doDownload returns bytes.
 * Each one builds a RestRequest, adds an api-key or bearer header, gets a fresh client from
 * createRestClient, blocks until the async call finishes, and maps error statuses to exceptions.
 * The currentProxy field is shared across calls: createRestClient picks a proxy on first use and,
 * when configured to, probes the connection before every request and switches proxy if the probe
 * fails. Status 401 becomes UnauthorizedAccessException and 429 becomes OverflowException, while
 * other rejected statuses and 503 pages become an Exception whose Data holds "errorCode".
 */
namespace TalbeRio.Connect.RestClient
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;
    using Operation;
    using Handlers;
    using Request;
    using RestSharp;
    /// <summary>
    /// Proxy choice lives on the instance, so one instance keeps using the proxy it picked until a
    /// probe fails.
    /// </summary>
    public class APiUtils
    {
        /// <summary>
        /// Proxy in use by createRestClient and the one it builds the WebProxy from. Null means a
        /// direct connection or that no proxy has been chosen yet. Only chooseProxy assigns it.
        /// </summary>
        GCProxyConfig currentProxy;
        /// <summary>
        /// Candidate proxies, tried in list order by chooseProxy. Null or empty means requests go
        /// without a proxy.
        /// </summary>
        List<GCProxyConfig> proxies;
        /// <summary>
        /// When true, createRestClient probes the server before every request instead of only on
        /// first use.
        /// </summary>
        bool checkConnectionOnEachRequest;

        /// <summary>
        /// With both defaults, createRestClient never probes and never uses a proxy; it just builds
        /// a client.
        /// </summary>
        internal APiUtils(List<GCProxyConfig> proxies = null, bool checkConnectionOnEachRequest = false)
        {
            this.proxies = proxies;
            this.checkConnectionOnEachRequest = checkConnectionOnEachRequest;
        }
        /// <summary>
        /// Sends a JSON-body operation. requestJson receives the body that was sent and
        /// responseJson the raw reply. The result is deserialized to operation.GetResponseType().
        /// </summary>
        internal object doRequest(GCOperation operation, out string requestJson, out string responseJson)
        {
            var request = new RestSharp.RestRequest(operation.GetOperationUrl(), operation.GetRequestMethod());
            var client = createRestClient(operation);

            // Connectors and Login skip the connector_key header and its null check. Every other
            // operation needs config.connectorKey to be set.
            if (!(operation is Connectors) && !(operation is Login))
            {
                if (operation.config.connectorKey == null)
                {
                    throw new ArgumentNullException("Connector key is required. You can obtain connector key using 'Connectors' operation");
                }
                // The cast requires connectorKey to be a string. The value may still be replaced
                // by the branches below before it becomes the header.
                var connectorKey = (string)operation.config.connectorKey;
                if (operation.GetRequestObject() != null)
                {
                    // Multi-connector requests send the header as a JSON array. With connectorIds
                    // ["a","b"] the header is ["a","b"]; with no ids, a configured key k is
                    // wrapped and sent as ["k"].
                    if (operation.GetRequestObject() is GCMultiConnectorRequest)
                    {
                        var mcr = (GCMultiConnectorRequest)operation.GetRequestObject();
                        if (mcr.connectorIds != null && mcr.connectorIds.Count > 0)
                        {
                            connectorKey = JsonConvert.SerializeObject(mcr.connectorIds, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                DefaultValueHandling = DefaultValueHandling.Ignore
                            });
                        }
                        else
                        {
                            List<string> cids = new List<string>();
                            cids.Add(connectorKey);
                            connectorKey = JsonConvert.SerializeObject(cids, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                DefaultValueHandling = DefaultValueHandling.Ignore
                            });

                        }
                    }
                    // handle multi connector requests
                    else if (operation.GetRequestObject() is GCMultiConnectorPageableRequest)
                    {
                        // The pageable multi-connector request follows the same array rule as
                        // above.
                        var mcpr = (GCMultiConnectorPageableRequest)operation.GetRequestObject();
                        // if there is a connectorIds array
                        if (mcpr.connectorIds != null && mcpr.connectorIds.Count > 0)
                        {  
                            connectorKey = JsonConvert.SerializeObject(mcpr.connectorIds, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                DefaultValueHandling = DefaultValueHandling.Ignore
                            });
                        }
                        else
                        {
                            List<string> cids = new List<string>();
                            cids.Add(connectorKey);
                            connectorKey = JsonConvert.SerializeObject(cids, new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore,
                                DefaultValueHandling = DefaultValueHandling.Ignore
                            });
                        }
                    }
                    else if (operation.GetRequestObject() is GCRequest)
                    {
                        // A non-blank key on the request object overrides the config key.
                        // Otherwise the config key is written into the request object. That write
                        // happens before serialization below, so the key also appears in the JSON
                        // body.
                        if (!string.IsNullOrWhiteSpace(((GCRequest)operation.GetRequestObject()).connectorKey))
                        {
                            connectorKey = ((GCRequest)operation.GetRequestObject()).connectorKey;
                        }
                        else
                        {
                            ((GCRequest)operation.GetRequestObject()).connectorKey = operation.config.connectorKey;
                        }
                    }
                }

                // When GetRequestObject is null, or of none of the three types, the config key is
                // sent unchanged.
                request.AddHeader("connector_key", connectorKey);
            }
            // A non-blank apiKey takes precedence. The bearer token is used only when apiKey is
            // blank.
            if (string.IsNullOrWhiteSpace(operation.config.apiKey))
            {
                request.AddHeader("Authorization", "Bearer " + operation.config.bearerToken);
            }
            else
            {
                request.AddHeader("api-key", operation.config.apiKey);
            }

            // If operation has GetRequestJson then use its value as json body, otherwise serialize the object returned by GetRequestObject
            string json = operation.GetRequestJson();
            // Serialization omits nulls and default values, so properties equal to 0, false or
            // null are left out of the body.
            if (string.IsNullOrEmpty(json)) // no request json
            {
                json = JsonConvert.SerializeObject(operation.GetRequestObject(), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Ignore
                });
            }
            // The body and Content-Type header are added only when there is JSON to send.
            if (!string.IsNullOrEmpty(json))
            {
                request.AddHeader("Content-Type", "application/json");
                request.AddBody(json, "application/json");
            }

            // Assigned before sending, so it reflects exactly what went out even if a later check
            // throws.
            requestJson = json;
            // Polls every 50 ms, blocking the calling thread until the task finishes. The only
            // limit on the wait is the client timeout set in createRestClient.
            var task = client.ExecuteAsync(request, operation.GetRequestMethod());
            while (!task.IsCompleted)
            {
                Thread.Sleep(50);
            }
            // Every call creates its own client and disposes it here, so no connection state
            // carries over between requests.
            client.Dispose();
            var restResponse = task.Result;
            // Set before any check, so the raw reply is already stored in the caller's variable
            // when an exception follows.
            responseJson = restResponse.Content;

            // Throw Exception message if the server returned 503
            checkServerDown(restResponse.Content);

            // Throw exception for status code 401
            if (restResponse.StatusCode.Equals(HttpStatusCode.Unauthorized))
            {
                // This checks the HTTP status before the empty-body check, so a 401 with no body
                // still gives UnauthorizedAccessException.
                throw new UnauthorizedAccessException();
            }

            // An empty body, for example after a transport failure, throws with RestSharp's
            // ErrorMessage text.
            if (string.IsNullOrEmpty(restResponse.Content))
            {
                throw new Exception(restResponse.ErrorMessage);
            }

            // Throw exception if no allowedStatuses present
            if (operation.GetResponseType().IsSubclassOf(typeof(GCBasicResponse)))
            {
                // The status and message come from the JSON body, not the HTTP status.
                // IsSubclassOf is strict, so a response type of exactly GCBasicResponse skips this
                // check. Example: body {"status":404,"message":"x"} with 404 not allowed throws
                // "Server returned [404]:x" with errorCode 404.
                GCBasicResponse cr = (GCBasicResponse)JsonConvert.DeserializeObject(restResponse.Content, typeof(GCBasicResponse), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
                if (cr.status != 200)
                {
                    // A 429 in the body throws even if the operation lists 429 as allowed.
                    if (cr.status == 429)
                    {
                        throw new OverflowException("Server returned [" + cr.status + "]:" + cr.message);
                    }
                    // Statuses the operation allows pass through and are deserialized as a normal
                    // result.
                    if (!operation.allowedStatuses().Contains(cr.status))
                    {
                        Exception e = new Exception("Server returned [" + cr.status + "]:" + cr.message);
                        e.Data.Add("errorCode", cr.status);
                        throw e;
                    }
                }
            }

            // The body is deserialized a second time, now into the operation's concrete response
            // type.
            return JsonConvert.DeserializeObject(restResponse.Content, operation.GetResponseType(), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            });
        }

        /// <summary>
        /// Sends an operation with no JSON body. Entries from its parameters dictionary become
        /// query, form or file parameters, and responseJson receives the raw reply.
        /// </summary>
        internal object doRequestWithParameters(GCOperation operation, out string responseJson)
        {
            var request = new RestSharp.RestRequest(operation.GetOperationUrl(), operation.GetRequestMethod());
            var client = createRestClient(operation);

            if (string.IsNullOrWhiteSpace(operation.config.apiKey))
            {
                request.AddHeader("Authorization", "Bearer " + operation.config.bearerToken);
            }
            else
            {
                request.AddHeader("api-key", operation.config.apiKey);
            }

            // The operation must be a GCParametersOperation; any other type fails this cast with
            // InvalidCastException.
            var parameters = ((GCParametersOperation)operation).parameters();
            if (parameters != null)
            {
                foreach (var key in parameters.Keys)
                {
                    // The "file" entry must be a byte array, and the dictionary must also hold a
                    // "name" entry for the file name. That "name" entry also passes through the
                    // default branch, so it is sent as a query parameter too.
                    if (key.Equals("file"))
                    {
                        request.AddFile(key, (byte[])parameters[key], (string)parameters["name"]);
                    }
                    else if (key.Equals("preview_file"))
                    {
                        // Here the value is a string passed to AddFile as a file path.
                        request.AddFile(key, (string)parameters[key]);
                    }
                    else if (key.Equals("file_data2"))
                    {
                        // Sent under the name file_data. AlwaysMultipartFormData forces a
                        // multipart body even when no file is attached.
                        request.AddParameter("file_data", (string)parameters[key], encode: true);
                        request.AlwaysMultipartFormData = true;
                    }
                    else if (key.Equals("datastore_keys_serialize"))
                    {
                        // The whole value is serialized into a single JSON string parameter named
                        // datastore_keys.
                        request.AddParameter("datastore_keys", JsonConvert.SerializeObject(parameters[key]), encode: true);
                    }
                    else if (key.Equals("datastore_keys_list"))
                    {
                        // Each list item becomes its own datastore_keys parameter, so ["a","b"]
                        // sends two of them.
                        foreach (var temp in (List<string>)parameters[key])
                        {
                            request.AddParameter("datastore_keys", temp, encode: true);
                        }
                    }
                    else
                    {
                        // Every other key goes into the query string, whatever the request method.
                        request.AddParameter(key, parameters[key], ParameterType.QueryString, encode: true);
                    }
                }
            }

            // The config key is added only if the caller did not put connector_key in the
            // parameters. Connectors and Login get no key.
            if (!(operation is Connectors) && !(operation is Login))
            {
                if (parameters == null || !parameters.ContainsKey("connector_key"))
                {
                    if (operation.config.connectorKey == null)
                    {
                        throw new ArgumentNullException("Connector key is required. You can obtain connector key using 'Connectors' operation");
                    }
                    request.AddParameter("connector_key", operation.config.connectorKey, encode: true);
                }
            }

            // Same 50 ms polling wait as in doRequest.
            var task = client.ExecuteAsync(request, operation.GetRequestMethod());
            while (!task.IsCompleted)
            {
                Thread.Sleep(50);
            }
            client.Dispose();
            var restResponse = task.Result;

            // Throw Exception message if the server returned 503
            checkServerDown(restResponse.Content);

            // Unlike doRequest, this is assigned only after the 503 check, so a 503 page throws
            // before responseJson is set.
            responseJson = restResponse.Content;

            // Throw exception for status code 401
            if (restResponse.StatusCode.Equals(HttpStatusCode.Unauthorized))
            {
                // The HTTP 401 is checked before the body is parsed.
                throw new UnauthorizedAccessException();
            }

            // Throw exception if no allowedStatuses present
            if (operation.GetResponseType().IsSubclassOf(typeof(GCBasicResponse)))
            {
                // Same body status rules as in doRequest: 429 always throws, and other non-200
                // statuses throw unless the operation allows them.
                GCBasicResponse cr = (GCBasicResponse)JsonConvert.DeserializeObject(restResponse.Content, typeof(GCBasicResponse), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
                if (cr.status != 200)
                {
                    if (cr.status == 429)
                    {
                        throw new OverflowException("Server returned [" + cr.status + "]:" + cr.message);
                    }
                    if (!operation.allowedStatuses().Contains(cr.status))
                    {
                        Exception e = new Exception("Server returned [" + cr.status + "]:" + cr.message);
                        e.Data.Add("errorCode", cr.status);
                        throw e;
                    }
                }
            }

            // The reply is deserialized to the operation's response type.
            return JsonConvert.DeserializeObject(restResponse.Content, operation.GetResponseType(), new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
            });
        }

        /// <summary>
        /// Downloads raw bytes. requestJson receives the JSON body, or a fixed marker text for
        /// parameter operations. Unlike the other entry points, the connector key is required here
        /// for every operation type.
        /// </summary>
        internal byte[] doDownload(GCOperation operation, out string requestJson)
        {
            var request = new RestSharp.RestRequest(operation.GetOperationUrl(), operation.GetRequestMethod());
            var client = createRestClient(operation);

            if (operation.config.connectorKey == null)
            {
                throw new ArgumentNullException("Connector key is required. You can obtain connector key using 'Connectors' operation");
            }

            if (string.IsNullOrWhiteSpace(operation.config.apiKey))
            {
                request.AddHeader("Authorization", "Bearer " + operation.config.bearerToken);
            }
            else
            {
                request.AddHeader("api-key", operation.config.apiKey);
            }

            // Parameter operations put every entry in the query string, then add connector_key
            // unless the caller supplied it.
            if (operation is GCParametersOperation)
            {
                var parameters = ((GCParametersOperation)operation).parameters();
                if (parameters != null)
                {
                    foreach (var key in parameters.Keys)
                    {
                        request.AddParameter(key, parameters[key], ParameterType.QueryString, encode: true);
                    }
                }
                if (parameters == null || !parameters.ContainsKey("connector_key"))
                {
                    request.AddParameter("connector_key", operation.config.connectorKey, encode: true);
                }
                requestJson = "Parameters operation";
            }
            else
            {
                // Here the config key always overwrites any key already on the request object,
                // unlike doRequest, which keeps a non-blank one.
                if (operation.GetRequestObject() is GCRequest)
                {
                    ((GCRequest)operation.GetRequestObject()).connectorKey = operation.config.connectorKey;
                }
                var json = JsonConvert.SerializeObject(operation.GetRequestObject(), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Ignore
                });
                request.AddJsonBody(json);

                requestJson = json;
            }

            // Same 50 ms polling wait. A null result is treated as a failed download.
            var task = client.DownloadDataAsync(request);
            while (!task.IsCompleted)
            {
                Thread.Sleep(50);
            }
            client.Dispose();
            var response = task.Result;
            if (response == null)
            {
                throw new Exception("Download from " + operation.GetOperationUrl() + " failed");
            }

            // Check if response is error
            GCBasicResponse errResponse = null;
            // The bytes are parsed as a JSON error payload. Binary content that fails to parse is
            // ignored here and returned as data. Example: a file that is not JSON leaves
            // errResponse null and its bytes are returned.
            try
            {
                errResponse = (GCBasicResponse)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(response), typeof(GCBasicResponse), new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            }
            catch (Exception)
            { }
            // A missing status (0) or 200 means the payload is data. There is no allowedStatuses
            // check, so any other status throws.
            if (errResponse != null && errResponse.status != 0 && errResponse.status != 200)
            {
                // Throw exception for status code 401
                if (errResponse.status == 401)
                {
                    // Here 401 comes from the body status, since the HTTP status is not examined
                    // in this path.
                    throw new UnauthorizedAccessException();
                }

                if (errResponse.status == 429)
                {
                    throw new OverflowException("Server returned [" + errResponse.status + "]:" + errResponse.message);
                }
                Exception e = new Exception("Server returned [" + errResponse.status + "]:" + errResponse.message);
                e.Data.Add("errorCode", errResponse.status);
                throw e;
            }

            return response;
        }

        // Create Rest Client according to ProxyConfig : checkConnectionOnEachRequest, proxies, currentProxy
        private RestClient createRestClient(GCOperation operation)
        {
            // Probing runs on every request when checkConnectionOnEachRequest is set. Otherwise it
            // runs only on first use, when proxies exist and none has been chosen yet. With the
            // flag off and no proxies, nothing is probed.
            if (checkConnectionOnEachRequest || (currentProxy == null && proxies != null && proxies.Count > 0)) // Each request needs connection check OR the first request
            {
                if (currentProxy != null) // Have a currentProxy but check the connection
                {
                    // If the current proxy fails its probe, the whole list is searched again in
                    // order.
                    if (!_checkConnection(operation.GetWebApiUrl(), currentProxy))
                    {
                        currentProxy = chooseProxy(operation.GetWebApiUrl());
                        if (currentProxy == null)
                        {
                            throw new Exception("No working proxy found!");
                        }
                    }
                }
                else if (proxies != null && proxies.Count > 0)  // No current proxy but have proxies to try, so choose the proxy
                {
                    // First selection: the first proxy that passes a probe becomes currentProxy.
                    currentProxy = chooseProxy(operation.GetWebApiUrl());
                    if (currentProxy == null)
                    {
                        // Only one proxy configured
                        if (proxies.Count == 1)
                        {
                            throw new Exception("No connection");
                        }
                        else
                        {
                            // More proxies so throw exception
                            throw new Exception("No working proxy found!");
                        }
                    }
                }
                else // No current proxy and no proxies to try so check the connection without proxy
                {
                    // A direct probe without a proxy happens only when the flag is set and no
                    // proxies are configured.
                    if (!_checkConnection(operation.GetWebApiUrl(), null))
                    {
                        throw new Exception("Connection failed");
                    }
                }
            }

            // set defaults and create RestClient
            RestClientOptions options = new RestClientOptions(operation.GetWebApiUrl())
            {
                ThrowOnAnyError = false, // Handle status code errors here
                Timeout = operation.config.Timeout > 0 ? operation.config.Timeout : 1800000 // Process request timeout (in milliseconds)
            };

            // Proxy setting
            if (currentProxy != null)
            {
                if (!string.IsNullOrEmpty(currentProxy.proxyUrl) || !string.IsNullOrEmpty(currentProxy.proxyHost))
                {
                    options.Proxy = new WebProxy
                    {
                        Address = new Uri(!string.IsNullOrEmpty(currentProxy.proxyUrl) ? currentProxy.proxyUrl : "http://" + currentProxy.proxyHost + ":" + currentProxy.proxyPort),
                        BypassProxyOnLocal = false,
                        Credentials = (currentProxy.proxyUser != null && currentProxy.proxyPassword != null) ? new NetworkCredential(currentProxy.proxyUser, currentProxy.proxyPassword) : CredentialCache.DefaultNetworkCredentials
                    };
                }
            }

            // Create Rest Client
            return new RestClient(options);
        }

        private bool _checkConnection(string pdUrl2, GCProxyConfig pc)
        {
            if (string.IsNullOrEmpty(pdUrl2))
            {
                throw new Exception("PDUrl is empty");
            }
            var pdUrl = pdUrl2;
            if (!pdUrl.StartsWith("http"))
            {
                pdUrl = "http://" + pdUrl;
            }

            // check connection by connecting to the TalbeRio server
            // ping wont work because the port is different
            WebClient wc = new WebClient();
            // When pc is null, no proxy is set here and WebClient keeps its default. Otherwise the
            // same proxyUrl-over-host precedence applies as in createRestClient.
            if (pc != null)
            {
                if (!string.IsNullOrEmpty(pc.proxyUrl))
                {
                    if (pc.proxyUser != null && pc.proxyPassword != null)
                    {
                        wc.Proxy = new WebProxy(pc.proxyUrl, false, null, new NetworkCredential(pc.proxyUser, pc.proxyPassword));
                    }
                    else
                    {
                        wc.Proxy = new WebProxy(pc.proxyUrl);
                    }
                }
                else if (!string.IsNullOrEmpty(pc.proxyHost))
                {
                    if (pc.proxyUser != null && pc.proxyPassword != null)
                    {
                        wc.Proxy = new WebProxy("http://" + pc.proxyHost + ":" + pc.proxyPort, false, null, new NetworkCredential(pc.proxyUser, pc.proxyPassword));
                    }
                    else
                    {
                        wc.Proxy = new WebProxy("http://" + pc.proxyHost + ":" + pc.proxyPort);
                    }
                }
            }
            try
            {
                // Only opening the stream matters; disposing it closes the connection without
                // reading anything.
                using (var testConnection = wc.OpenRead(pdUrl))
                {
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears currentProxy, then probes each proxy in list order. The first one that passes is
        /// stored and returned; if none passes, it throws. Being public, it also lets callers force
        /// a new selection.
        /// </summary>
        public GCProxyConfig chooseProxy(string pdUrl)
        {
            // Cleared first, so a failed search leaves no stale proxy in currentProxy.
            currentProxy = null;
            foreach (GCProxyConfig pc in proxies)
            {
                if (_checkConnection(pdUrl, pc))
                {
                    currentProxy = pc;
                    return pc;

                }
            }
            throw new Exception("Working proxy not found");
        }

        /// <summary>
        /// Detects a 503 error page by its text anywhere in the body, regardless of HTTP status. It
        /// throws an Exception carrying errorCode 503. Callers run this before the 401 check, so a
        /// 503 page takes precedence.
        /// </summary>
        private void checkServerDown(string response)
        {
            if (!string.IsNullOrWhiteSpace(response) && response.Contains("503 Service Temporarily Unavailable"))
            {
                Exception e = new Exception("Service Temporarily Unavailable");
                e.Data.Add("errorCode", 503);
                throw e;
            }
        }
    }
}
