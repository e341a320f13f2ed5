/*
 * Maps a Connect project model into UI models: a project with its language directions and custom
 * attributes. Both GLProject constructors start the two lists empty. The converting one then fills
 * them with one new object per source direction and per source attribute, in source order.
 */
using System.Collections.Generic;

namespace TalbeRio.Translation.ui
{
    public class GLProject
    {
        public GLProject() {
            LanguageDirections = new List<GLLanguageDirection>();
            CustomAttributes = new List<GLCustomAttribute>();
        }
        /// <summary>
        /// Name, short code and ticket are copied straight from the source project, while both
        /// lists are rebuilt here rather than shared with it.
        /// </summary>
        public GLProject(TalbeRio.Connect.Model.Project project)
        {
            Name = project.name;
            ShortCode = project.shortcode;

            Ticket = project.ticket;
            LanguageDirections = new List<GLLanguageDirection>();
            CustomAttributes = new List<GLCustomAttribute>();
            foreach (var item in project.languageDirections)
            {
                GLLanguageDirection languageDirection = new GLLanguageDirection(item);
                LanguageDirections.Add(languageDirection);
            }
            // A null attribute list leaves CustomAttributes empty rather than null.
            if (project.customAttributes != null)
            {
                foreach (var item in project.customAttributes)
                {
                    CustomAttributes.Add(new GLCustomAttribute(item.mandatory, item.name, item.type, item.values));
                }
            }
        }

        public string Name { get; set; }
        public string ShortCode { get; set; }
        public string Ticket { get; set; }
        public List<GLLanguageDirection> LanguageDirections { get; set; }
        public List<GLCustomAttribute> CustomAttributes { get; set; }
    }

    public class GLCustomAttribute
    {
        public bool mandatory { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string values { get; set; }
        /// <summary>
        /// No constructor sets value, so it starts null; it is separate from the values string
        /// passed in.
        /// </summary>
        public string value { get; set; }

        public GLCustomAttribute(bool mandatory, string name, string type, string values)
        {
            this.mandatory = mandatory;
            this.name = name;
            this.type = type;
            this.values = values;
        }
    }

    public class GLLanguageDirection
    {
        /// <summary>
        /// Leaves both languages null; the constructor below copies them from a Connect direction.
        /// </summary>
        public GLLanguageDirection()
        {

        }
        public GLLanguageDirection(TalbeRio.Connect.Model.LanguageDirection item)
        {
            this.SourceLanguage = item.sourceLanguage;
            this.TargetLanguage = item.targetLanguage;
        }

        public string SourceLanguage { get; set; }
        public string TargetLanguage { get; set; }
    }
}
