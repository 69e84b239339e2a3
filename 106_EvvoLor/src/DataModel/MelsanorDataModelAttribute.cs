using System;

namespace EvvoLor.DataModel
{
    /// <summary>Names a data model at the service and says what it supports.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MelsanorDataModelAttribute : Attribute
    {
        public MelsanorDataModelAttribute(string name) { Name = name; }

        public string Name { get; private set; }
        public bool Sync { get; set; }
        public bool SoftDelete { get; set; }
        public bool Collections { get; set; }
        public int MemberLimit { get; set; }
        public string LimitOrderProperty { get; set; }
    }
}
