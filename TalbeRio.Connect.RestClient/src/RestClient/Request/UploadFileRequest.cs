/*
 * Builds a file upload from bytes or from a path; both constructors validate their input and
 * serialize the custom attributes to JSON. getParameters returns a fresh map holding the raw
 * bytes, name and type, plus each optional field only when it is non-blank or positive.
 * setCustomAttributesAsJson lets callers supply the attribute JSON text directly.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace TalbeRio.Connect.RestClient.Request {
	public class UploadFileRequest : GCRequest {

		public byte[] fileBytes { get; }


		public string fileName { get; }


		public string fileType { get; }


		public string uniqueIdentifier { get; set; }


		public string contextUrl { get; set; }


		public string submitter { get; set; }


		public string path { get; set; }


		public string customAttributes { get; set; }




		public int sequenceNumber { get; set; }


		/// <summary>
		/// Requires non-empty bytes, a non-blank name and a type; the array is kept by reference,
		/// not copied.
		/// </summary>
		public UploadFileRequest(byte[] fileBytes, string name, string fileType, string uniqueIdentifier = null, string contextUrl = null, string submitter = null, string path = null, Dictionary<string, object> customAttributes = null, int sequenceNumber = 0) : base() {
			if (fileBytes == null || fileBytes.Length == 0) {
				throw new Exception("Empty bytes");
			}
			if (string.IsNullOrWhiteSpace(name)) {
				throw new Exception("File name is required");
			}
			if (string.IsNullOrWhiteSpace(fileType)) {
				throw new Exception("File type is required");
			}
			this.fileBytes = fileBytes;
			this.fileType = fileType;
			this.fileName = name;
			this.uniqueIdentifier = uniqueIdentifier;
			this.contextUrl = contextUrl;
			this.submitter = submitter;
			this.path = path;
			// A null dictionary becomes the JSON text null.
			this.customAttributes = JsonConvert.SerializeObject(customAttributes);
			this.sequenceNumber = sequenceNumber;
		}


		/// <summary>
		/// A missing or null path throws, and the file is read whole here; a blank name falls back
		/// to the file name, e.g. D:\src\page.html gives page.html.
		/// </summary>
		public UploadFileRequest(string filePath, string name, string fileType, string uniqueIdentifier = null, string contextUrl = null, string submitter = null, string path = null, Dictionary<string, object> customAttributes = null, int sequenceNumber = 0) : base() {
			if (!File.Exists(filePath)) {
				throw new Exception($"File does not exist - {filePath}");
			}
			if (string.IsNullOrWhiteSpace(fileType)) {
				throw new Exception("File type is required");
			}
			fileBytes = File.ReadAllBytes(filePath);
			this.fileType = fileType;
			// if name is un-specified, use the actual file name
			this.fileName = name;
			if (string.IsNullOrWhiteSpace(name)) {
				this.fileName = Path.GetFileName(filePath);
			}
			this.uniqueIdentifier = uniqueIdentifier;
			this.contextUrl = contextUrl;
			this.submitter = submitter;
			this.path = path;
			this.customAttributes = JsonConvert.SerializeObject(customAttributes);
			this.sequenceNumber = sequenceNumber;
		}


		/// <summary>
		/// Stores the text as given, without checking that it is JSON, replacing what the
		/// constructor serialized.
		/// </summary>
		public void setCustomAttributesAsJson(string attributesJson) {
			customAttributes = attributesJson;
		}


		/// <summary>
		/// Starts empty instead of from the base parameters; file, name and file_type are always
		/// added first.
		/// </summary>
		public Dictionary<string, object> getParameters() {
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("file", fileBytes);
			parameters.Add("name", fileName);
			parameters.Add("file_type", fileType);
			if (!string.IsNullOrWhiteSpace(uniqueIdentifier)) {
				parameters.Add("unique_identifier", uniqueIdentifier);
			}
			if (!string.IsNullOrWhiteSpace(contextUrl)) {
				parameters.Add("context_url", contextUrl);
			}
			if (!string.IsNullOrWhiteSpace(submitter)) {
				parameters.Add("submitter", submitter);
			}
			if (!string.IsNullOrWhiteSpace(path)) {
				parameters.Add("path", path);
			}
			// Blank or null attribute text is left out.
			if (!string.IsNullOrWhiteSpace(customAttributes)) {
				parameters.Add("custom_attributes", customAttributes);
			}
			// Zero, the default, is left out.
			if (sequenceNumber > 0) {
				parameters.Add("sequence_number", sequenceNumber);
			}
			return parameters;
		}
	}
}
