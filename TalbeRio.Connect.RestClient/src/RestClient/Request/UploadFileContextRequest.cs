/*
 * Describes a preview context file by its path and kind. The constructor only checks that the file
 * exists, and getParameters sends the path itself, not the file's contents.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace TalbeRio.Connect.RestClient.Request {
	public class UploadFileContextRequest {

		public ContextType contextType { get; }
		

		[JsonProperty("preview_file")]
		public string filePath { get; set; }


		[JsonProperty("html_file_name")]
		public string htmlFileName { get; set; }


		[JsonProperty("unique_id")]
		public string uniqueId { get; set; }


		[JsonProperty("type")]
		public string xsltType { get; set; }


		public enum ContextType {
			HTML, ZIP, XSLT
		}


		/// <summary>
		/// The optional names default to null, and null values are then left out of the parameters.
		/// </summary>
		public UploadFileContextRequest(string filePath, ContextType contextType, string htmlFileName = null, string uniqueId = null) {
			if (!File.Exists(filePath)) {
				throw new Exception($"File does not exist - {filePath}");
			}
			this.filePath = filePath;
			this.contextType = contextType;
			this.htmlFileName = htmlFileName;
			this.uniqueId = uniqueId;
		}


		/// <summary>
		/// The kind itself is never sent; it only decides whether type is included.
		/// </summary>
		public Dictionary<string, object> getParameters() {
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// type goes out only when xsltType is non-blank and the kind is XSLT; with HTML or ZIP
			// it is dropped.
			if (!string.IsNullOrWhiteSpace(xsltType)) {
				if (ContextType.XSLT.Equals(contextType)) {
					parameters.Add("type", xsltType.ToString());
				}
			}
			parameters.Add("preview_file", filePath);
			if (!string.IsNullOrWhiteSpace(htmlFileName)) {
				parameters.Add("html_file_name", htmlFileName);
			}
			if (!string.IsNullOrWhiteSpace(uniqueId)) {
				parameters.Add("unique_id", uniqueId);
			}
			return parameters;
		}
	}
}
