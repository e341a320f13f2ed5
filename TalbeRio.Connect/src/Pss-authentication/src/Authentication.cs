/*
 * Drives a browser-style sign-in against the identity server at config.url by chaining blocking
 * HTTP calls: primary authentication with username and password, session creation, OAuth
 * authorization with a PKCE challenge, the callback POST, and the token exchange, then fetches
 * pages with the resulting cookies or bearer token. Each public method builds its own HttpClient
 * and CookieContainer, seeds the container from the shared cookies dictionary, and most of them
 * write Set-Cookie headers back through setHeaders, so cookies from one step reach later steps.
 * The PKCE verifier is kept in a field, so getToken must run on the same instance after authorize.
 * Every step waits on .Result and writes its traffic to the console.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using TalbeRio.Connect.Pss.Authentication.Model;
using TalbeRio.Connect.Pss.Authentication;
using System.Text.Json;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace TalbeRio.Connect.Pss.Authentication
{
    /// <summary>
    /// Holds a config and the per-host cookie store, so one instance carries a whole sign-in
    /// sequence. Calls must run in order on that instance because later requests depend on cookies
    /// and the code verifier left behind by earlier ones.
    /// </summary>
    public class Okta
    {
        /// <summary>
        /// Supplies the server base URL, credentials, client id, scope, redirect URI, nonce and a
        /// fallback state token to every request built here.
        /// </summary>
        private OktaConfig config;
        /// <summary>
        /// Null until authorize runs; that method sets it to a base64url value that getToken later
        /// sends as code_verifier. Each new call to authorize replaces it.
        /// </summary>
        private string codeVerifier;
        public Dictionary<string, Dictionary<string, Cookie>> cookies = new Dictionary<string, Dictionary<string, Cookie>>();

        public Okta(OktaConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// Static, so it reads no config or stored cookies. It follows redirects to the sign-in
        /// page, pulls the stateToken value out of the returned HTML, and returns the final request
        /// URI and the token joined by "++" so the caller can split them.
        /// </summary>
        public static string tryGetPage(string url)
        {
            Console.WriteLine("--------TRY GETPAGE------");
           

            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            // Disposing the handler and then the client at the end of the block discards this
            // throwaway cookie container together with any cookies it collected.
            using (HttpClientHandler httpClientHandler = handler) 
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                var result = client.GetAsync(url).Result;

                foreach (var header in result.Headers)
                {
                    Console.WriteLine("header " + header.Key + "=" + string.Join(",", header.Value));
                }

                foreach (var header in result.Content.Headers)
                {
                    Console.WriteLine("header2 " + header.Key + "=" + string.Join(",", header.Value));
                }

                Console.WriteLine("statuscode " + result.StatusCode.ToString());
                Console.WriteLine("ReasonPhrase " + result.ReasonPhrase);
                Console.WriteLine("RequestUri " + result.RequestMessage.RequestUri?.ToString());

                foreach (var header in result.TrailingHeaders)
                {
                    Console.WriteLine("header2 " + header.Key + "=" + string.Join(",", header.Value));
                }

                var html = result.Content.ReadAsStringAsync().Result;
                Console.WriteLine(html);

                // Takes a fixed 100-character window starting at the "stateToken" key. If the key
                // is absent, IndexOf gives -1, and if fewer than 100 characters follow it,
                // Substring throws ArgumentOutOfRangeException.
                string stateToken = html.Substring(html.IndexOf("\"stateToken\""), 100);
                Console.WriteLine("FIRST " + stateToken);
                // Cuts the window at the first comma and keeps the part after the colon. For
                // example, "stateToken":"ab\x2Dcd",... becomes "ab\x2Dcd" with its quotes still
                // attached.
                stateToken = stateToken.Substring(0, stateToken.IndexOf(",")).Split(":")[1].Trim();

                Console.WriteLine("2 " + stateToken);
                // Removes the first and last characters, which are the surrounding quotes, so
                // "ab\x2Dcd" with quotes becomes ab\x2Dcd.
                stateToken = stateToken.Substring(1, stateToken.Length - 2);
                Console.WriteLine("3 " + stateToken);
                // Turns the escaped hyphen sequence in either letter case into a literal hyphen,
                // so ab\x2Dcd ends as ab-cd.
                stateToken = stateToken.Replace("\\x2d", "-").Replace("\\x2D", "-");
                Console.WriteLine("TTTTTTTTTTTTTTOOOOOOOOOOOOOOOOOOKEN:" + stateToken);
                return result.RequestMessage.RequestUri?.ToString() + "++" + stateToken;
            }
        }


        /// <summary>
        /// Posts the configured username and password, plus a state token, to /api/v1/authn and
        /// deserializes the JSON reply. Response cookies are not recorded here; sendSessionRequest
        /// is the step that stores cookies after authentication.
        /// </summary>
        public AuthnResponse sendAuthRequest(string stateToken2 = null)
        {
            Console.WriteLine("--------SEND AUTH REQUEST------");

            // An explicit argument takes priority; the configured stateToken is used only when the
            // caller passes null or nothing.
            var stateToken = stateToken2 != null ? stateToken2 : config.stateToken;

            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                string domain = getDomain(config.url);
                var domainUri = (new System.Uri(domain));

                // Only cookies filed under the exact scheme-plus-host key of config.url are
                // replayed; cookies stored under other hosts are left out of this request.
                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }

                var request = new AuthnRequest(config.username, config.password, stateToken,
                        new AuthnRequestOptions(false, false));

                // Blocks on both the POST and the body read. The body is deserialized without
                // checking the status code, so an error reply is parsed into AuthnResponse as
                // well.
                var json = client.PostAsync(config.url + "/api/v1/authn", JsonContent.Create(request)).Result.Content.ReadAsStringAsync().Result;

                // With these settings, JSON members that have no matching property are skipped and
                // nulls leave properties at their defaults, so an unexpected reply yields a partly
                // empty object rather than an exception.
                var response = (AuthnResponse)JsonConvert.DeserializeObject(json,
                                typeof(AuthnResponse), new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                });

                Console.WriteLine(json);

                return response;
            }
        }

        /// <summary>
        /// Exchanges a session token for a server session by posting it to /api/v1/sessions. It
        /// records the reply's Set-Cookie headers under the config.url host so cookieRedirect,
        /// authorize and the later steps send the session cookie.
        /// </summary>
        public AuthnResponse sendSessionRequest(string sessionToken)
        {
            Console.WriteLine("--------SEND session REQUEST------");

            
            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {

                string domain = getDomain(config.url);
                var domainUri = (new System.Uri(domain));

                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }



                SessionRequest request = new SessionRequest()
                {
                    sessionToken = sessionToken
                };




                HttpResponseMessage response = client.PostAsync(config.url + "/api/v1/sessions",
                                    JsonContent.Create(request)).Result;

                var json = response.Content.ReadAsStringAsync().Result;

                // Cookies must be recorded before this method returns; the handler's own container
                // is disposed at the end of the using block.
                setHeaders(getDomain(config.url), response.Headers);

                var jsonResponse = (AuthnResponse)JsonConvert.DeserializeObject(json,
                                typeof(AuthnResponse), new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                });

                Console.WriteLine(json);

                return jsonResponse;
            }
        }


        /// <summary>
        /// Opens /login/sessionCookieRedirect with the session token and follows redirects. It
        /// returns the URI of the last request in the redirect chain, which callers can read for
        /// the landing page and its query string.
        /// </summary>
        public Uri? cookieRedirect(string sessionToken, string redirectUrl)
        {
            Console.WriteLine("--------AUTHORIZE------");
           

            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {


                string domain = getDomain(config.url);
                var domainUri = (new System.Uri(domain));

                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }

                // EscapeUriString encodes characters that are not allowed in a URI, such as
                // spaces. It leaves reserved characters like "&", "?" and "/" as they are, so a
                // redirectUrl that contains them is not encoded as a single parameter value.
                string newUrl = Uri.EscapeUriString(
                    config.url + "/login/sessionCookieRedirect?token="
                    + sessionToken
                    + "&redirect_uri=" + redirectUrl
                    );

                Console.WriteLine(newUrl);

                client.DefaultRequestHeaders.Add("Accept", "*/*");
                client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                client.DefaultRequestHeaders.Add("Connection", "keep-alive");

                HttpResponseMessage result = client.GetAsync(newUrl).Result;
                // Copies the cookies the handler collected across the whole redirect chain for the
                // config.url host into the shared store. Headers read from result only cover the
                // final response, so cookies set by intermediate redirects would be missed without
                // this copy.
                keepCookies(handler.CookieContainer, domain);

                Console.WriteLine("RequestUri " + result.RequestMessage.RequestUri?.ToString());


                String html = result.Content.ReadAsStringAsync().Result;

                // Adds any Set-Cookie headers from the final response. Because newUrl begins with
                // config.url, getDomain files them under the same host key that keepCookies used
                // just above.
                setHeaders(getDomain(newUrl), result.Headers);

                Console.WriteLine(html);

                return result.RequestMessage.RequestUri;
            }
        }


        /// <summary>
        /// Starts an authorization-code request with PKCE using the given session token and state.
        /// It stores the new verifier in codeVerifier and returns the URI the redirect chain ended
        /// on. That URI may carry the code and state that getHtml or getToken parse.
        /// </summary>
        public Uri? authorize(string sessionToken, string stateToken)
        {
            Console.WriteLine("--------AUTHORIZE------");


            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {


                string domain = getDomain(config.url);
                var domainUri = (new System.Uri(domain));

                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }

                // 32 random bytes from the cryptographic generator encode to a 43-character
                // base64url verifier: 44 base64 characters minus one "=" of padding.
                byte[] verifierBytes = new byte[32];
                using (var random = System.Security.Cryptography.RandomNumberGenerator.Create()) random.GetBytes(verifierBytes);
                // Converts standard base64 to base64url: padding is trimmed, "+" becomes "-" and
                // "/" becomes "_". This is the alphabet the S256 PKCE method expects.
                codeVerifier = Convert.ToBase64String(verifierBytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                string codeChallenge;
                // The challenge is the SHA-256 of the verifier's ASCII text, encoded the same
                // base64url way. The 32-byte hash also becomes 43 characters. The server later
                // checks the verifier sent by getToken against this value.
                using (var sha256 = System.Security.Cryptography.SHA256.Create())
                    codeChallenge = Convert.ToBase64String(sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');

                // The redirect URI is unescaped first because the whole URL is escaped again
                // below, which keeps an already-percent-encoded value from being encoded twice.
                string newUrl = Uri.EscapeUriString(
                    config.url + "/oauth2/v1/authorize?client_id="
                    + config.clientId + "&response_type=" + config.response_type + "&scope="
                    + config.scope + "&redirect_uri=" + Uri.UnescapeDataString(config.redirectUri) + "&state=" + stateToken +
                    "&nonce=" + config.nonce + "&sessionToken=" + sessionToken +
                    "&code_challenge=" + codeChallenge + "&code_challenge_method=S256"
                    );

                Console.WriteLine(newUrl);

                client.DefaultRequestHeaders.Add("Accept", "*/*");
                client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                client.DefaultRequestHeaders.Add("Connection", "keep-alive");

                HttpResponseMessage result = client.GetAsync(newUrl).Result;

                foreach (var header in result.Headers)
                {
                    Console.WriteLine("header " + header.Key + "=" + string.Join(",", header.Value));
                }

                foreach (var header in result.Content.Headers)
                {
                    Console.WriteLine("header2 " + header.Key + "=" + string.Join(",", header.Value));
                }

                Console.WriteLine("statuscode " + result.StatusCode.ToString());
                Console.WriteLine("ReasonPhrase " + result.ReasonPhrase);
                Console.WriteLine("RequestUri " + result.RequestMessage.RequestUri?.ToString());

                String html = result.Content.ReadAsStringAsync().Result;

                // Stores the final response's cookies under the host of newUrl, which is the
                // config.url host.
                setHeaders(getDomain(newUrl), result.Headers);

                Console.WriteLine(html);

                // RequestMessage is the last request sent after automatic redirects, so this is
                // where the chain ended, not the authorize URL that was requested.
                return result.RequestMessage.RequestUri;
            }
        }



        /// <summary>
        /// Runs in two phases. It first posts the code and state as JSON to the callback uri and
        /// records that reply's cookies. It then loads a fixed portal page, sending the cookies
        /// stored for that page's host, and returns that page's HTML, not the callback reply.
        /// </summary>
        public string callback(string uri, string code, string state)
        {
            Console.WriteLine("--------callback------" + code + "---" + state);


            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                // Cookies are looked up by the callback's own host here, not by config.url,
                // because the callback is expected to live on the application's server.
                string domain = getDomain(uri);
                var domainUri = (new System.Uri(domain));

                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }



                RedirectRequest request = new RedirectRequest(code, state);


                var result = client.PostAsync(uri,
                                    JsonContent.Create(request)).Result;

                var html = result.Content.ReadAsStringAsync().Result;

                // Recording the callback's cookies under the uri host before the second request
                // lets the portal request below send them when both hosts match.
                setHeaders(getDomain(uri), result.Headers);

                foreach (var header in result.Headers)
                {
                    Console.WriteLine("header111 " + header.Key + "=" + string.Join(",", header.Value));
                }

                Console.WriteLine("statuscode " + result.StatusCode.ToString());
                Console.WriteLine("ReasonPhrase " + result.ReasonPhrase);
                Console.WriteLine("RequestUri " + result.RequestMessage.RequestUri?.ToString());

                Console.WriteLine(html);
            }


            var url = "http://www.portal.example/reinsurance/conference-season.html";

            // The variables are reassigned to a new container and handler because the first ones
            // were disposed when the previous using block ended.
            cookies = new CookieContainer();
            handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                string domain = getDomain(url);
                var domainUri = (new System.Uri(domain));

                // Only cookies stored under the fixed page's scheme-plus-host key are sent. If the
                // callback uri used another host, its cookies are not included.
                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }

                var html = client.GetAsync(url).Result.Content.ReadAsStringAsync().Result;

                Console.WriteLine("TEXT:::::::::::::::::" + html);

                return html;
            }

            
        }


        /// <summary>
        /// Takes a full callback URL, extracts code and state from its query, posts them as JSON to
        /// the URL's path, and returns the reply body. It performs only the first phase of
        /// callback.
        /// </summary>
        public String getHtml(string callbackWithCode)
        {
            Console.WriteLine("--------REDIRECT------");
           

            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                // Splits on "?", so the URL must carry a query string; without one, index 1 does
                // not exist and the method throws IndexOutOfRangeException.
                String uri = callbackWithCode.Split("?")[0];

                String[] pp = callbackWithCode.Split("?")[1].Split("&");
                // Takes the code from whichever of the first two query parameters contains "code".
                // For example, with ...?state=s1&code=c1, pp[0] lacks "code", so code is c1 and
                // state is s1. At least two parameters are required.
                String code = pp[0].Contains("code") ? pp[0].Split("=")[1] : pp[1].Split("=")[1];
                String state = pp[0].Contains("code") ? pp[1].Split("=")[1] : pp[0].Split("=")[1];

                string domain = getDomain(uri);
                var domainUri = (new System.Uri(domain));

                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }



                RedirectRequest request = new RedirectRequest(code, state);




                var result = client.PostAsync(uri,
                                    JsonContent.Create(request)).Result;

                var html = result.Content.ReadAsStringAsync().Result;

                setHeaders(getDomain(uri), result.Headers);

                foreach (var header in result.Headers)
                {
                    Console.WriteLine("header111 " + header.Key + "=" + string.Join(",", header.Value));
                }

                Console.WriteLine("statuscode " + result.StatusCode.ToString());
                Console.WriteLine("ReasonPhrase " + result.ReasonPhrase);
                Console.WriteLine("RequestUri " + result.RequestMessage.RequestUri?.ToString());
                foreach (var header in result.TrailingHeaders)
                {
                    Console.WriteLine("header2 " + header.Key + "=" + string.Join(",", header.Value));
                }
                Console.WriteLine(html);

                return html;
            }
        }


        /// <summary>
        /// Requests /login/token/redirect with a state token, records the reply's cookies, and
        /// scrapes an authorization code out of the returned HTML form.
        /// </summary>
        public String tokenRedirect(string stateToken)
        {
            Console.WriteLine("--------TOKEN REDIRECT------");


            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                string domain = getDomain(config.url);
                var domainUri = (new System.Uri(domain));

                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }


                var result = client.GetAsync(
                    config.url + "/login/token/redirect?stateToken=" + stateToken).Result;

                var html = result.Content.ReadAsStringAsync().Result;

                setHeaders(getDomain(config.url), result.Headers);

                foreach (var header in result.Headers)
                {
                    Console.WriteLine("header111 " + header.Key + "=" + string.Join(",", header.Value));
                }

                Console.WriteLine("statuscode " + result.StatusCode.ToString());
                Console.WriteLine("ReasonPhrase " + result.ReasonPhrase);
                Console.WriteLine("RequestUri " + result.RequestMessage.RequestUri?.ToString());
                foreach (var header in result.TrailingHeaders)
                {
                    Console.WriteLine("header2 " + header.Key + "=" + string.Join(",", header.Value));
                }
                Console.WriteLine(html);

                // Takes a 100-character window starting at the "code" attribute. A page without
                // that text, or with fewer than 100 characters after it, makes Substring throw.
                String first = html.Substring(html.IndexOf("\"code\""), 100);
                Console.WriteLine("FIRST " + first);
                // Adding 7 skips the six characters of value= and the opening quote that follows.
                // For example, name="code" value="XYZ" leaves XYZ" and the rest of the window.
                first = first.Substring(first.IndexOf("value=") + 7);
                // Cuts at the next quote, so the value XYZ is returned.
                first = first.Substring(0, first.IndexOf("\"")).Trim();

                Console.WriteLine("2 " + first);
                Console.WriteLine("3 " + first);

                return first;
            }
        }

        /// <summary>
        /// Exchanges an authorization code for tokens at /oauth2/v1/token. It sends the
        /// codeVerifier from the last authorize call on this instance, so calling it first sends a
        /// null verifier.
        /// </summary>
        public TokenResponse getToken(string callbackWithCode)
        {
            Console.WriteLine("--------GET TOKEN------");

            // Stays null if deserialization yields nothing; otherwise it holds whatever
            // TokenResponse fields the reply contains.
            TokenResponse result = null;

            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {
                client.DefaultRequestHeaders.Add("Accept", "application/json");

                String uri = callbackWithCode.Split("?")[0];

                // Parses the code the same way getHtml does. The state is extracted but not sent
                // in the token request.
                String[] pp = callbackWithCode.Split("?")[1].Split("&");
                String code = pp[0].Contains("code") ? pp[0].Split("=")[1] : pp[1].Split("=")[1];
                String state = pp[0].Contains("code") ? pp[1].Split("=")[1] : pp[0].Split("=")[1];

                string domain = getDomain(config.url);
                var domainUri = (new System.Uri(domain));

                // Cookies from every stored host are added under the config.url host. When two
                // hosts hold a cookie with the same name and path, the later one added replaces
                // the earlier in the container.
                foreach (string dom in this.cookies.Keys)
                {
                    foreach (Cookie ck in this.cookies[dom].Values)
                    {
                        Console.WriteLine("Have cookie in [" + dom + "] " + ck.Name + "=" + ck.Value);
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }

                // The redirect_uri is sent as configured, without the unescaping applied in
                // authorize. FormUrlEncodedContent encodes each value as a form field.
                TokenRequest request = new TokenRequest();
                request.client_id = config.clientId;
                request.code = code;
                request.redirect_uri = config.redirectUri;
                request.code_verifier = codeVerifier;

                var response = client.PostAsync(config.url + "/oauth2/v1/token",
                                    new FormUrlEncodedContent( request.getDictionary() )).Result;


                var html = response.Content.ReadAsStringAsync().Result;
                setHeaders(getDomain(config.url), response.Headers);

                Console.WriteLine("statuscode " + response.StatusCode.ToString());
                Console.WriteLine("ReasonPhrase " + response.ReasonPhrase);
                Console.WriteLine("RequestUri " + response.RequestMessage.RequestUri?.ToString());

                // The reply is parsed with the same tolerant settings as the authn calls, so an
                // error body produces a TokenResponse with empty token fields rather than an
                // exception.
                result = (TokenResponse)JsonConvert.DeserializeObject(html,
                                typeof(TokenResponse), new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                });

                Console.WriteLine(html);

            }

            return result;
        }

        /// <summary>
        /// Fetches a fixed page with the access token as a bearer credential and with every stored
        /// cookie attached. The sessionToken parameter is not used in the body.
        /// </summary>
        public string getPage(string access_token, string sessionToken)
        {
            
            var page = "https://dev.guide.example/en/medical/musculoskeletal-disorders/spinal-disorders/back-pain/back-and-neck-pain/";
            CookieContainer cookies = new CookieContainer();
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            handler.AllowAutoRedirect = true;
            using (HttpClientHandler httpClientHandler = handler)
            using (HttpClient client = new HttpClient(httpClientHandler))
            {

                string domain = getDomain(page);
                var domainUri = (new System.Uri(domain));

                // Cookies from every stored host are attached under the page's host so the request
                // carries the whole collected session.
                foreach (string dom in this.cookies.Keys)
                {
                    foreach (Cookie ck in this.cookies[dom].Values)
                    {
                        Console.WriteLine("Have cookie in [" + dom + "] " + ck.Name + "=" + ck.Value);
                        handler.CookieContainer.Add(domainUri, ck);
                    }
                }

                // This loop only logs the cookies filed under the page's own host; those cookies
                // were already added by the loop above.
                if (this.cookies.ContainsKey(domain))
                {
                    foreach (Cookie ck in this.cookies[domain].Values)
                    {
                        Console.WriteLine("Set cookie " + ck.Name + "=" + ck.Value);
                    }
                }

                Console.WriteLine("ACCESS_TOKEN:***");
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + access_token);
                var html = client.GetAsync(page).Result.Content.ReadAsStringAsync().Result;

                // Math.Min keeps Substring in range for bodies shorter than 800 characters.
                Console.WriteLine("TEXT:::::::::::::::::" + html.Substring(0, Math.Min(800, html.Length)));

                return html;

            }
        }


        private string getDomain(string uri)
        {
            if (uri.IndexOf("/", 10) > 0)
                return uri.Substring(0, uri.IndexOf("/", 10));
            return uri;
        }

        /// <summary>
        /// Copies every cookie the container holds for the domain into the shared store, creating
        /// the host entry on first use and replacing cookies with the same name.
        /// </summary>
        private void keepCookies(CookieContainer container, string domain)
        {
            foreach (Cookie ck in container.GetCookies(new System.Uri(domain)))
            {
                if (!cookies.ContainsKey(domain))
                    cookies.Add(domain, new Dictionary<string, Cookie>());
                cookies[domain][ck.Name] = ck;
            }
        }

        /// <summary>
        /// Parses raw Set-Cookie values into the shared store by hand, reading only the name, the
        /// value, a path and a domain attribute.
        /// </summary>
        private void setHeaders(string domain, HttpResponseHeaders headers)
        {
            foreach (var header in headers)
            {
                if (header.Key.ToLower().Equals("set-cookie"))
                {
                    foreach (var cookieStr in header.Value)
                    {
                        Console.WriteLine("Parsing cookie " + cookieStr);
                        // The first segment holds name=value. For sid=abc; path=/p; domain=x, the
                        // name is sid and the value is abc.
                        string[] cs = cookieStr.Split(";");
                        string name = cs[0].Split("=")[0];
                        string value = cs[0].Split("=")[1];
                        string path = "/";
                        string dom = domain;
                        // Every segment, including the first, is checked. "path" is matched in its
                        // written case only, while "domain" is matched case-insensitively; the
                        // text after the first "=" becomes the attribute value.
                        foreach (string c in cs)
                        {
                            if (c.IndexOf("path") >= 0)
                                path = c.Split("=")[1];

                            if (c.ToLower().IndexOf("domain") >= 0)
                                dom = c.Split("=")[1];
                               
                        }
                        // Domain attributes normally carry no scheme, so they fail this test and
                        // the cookie is filed under the responding host. This keeps every key in
                        // the store in the scheme-plus-host form that the other methods look up.
                        if (!dom.StartsWith("https://") && !dom.StartsWith("http://"))
                        {
                            dom = domain;
                        }
                        Console.WriteLine("Add cookie [" + dom + "] " + name + "=" + value);
                        if (!cookies.ContainsKey(dom))
                        {
                            cookies.Add(dom, new Dictionary<string, Cookie>());
                        }

                        // Both branches end with the newest cookie stored under its name. The
                        // earlier cookie's path and other settings are replaced, not merged.
                        if (cookies[dom].ContainsKey(name))
                        {
                            cookies[dom][name] = new Cookie(name, value, path);
                        } else
                        {
                            cookies[dom].Add(name, new Cookie(name, value, path));
                        }
                    }
                    
                }
            }
        }
    }
}
