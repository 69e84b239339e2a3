// Stands in for the SimpleJson library's JsonObject: a JSON object as a dictionary of its members.
using System;
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object>
    {
        public JsonObject() : base(StringComparer.Ordinal) { }
    }
}
