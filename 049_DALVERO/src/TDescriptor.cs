/*
 * Transfer object pairing a type string with a data string.
 */
using System;

namespace DALVERO
{
    public class TDescriptor : DTO
    {
        public String type { get; set; }

        public String data { get; set; }
    }
}
