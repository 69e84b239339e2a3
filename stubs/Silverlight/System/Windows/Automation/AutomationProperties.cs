// Stands in for the phone's System.Windows.Automation.AutomationProperties (Silverlight): the accessible name and id.
namespace System.Windows.Automation
{
    public static class AutomationProperties
    {
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name", typeof(string), typeof(AutomationProperties), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty AutomationIdProperty = DependencyProperty.RegisterAttached("AutomationId", typeof(string), typeof(AutomationProperties), new PropertyMetadata(string.Empty));

        public static string GetName(DependencyObject element) { return (string)element.GetValue(NameProperty); }
        public static void SetName(DependencyObject element, string value) { element.SetValue(NameProperty, value); }
        public static string GetAutomationId(DependencyObject element) { return (string)element.GetValue(AutomationIdProperty); }
        public static void SetAutomationId(DependencyObject element, string value) { element.SetValue(AutomationIdProperty, value); }
    }
}
