/*
 * Serializable data-contract record that describes one media entry by address, type label and a
 * span given as two integers.
 */
using System;
using System.Runtime.Serialization;

namespace MediaKit
{
    [DataContract]
    public class Item
    {
        [DataMember]
        public string URL;
        [DataMember]
        public string Type;
        [DataMember]
        public Int32 Start;
        [DataMember]
        public Int32 Duration;
    }
}
