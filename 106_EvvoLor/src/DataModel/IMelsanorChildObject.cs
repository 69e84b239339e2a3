/*
 * Contract for objects that carry a readable and writable Parent value.
 */
using EvvoLor.DataModel;

namespace EvvoLor.DataModel
{
    internal interface IMelsanorChildObject
    {
        Parent parent { get; set; }
    }
}
