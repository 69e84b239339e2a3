// Stands in for the SimpleJson library's JsonArray: a JSON array as a list of its values.
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonArray : List<object>
    {
    }
}
