// Stands in for the phone's System.Windows.Media.Stretch (Silverlight).
namespace System.Windows.Media
{
    public enum Stretch
    {
        None,
        Fill,
        Uniform,
        UniformToFill
    }
}
