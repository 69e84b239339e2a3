/*
 * Lists the five flush levels a zlib stream operation can be asked for.
 */
namespace SharpGIS.ZLib {
    public enum FlushType {
        None,
        Partial,
        Sync,
        Full,
        Finish
    }
}
