// Stands in for the phone's System.Windows.Controls.Control (Silverlight): the control's look properties, and its
// Template: when applied, the template's content becomes the control's one child and OnApplyTemplate is called.
// On load, a control with no style or template takes the default style of its DefaultStyleKey (ThemeStyles).
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(null, OnTemplateChanged));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));
        public static readonly DependencyProperty IsTabStopProperty = DependencyProperty.Register("IsTabStop", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register("TabIndex", typeof(int), typeof(Control), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.RegisterInherited("Foreground", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.RegisterInherited("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.RegisterInherited("FontFamily", typeof(FontFamily), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.RegisterInherited("FontWeight", typeof(FontWeight), typeof(Control), new PropertyMetadata(FontWeights.Normal));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.RegisterInherited("FontStyle", typeof(FontStyle), typeof(Control), new PropertyMetadata(FontStyles.Normal));
        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(FontStretch), typeof(Control), new PropertyMetadata(FontStretches.Normal));
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Center));
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Center));

        private FrameworkElement templateRoot;
        private bool hasFocus;

        public Control() { }

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public bool IsTabStop { get { return (bool)GetValue(IsTabStopProperty); } set { SetValue(IsTabStopProperty, value); } }
        public int TabIndex { get { return (int)GetValue(TabIndexProperty); } set { SetValue(TabIndexProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public FontStretch FontStretch { get { return (FontStretch)GetValue(FontStretchProperty); } set { SetValue(FontStretchProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }

        protected object DefaultStyleKey { get; set; }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        /// <summary>Builds the template's content (once per template) and calls OnApplyTemplate; true when it was built now.</summary>
        public bool ApplyTemplate()
        {
            if (templateRoot != null || Template == null) return false;
            FrameworkElement root = Template.BuildContent() as FrameworkElement;
            if (root == null) return false;
            root.TemplatedParent = this;
            templateRoot = root;
            AddTreeChild(root);
            OnApplyTemplate();
            return true;
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            if (templateRoot == null) return null;
            if (templateRoot.Name == childName) return templateRoot;
            return templateRoot.FindName(childName) as DependencyObject;
        }

        internal FrameworkElement TemplateRoot { get { return templateRoot; } }

        internal override void OnLoadedCore()
        {
            // A control with neither style nor template takes its default style from its theme.
            Type key = DefaultStyleKey as Type;
            if (Style == null && Template == null && key != null) Style = ThemeStyles.Find(key);
            ApplyTemplate();
        }

        /// <summary>The template's content (when applied), then the control's own children (content, items...).</summary>
        internal override IEnumerable<UIElement> TreeChildren
        {
            get
            {
                if (templateRoot != null) yield return templateRoot;
                foreach (UIElement child in LogicalChildren) yield return child;
            }
        }

        internal virtual IEnumerable<UIElement> LogicalChildren { get { yield break; } }

        public bool Focus()
        {
            if (!IsEnabled || !IsTabStop) return false;
            FocusManager.SetFocused(this);
            return true;
        }

        internal void SetFocusState(bool focused)
        {
            if (hasFocus == focused) return;
            hasFocus = focused;
            if (focused) RaiseGotFocus(); else RaiseLostFocus();
        }

        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = (Control)d;
            if (control.templateRoot != null)
            {
                control.RemoveTreeChild(control.templateRoot);
                control.templateRoot = null;
            }
            if (control.IsLoaded) control.ApplyTemplate();
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = (Control)d;
            control.OnIsEnabledChanged(e);
            DependencyPropertyChangedEventHandler handler = control.IsEnabledChanged;
            if (handler != null) handler(control, e);
        }

        internal virtual void OnIsEnabledChanged(DependencyPropertyChangedEventArgs e) { }
    }
}
