namespace TalbeRio.Translation.uidata
{
    // The options of the configuration model's lists, nested so that they don't clash with the WebForms ListItem
    // of the pages that use this namespace.
    public partial class UIConfig
    {
        /// <summary>
        /// An option of a list on the configuration page; two options are equal when text and value are
        /// </summary>
        public class ListItem
        {
            public ListItem(string text, string value)
            {
                Text = text;
                Value = value;
            }

            public string Text { get; set; }

            public string Value { get; set; }

            /// <summary>
            /// Equality is by Text and Value together. A ListItemExt equals a ListItem with the
            /// same pair because Checked is never compared.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is ListItem other && other.Text == Text && other.Value == Value;
            }

            /// <summary>
            /// Hashing Value alone keeps the contract with Equals: equal items share a Value, so
            /// they share a hash. A null Value hashes like an empty one.
            /// </summary>
            public override int GetHashCode()
            {
                return (Value ?? "").GetHashCode();
            }
        }

        /// <summary>
        /// An option that may be checked
        /// </summary>
        public class ListItemExt : ListItem
        {
            public ListItemExt(string text, string value, bool isChecked) : base(text, value)
            {
                Checked = isChecked;
            }

            public bool Checked { get; set; }
        }
    }
}
