/*
 * Exposes a node's children and parent so a tree can be walked.
 */
using System.Collections.Generic;

namespace Raldavan.Common.UI
{
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();
        T Parent { get; }
    }
}
