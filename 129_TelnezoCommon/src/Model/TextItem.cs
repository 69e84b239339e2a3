/*
 * Wraps a single string, set by the constructor and writable afterwards.
 */
namespace Telnezo.Common.Model
{
    public class TextItem
    {
        public TextItem(string text)
        {
            Text = text;
        }
        public string Text { get; set; }
    }
}
