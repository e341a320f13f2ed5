using System.Collections.Generic;

namespace TalbeRio.Translation.uidata
{
    /// <summary>
    /// Values of the configuration form that have no setting of their own: the content types chosen as non-translatable
    /// </summary>
    public class UIChange
    {
        /// <summary>
        /// There is no initializer, so Selected stays null until something assigns it.
        /// </summary>
        public List<string> Selected { get; set; }
    }
}
