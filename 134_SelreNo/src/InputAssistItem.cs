using System;

namespace SelreNo
{
    /// <summary>
    /// One suggestion of the input assist list (history or dictionary); kept in the XML history files.
    /// Equal by Name ignoring case, so the history moves an entry that is added again.
    /// </summary>
    public class InputAssistItem
    {
        public string Name { get; set; }

        public override bool Equals(object otherItem)
        {
            InputAssistItem item = otherItem as InputAssistItem;
            return item != null && string.Equals(Name, item.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (Name ?? "").ToUpperInvariant().GetHashCode();
        }
    }
}
