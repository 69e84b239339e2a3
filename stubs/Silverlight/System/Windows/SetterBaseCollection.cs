// Stands in for the phone's System.Windows.SetterBaseCollection (Silverlight).
using System.Collections.ObjectModel;

namespace System.Windows
{
    public sealed class SetterBaseCollection : Collection<SetterBase>
    {
        public bool IsSealed { get; internal set; }
    }
}
