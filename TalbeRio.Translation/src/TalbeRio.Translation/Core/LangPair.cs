namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// A language: its display name and its locale.
    /// </summary>
    public class LangPair
    {
        public string Name { get; set; }
        public string Locale { get; set; }

        public LangPair(string name, string locale)
        {
            Name = name;
            Locale = locale;
        }

        public LangPair(string code, string locale, string name)
        {
            Name = name;
            Locale = locale;
        }
    }
}
