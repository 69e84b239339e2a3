// The ETA action's messages as the replacement reads and writes them (protocol buffers, field numbers of the client's
// contracts): the request's items (origin and destination in 1e-5 degree, a route style) and the answer's results
// (static and dynamic ETA in seconds, distance in metres).
using System.Collections.Generic;
using ProtoBuf;

namespace EtaServer
{
    [ProtoContract]
    public class EtaRequest
    {
        [ProtoMember(1)] public List<EtaRequestItem> Items { get; } = new List<EtaRequestItem>();
        [ProtoMember(2)] public string AvoidSetting { get; set; }
    }

    [ProtoContract]
    public class EtaRequestItem
    {
        [ProtoMember(1)] public int OriginLat { get; set; }
        [ProtoMember(2)] public int OriginLon { get; set; }
        [ProtoMember(3)] public int DestLat { get; set; }
        [ProtoMember(4)] public int DestLon { get; set; }
        [ProtoMember(5)] public int RouteStyle { get; set; }
    }

    [ProtoContract]
    public class EtaResponse
    {
        [ProtoMember(1)] public int Status { get; set; }
        [ProtoMember(2)] public string ErrorMessage { get; set; }
        [ProtoMember(3)] public List<EtaResult> Results { get; } = new List<EtaResult>();
    }

    [ProtoContract]
    public class EtaResult
    {
        [ProtoMember(1)] public long StaticEta { get; set; }
        [ProtoMember(2)] public long DynamicEta { get; set; }
        [ProtoMember(3, DataFormat = DataFormat.TwosComplement)] public double Distance { get; set; }
    }
}
