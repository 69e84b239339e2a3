/*
 * Holds the description text of one tip and nothing else.
 */
namespace Telnezo.Common.Model
{
    public class TipModel
    {
        public string TipDescription { get; set; }
    }
}
