namespace TalbeRio.Translation.WebAPI.Models
{
    /// <summary>
    /// A translation job and its settings, as the wizard shows it.
    /// </summary>
    public class TranslationProjectJson
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DueDate { get; set; }
        // name of the Project Director project
        public string Pd { get; set; }
        public ProjectLocaleJson SourceLocale { get; set; }
        public ProjectLocaleJson[] TargetLocales { get; set; }
        public string PostAction { get; set; }
        public JobSettingJson[] PostActions { get; set; }
        /// <summary>
        /// Each array holds one entry per setting. An entry's Field names the job property it
        /// applies to.
        /// </summary>
        public JobSettingJson[] ContentSettings { get; set; }
        public JobSettingJson[] RefTypes { get; set; }
        public JobSettingJson[] JobSettings { get; set; }
        public bool LoadTree { get; set; }
    }

    public class ProjectLocaleJson
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Field { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// One setting of a translation job: Field names the TranslationProject property.
    /// </summary>
    public class JobSettingJson
    {
        public string Name { get; set; }
        public string Field { get; set; }
        /// <summary>
        /// Typed as object, so the runtime type depends on the setting and on the deserializer.
        /// Callers have to convert it before use.
        /// </summary>
        public object Value { get; set; }
    }
}
