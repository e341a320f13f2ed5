/*
 * Holds one document to upload: its raw bytes, their encoding, the name of a file format profile,
 * and the source and target languages.
 */
namespace TalbeRio.Connect.Model
{
    public class Document
    {
        public string clientIdentifier { get; set; }
        public byte[] data { get; set; }
        public string encoding { get; set; }
        /// <summary>name of the project's file format profile</summary>
        public string fileformat { get; set; }
        public string name { get; set; }
        public string sourceLanguage { get; set; }
        public string[] targetLanguages { get; set; }
    }
}
