namespace TalbeRio.Connect.Model
{
    /// <summary>
    /// Plain data holder; nothing here ties values to type.
    /// </summary>
    public class CustomAttribute
    {
        public bool mandatory { get; set; }
        public string name { get; set; }
        /// <summary>e.g. "TEXT" or "COMBO"</summary>
        public string type { get; set; }
        /// <summary>choices of a COMBO, comma-separated</summary>
        public string values { get; set; }
    }
}
