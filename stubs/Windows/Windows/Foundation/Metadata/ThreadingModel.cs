// Stand-in for the phone's Windows.Foundation.Metadata.ThreadingModel (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    public enum ThreadingModel
    {
        STA = 1,
        MTA = 2,
        Both = 3,
        InvalidThreading = 0,
    }
}
