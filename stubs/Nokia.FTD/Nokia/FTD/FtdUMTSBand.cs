// Stands in for the phone's native field-test bridge: a UMTS band, by its number (0: none chosen).
namespace Nokia.FTD
{
    public enum FtdUMTSBand
    {
    }
}
