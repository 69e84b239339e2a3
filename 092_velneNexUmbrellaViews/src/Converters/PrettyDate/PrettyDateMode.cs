/*
 * Byte-sized mode for pretty date formatting: Past is 0, Neutral is 1.
 */
namespace velneNex.Umbrella.Views.Converters.PrettyDate
{
    public enum PrettyDateMode : byte
    {
        Past = 0x00,
        Neutral,
    }
}
