// Stands in for the phone's System.Windows.Media.TransformCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows.Media
{
    public sealed class TransformCollection : Collection<Transform>
    {
    }
}
