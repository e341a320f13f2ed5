/*
 * Sends hand-built multipart/form-data POSTs with Basic authentication to a conversion service.
 * uploadToServer sends a connector ID, a type and a file, then returns the preview URL taken from
 * the reply. testConnection sends only the connector ID to check that the call succeeds. Both
 * count a reply as success only when its text contains "status":200, and they throw otherwise.
 */
using EPiServer.Core;
using TalbeRio.Connect;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Specialized;
using TalbeRio.Translation.Common;
using System.Net.Http;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Simple class which has only function to send full html to FileConverter service and receive preview url.
    /// </summary>
    public class PreviewUploader
    {
        /**
         * Uploads translated content to the server.  
         **/
        public string uploadToServer(string username, string password, string url, string connector_id, string filePath, string type = "HTML_ZIP")
        {

            // Text fields sent before the file part, each as its own form-data section.
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("connector_id", connector_id);
            nvc.Add("type", type);

            // The boundary comes from the current tick count in hex, so each request gets a
            // different one.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.UTF8.GetBytes("--" + boundary + "\r\n");

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;
            // Basic credentials are username:password encoded as UTF-8, then Base64.
            string credentinals = Convert.ToBase64String(System.Text.Encoding.GetEncoding("UTF-8").GetBytes(username + ":" + password));
            request.Headers.Add("Authorization", "Basic " + credentinals);

            Stream requestStream = request.GetRequestStream();


            string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\nContent-Type: text/plain; charset=UTF-8\r\n\r\n{1}\r\n";
            // Each field is a boundary line, then headers, a blank line and the value.
            foreach (string key in nvc.Keys)
            {
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                requestStream.Write(formitembytes, 0, formitembytes.Length);
            }
            // This boundary opens the file part that follows.
            requestStream.Write(boundarybytes, 0, boundarybytes.Length);

            string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\nContent-Transfer-Encoding: binary\r\n\r\n";
            string paramName = "preview_file";
            string contentType = "application/octet-stream";

            string header = string.Format(headerTemplate, paramName, Path.GetFileName(filePath), contentType);
            byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
            requestStream.Write(headerbytes, 0, headerbytes.Length);

            // The file is streamed into the request body in 4 KB chunks.
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                requestStream.Write(buffer, 0, bytesRead);
            }

            fileStream.Close();

            // The closing delimiter ends with "--", which marks the end of the body.
            byte[] trailer = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            requestStream.Write(trailer, 0, trailer.Length);
            requestStream.Close();

            WebResponse response = null;

            try
            {
                response = request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream);
                string resultStr = reader.ReadToEnd();
                if (resultStr.IndexOf("\"status\":200") >= 0)
                {
                    var urlStart = resultStr.IndexOf("\"static_url\":") + "\"static_url\":\"".Length;
                    var url2Start = resultStr.IndexOf('"', urlStart + 1);
                    string result = resultStr.Substring(urlStart, url2Start - urlStart);
                    reader.Close();
                    response.Close();
                    return result;
                }
                throw new Exception("Seems that status is not 200. " + resultStr);
            }
            catch (Exception ex)
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                // Any failure in reading the reply, a non-200 status included, is rethrown as a
                // new exception holding only the original message text and no inner exception;
                // errors while writing the request happen before the try and propagate as they
                // are.
                throw new Exception("Error occurred while converting file" + ex.Message);
            }
            finally
            {
                request = null;
            }
        }

        /// <summary>
        /// Same request shape as uploadToServer but without the type field or file part; it returns
        /// true or throws, and never returns false.
        /// </summary>
        public bool testConnection(string username, string password, string url, string connector_id){
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("connector_id", connector_id);

            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.UTF8.GetBytes("--" + boundary + "\r\n");

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.KeepAlive = true;
            string credentinals = Convert.ToBase64String(System.Text.Encoding.GetEncoding("UTF-8").GetBytes(username + ":" + password));
            request.Headers.Add("Authorization", "Basic " + credentinals);

            Stream requestStream = request.GetRequestStream();


            string formdataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\nContent-Type: text/plain; charset=UTF-8\r\n\r\n{1}\r\n";
            foreach (string key in nvc.Keys)
            {
                requestStream.Write(boundarybytes, 0, boundarybytes.Length);
                string formitem = string.Format(formdataTemplate, key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                requestStream.Write(formitembytes, 0, formitembytes.Length);
            }

            // The trailer follows the last field directly because no file part is sent.
            byte[] trailer = System.Text.Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            requestStream.Write(trailer, 0, trailer.Length);
            requestStream.Close();

            WebResponse response = null;

            try
            {
                response = request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream);
                string resultStr = reader.ReadToEnd();
                if (resultStr.IndexOf("\"status\":200") >= 0)
                {
                    return true;
                }
                throw new Exception("Seems that status is not 200. " + resultStr);
            }
            catch (Exception ex)
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                throw new Exception("Error occurred while converting file" + ex.Message);
            }
            finally
            {
                request = null;
            }
        }
    }
}
