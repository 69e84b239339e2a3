// Stand-in for the phone's Windows.Foundation.Metadata.ThreadingAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ThreadingAttribute : Attribute
    {
        public ThreadingAttribute(ThreadingModel model)
        {
        }
    }
}
