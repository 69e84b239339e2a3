/*
 * Contract for a property that reports whether it holds a value.
 */
namespace Ixnotia.Locker.Models.Content
{
    public interface INullableProperty
    {
        bool HasValue { get; }
    }
}
