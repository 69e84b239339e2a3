/*
 * Declares JPEG marker operations: splitting byte data into markers, parsing one at an index,
 * finding an APP1 marker by its header, and forming new marker bytes.
 */
using System.Collections.Generic;
using Nokia.Metadata.Jpeg;

namespace Nokia.Metadata.Interface
{
    public interface IJpegHelper
    {
        Marker FindMatchingApp1Marker(string header, List<Marker> markerList, byte[] data);
        
        Marker ParseNextMarker(byte[] data, int index);
        List<Marker> GetMarkersFromJpegData(byte[] data);

        byte[] FormMarker(string name, byte value, byte[] data);

        int GetStartOfMarkerIndex(byte[] data, int index);
    }
}
