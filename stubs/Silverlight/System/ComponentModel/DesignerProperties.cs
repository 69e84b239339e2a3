// Stands in for the phone's System.ComponentModel.DesignerProperties (Silverlight's System.Windows.dll): the code
// never runs inside a designer here.
namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }

        public static bool GetIsInDesignMode(System.Windows.DependencyObject element) { return false; }
    }
}
