/*
 * Four unsigned 32-bit words grouped as one mutable value type, copied on assignment.
 */
using System;

namespace Telnezo.Api
{
    struct ABCDStruct
    {
        public UInt32 A;
        public UInt32 B;
        public UInt32 C;
        public UInt32 D;
    }
}
