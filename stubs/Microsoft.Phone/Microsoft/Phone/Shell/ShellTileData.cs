// Stands in for the phone's Microsoft.Phone.Shell.ShellTileData (Microsoft.Phone.dll).
using System;
using System.Text;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }

        // What the host prints for the tile: the data's kind and its set fields.
        public override string ToString()
        {
            StringBuilder text = new StringBuilder(GetType().Name);
            Describe(text);
            return text.ToString();
        }

        internal virtual void Describe(StringBuilder text)
        {
            Field(text, "Title", Title);
        }

        internal static void Field(StringBuilder text, string name, object value)
        {
            if (value != null)
            {
                text.Append(' ').Append(name).Append('=').Append(value is Uri ? ((Uri)value).OriginalString : value);
            }
        }
    }
}
