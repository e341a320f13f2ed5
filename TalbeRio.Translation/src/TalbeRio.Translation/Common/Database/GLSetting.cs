namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// A named setting of the add-on, stored in the store GLSetting.
    /// </summary>
    public class GLSetting
    {
        /// <summary>
        /// Key of the setting; value holds its text as stored.
        /// </summary>
        public string name { get; set; }
        public string value { get; set; }
    }
}
