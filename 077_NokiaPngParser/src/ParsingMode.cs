/*
 * Chooses how far Parse reads: every chunk, the chunks before the first IDAT, or only the first
 * chunk.
 */
namespace Nokia.PngParser
{
    public enum ParsingMode
    {
        CompleteFile,
        Metadata,
        BasicInfo
    }
}
