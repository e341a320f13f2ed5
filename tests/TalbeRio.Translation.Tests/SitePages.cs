/*
 * Sends requests to the site through one ASP.NET application host and reads each response body as
 * UTF-8 text. The host is created on first use and reused by every later call. Get is a plain GET.
 * PostBack scrapes the form fields out of a page fetched earlier, lays the caller's changes over
 * them and posts them URL-encoded. A test can therefore chain a GET with postbacks that carry the
 * page's own hidden state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using TalbeRio.Stubs.Site;

namespace TalbeRio.Translation.Tests
{
    // Drives the site's pages as a browser would: requests go through the site's own ASP.NET host
    // (its application folder as the build lays it out), and postbacks carry the page's own form fields.
    public static class SitePages
    {
        private static Host _host;
        public const string Ui = "/modules/TalbeRio.Translation/views/ui/";

        private static Host Site
        {
            get
            {
                if (_host == null)
                {
                    // Five levels up from the test output folder, then into the site's built
                    // application folder.
                    string appRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Site/bin/Release/site"));
                    // CreateApplicationHost builds the Host in a new application domain rooted at
                    // appRoot and returns a proxy to it, so Process runs inside the site's domain.
                    _host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", appRoot);
                }
                return _host;
            }
        }

        public static ResponseData Send(string verb, string pathAndQuery, byte[] body = null, string contentType = null)
        {
            // Splits only at the first '?', so "/a.aspx?id=5&b=?" gives the path "/a.aspx" and the
            // query "id=5&b=?". Without a '?' the query is empty.
            string[] parts = pathAndQuery.Split(new[] { '?' }, 2);
            var headers = new List<string[]>();
            if (contentType != null)
            {
                headers.Add(new[] { "Content-Type", contentType });
            }
            return Site.Process(new RequestData
            {
                Verb = verb,
                Path = parts[0],
                Query = parts.Length > 1 ? parts[1] : "",
                Headers = headers.ToArray(),
                Body = body ?? new byte[0],
                SiteUrl = "http://127.0.0.1/",
            });
        }

        public static string Text(this ResponseData response) => Encoding.UTF8.GetString(response.Body);

        public static string Get(string pathAndQuery) => Send("GET", pathAndQuery).Text();

        /// <summary>Posts the form of <paramref name="html"/> back, with <paramref name="changes"/> over its own fields.</summary>
        public static string PostBack(string pathAndQuery, string html, IDictionary<string, string> changes)
        {
            Dictionary<string, string> fields = FormFields(html);
            foreach (KeyValuePair<string, string> change in changes)
            {
                // A change replaces a scraped field or adds a new one. A change set to null drops
                // the field, because the body below skips null values.
                fields[change.Key] = change.Value;
            }
            // Fields with a null value are left out, which covers both a select that has no
            // options and a change to null.
            string body = string.Join("&", fields.Where(f => f.Value != null).Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            return Send("POST", pathAndQuery, Encoding.UTF8.GetBytes(body), "application/x-www-form-urlencoded").Text();
        }

        /// <summary>The fields a browser would send: inputs (checked ones only for boxes), text areas, selected options.</summary>
        public static Dictionary<string, string> FormFields(string html)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attr(input.Value, "name"), type = (Attr(input.Value, "type") ?? "text").ToLowerInvariant();
                // Nameless inputs and buttons never post. Checkboxes and radios post only when
                // their tag contains "checked".
                if (name == null || type == "submit" || type == "button" || type == "image" || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked")))
                {
                    continue;
                }
                // A checkbox without a value posts "on", and any other input without a value posts
                // "". A later tag with the same name overwrites an earlier one.
                fields[name] = WebUtility.HtmlDecode(Attr(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match area in Regex.Matches(html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                fields[Attr(area.Value, "name")] = WebUtility.HtmlDecode(area.Groups[1].Value);
            }
            foreach (Match select in Regex.Matches(html, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // Takes the option marked selected, otherwise the first option, as a browser
                // would.
                Match option = Regex.Match(select.Groups[1].Value, "<option[^>]*selected[^>]*>", RegexOptions.IgnoreCase);
                option = option.Success ? option : Regex.Match(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                fields[Attr(select.Value, "name")] = option.Success ? WebUtility.HtmlDecode(Attr(option.Value, "value")) : null;
            }
            return fields;
        }

        private static string Attr(string tag, string name)
        {
            // The leading whitespace keeps "name" from matching inside attributes such as
            // "data-name". Only quoted values match, so an unquoted value reads as null.
            Match m = Regex.Match(tag, "\\s" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            // Group 2 holds a double-quoted value and group 3 a single-quoted one.
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}
