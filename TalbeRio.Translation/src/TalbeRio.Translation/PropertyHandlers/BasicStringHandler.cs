namespace TalbeRio.Translation.PropertyHandlers.BuildInProperty
{
    /// <summary>
    /// Handles a property whose value travels as its plain text.
    /// </summary>
    public class BasicStringHandler
    {
        /// <summary>
        /// A null value becomes an empty string, so it comes back from TranslateFromXml as empty,
        /// not null.
        /// </summary>
        public static string TranslateToXml(object value)
        {
            return value == null ? "" : value.ToString();
        }

        public static object TranslateFromXml(string xml)
        {
            return xml;
        }
    }
}
