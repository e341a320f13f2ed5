/*
 * Describes a project by its identifier, name and short code, with its language pairs, custom
 * attributes and the names of its file formats.
 */
namespace TalbeRio.Connect.Model
{
    public class Project
    {
        public string ticket { get; set; }
        public string name { get; set; }
        public string shortcode { get; set; }
        public LanguageDirection[] languageDirections { get; set; }
        public CustomAttribute[] customAttributes { get; set; }
        public string[] fileFormats { get; set; }
    }
}
