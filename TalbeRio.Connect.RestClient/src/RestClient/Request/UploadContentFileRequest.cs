/*
 * Builds a content upload from a file on disk. The constructor checks the file and type, reads all
 * the bytes at once and falls back to the file's own name. getParameters then turns the fields
 * into a key-value map for sending. Optional fields can be set after construction and are sent
 * only when they are non-blank, set or positive, so callers must set them before calling
 * getParameters. Custom attributes and metadata travel as JSON text.
 */
using TalbeRio.Connect.RestClient.Handlers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Upload Content Request object based on a file
	/// </summary>
	public class UploadContentFileRequest : GCRequest {

		public byte[] fileBytes { get; }


		public string fileName { get; }


		public string fileType { get; }


		public string uniqueIdentifier { get; set; }


		public string contextUrl { get; set; }


		public string publicPreviewUrl { get; set; }


		public string submitter { get; set; }


		public string path { get; set; }


		public string customAttributes { get; set; }


		public double sequenceNumber { get; set; }


		public string changeDetectionData { get; set; }


		public string sourceLocale { get; set; }


		public string version { get; set; }

		
		[JsonConverter(typeof(DateTimeConverter))]
		public DateTime lastUpdated { get; set; }


		public Dictionary<string, object> metadata { get; set; }


		/// <summary>
		/// File.Exists is false for a null or missing path, so both cases throw here; the file is
		/// read whole at this point, so later edits to it are not picked up.
		/// </summary>
		public UploadContentFileRequest(string filePath, string name, string fileType, string uniqueIdentifier = null, string contextUrl = null, string submitter = null, string path = null, Dictionary<string, object> customAttributes = null, int sequenceNumber = 0, string publicPreviewUrl = null) {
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
			// A blank name falls back to the path's file name, e.g. C:\in\a.xml gives a.xml.
			if (string.IsNullOrWhiteSpace(name)) {
				this.fileName = Path.GetFileName(filePath);
			}
			this.uniqueIdentifier = uniqueIdentifier;
			this.contextUrl = contextUrl;
			this.submitter = submitter;
			this.path = path;
			// A null dictionary serializes to the text null, not to a null string.
			this.customAttributes = JsonConvert.SerializeObject(customAttributes);
			this.sequenceNumber = sequenceNumber;
			this.publicPreviewUrl = publicPreviewUrl;
		}


		/// <summary>
		/// Set Custom Attributes
		/// </summary>
		/// <param name="customAttributes"></param>
		public void setCustomAttributes(Dictionary<string, object> customAttributes) {
			this.customAttributes = JsonConvert.SerializeObject(customAttributes);
		}


		/// <summary>
		/// Convert to Dictionary
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> getParameters() {
			// Starts from an empty map rather than the base parameters; file, name and file_type
			// are always present, in that order.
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
			if (!string.IsNullOrWhiteSpace(publicPreviewUrl)) {
				parameters.Add("public_preview_url", publicPreviewUrl);
			}
			if (!string.IsNullOrWhiteSpace(submitter)) {
				parameters.Add("submitter", submitter);
			}
			if (!string.IsNullOrWhiteSpace(path)) {
				parameters.Add("path", path);
			}
			// Also skips the literal text null, which is what a null attributes dictionary
			// produces.
			if (!string.IsNullOrWhiteSpace(customAttributes) && customAttributes != "null") {
				parameters.Add("custom_attributes", customAttributes);
			}
			if (!string.IsNullOrWhiteSpace(changeDetectionData)) {
				parameters.Add("change_detection_data", changeDetectionData);
			}
			// Null or empty metadata is left out; otherwise the whole dictionary goes as one JSON
			// string.
			if (metadata != null && metadata.Count > 0) {
				parameters.Add("metadata", JsonConvert.SerializeObject(metadata));
			}
			if (!string.IsNullOrWhiteSpace(sourceLocale)) {
				parameters.Add("source_locale", sourceLocale);
			}
			if (!string.IsNullOrWhiteSpace(version)) {
				parameters.Add("version", version);
			}
			// An unset DateTime is 0001-01-01, so this cutoff leaves out last_updated unless a
			// real date was set.
			DateTime defaultDate = new DateTime(2000, 1, 1);
			if (lastUpdated > defaultDate) {
				// when time to send to the platform i.e. right here, convert to a UNIX timestamp
				DateTime start = new DateTime(1970, 1, 1);
				TimeSpan w = lastUpdated - start;

				// Milliseconds since 1970-01-01 with the fraction truncated, e.g. 2020-01-01 00:00
				// gives 1577836800000; DateTime Kind is ignored, so the value is UTC only if
				// lastUpdated was.
				long toServer = (long)w.TotalMilliseconds;

				parameters.Add("last_updated", toServer);
			}


			// Zero, the constructor default, and negative values are left out.
			if (sequenceNumber > 0) {
				parameters.Add("sequence_number", sequenceNumber);
			}
			return parameters;
		}
	}
}
