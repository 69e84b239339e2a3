/*
 * Names three zlib stream framings, each with an explicit fixed numeric value.
 */
namespace SharpGIS.ZLib {
    internal enum ZlibStreamFlavor {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952,
    }
}
