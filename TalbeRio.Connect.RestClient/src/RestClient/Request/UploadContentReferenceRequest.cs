/*
 * Holds file bytes and a name for a reference upload, either given directly or read from disk, and
 * exposes them as the file and name parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TalbeRio.Connect.RestClient.Request {
	/// <summary>
	/// Upload content reference request
	/// </summary>
	public class UploadContentReferenceRequest : GCRequest {

		public byte[] fileBytes { get; }


		public string fileName { get; }


		/// <summary>
		/// Rejects null or empty bytes and a blank name, each with its own message.
		/// </summary>
		public UploadContentReferenceRequest(byte[] fileBytes, string name) : base() {
			if (fileBytes == null || fileBytes.Length == 0) {
				throw new Exception("Empty bytes");
			}
			if (string.IsNullOrWhiteSpace(name)) {
				throw new Exception("File name is required");
			}
			this.fileBytes = fileBytes;
			this.fileName = name;
		}


		/// <summary>
		/// A missing or null path throws, and a blank name falls back to the path's file name; an
		/// empty file is not rejected here.
		/// </summary>
		public UploadContentReferenceRequest(string filePath, string name) : base() {
			if (!File.Exists(filePath)) {
				throw new Exception($"File does not exist - {filePath}");
			}
			fileBytes = File.ReadAllBytes(filePath);
			// if name is un-specified, use the actual file name
			this.fileName = name;
			if (string.IsNullOrWhiteSpace(name)) {
				this.fileName = Path.GetFileName(filePath);
			}
		}


		/// <summary>
		/// Builds a fresh map rather than extending the base parameters.
		/// </summary>
		public Dictionary<string, object> getParameters() {
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("file", fileBytes);
			parameters.Add("name", fileName);
			return parameters;
		}
	}
}
