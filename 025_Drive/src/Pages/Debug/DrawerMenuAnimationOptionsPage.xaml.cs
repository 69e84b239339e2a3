/*
 * Debug screen for tuning the drawer menu animation. It loads the stored easing function, easing
 * mode and minimum and maximum durations from DebugConfig into two pickers and a set of text
 * boxes, and writes them back when the back key is pressed. Picking an easing function rebuilds
 * EasingFunctionOptions with a fresh instance and one labelled text box for each tunable property,
 * named so FindName can locate it later. The picker handlers update only two fields, and
 * OnBackKeyPress alone copies the text box values onto the function before storing everything.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Drive.Controls.Toolkit;
using Drive.Utils;
using Microsoft.Phone.Controls;
using ListPicker = Drive.Controls.Toolkit.ListPicker;
using Drive.FrameworkExtensions;
using System.ComponentModel;

namespace Drive.Pages.Debug
{
    public partial class DrawerMenuAnimationOptionsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Instance built by SetEasingFunction, where null means "None". Its properties keep their
        /// defaults until OnBackKeyPress reads the text boxes.
        /// </summary>
        IEasingFunction easingFunction;
        /// <summary>
        /// Mode chosen in the mode picker. It is applied to easingFunction only when the back key
        /// is pressed.
        /// </summary>
        EasingMode easingMode;

        public DrawerMenuAnimationOptionsPage()
        {
            InitializeComponent();
            SetupEasingFunctionPicker();
            SetupEasingModePicker();
            // The duration boxes exist from the start, unlike the option boxes, so they can be
            // filled right away.
            SetTextBoxValue("MinDuration", DebugConfig.DrawerMenuMinDuration);
            SetTextBoxValue("MaxDuration", DebugConfig.DrawerMenuMaxDuration);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Parameters are read only for the types that have option boxes. With no function
            // selected, the chosen mode is not stored anywhere.
            if (easingFunction != null)
            {
                // Int properties go through a truncating cast, so "2.7" typed for Bounces becomes
                // 2. Blank or missing boxes give 0.
                if (easingFunction is BackEase)
                    (easingFunction as BackEase).Amplitude = GetTextBoxValue("BackEase.Amplitude");
                else if (easingFunction is BounceEase)
                {
                    (easingFunction as BounceEase).Bounces = (int)GetTextBoxValue("BounceEase.Bounces");
                    (easingFunction as BounceEase).Bounciness = GetTextBoxValue("BounceEase.Bounciness");
                }
                else if (easingFunction is ElasticEase)
                {
                    (easingFunction as ElasticEase).Oscillations = (int)GetTextBoxValue("ElasticEase.Oscillations");
                    (easingFunction as ElasticEase).Springiness = GetTextBoxValue("ElasticEase.Springiness");
                }
                else if (easingFunction is ExponentialEase)
                    (easingFunction as ExponentialEase).Exponent = GetTextBoxValue("ExponentialEase.Exponent");
                else if (easingFunction is PowerEase)
                    (easingFunction as PowerEase).Power = GetTextBoxValue("PowerEase.Power");

                (easingFunction as EasingFunctionBase).EasingMode = easingMode;
            }
            // The function is stored even when null, which clears any easing configured before.
            DebugConfig.DrawerMenuEasingFunction = easingFunction;
            DebugConfig.DrawerMenuMinDuration = GetTextBoxValue("MinDuration");
            DebugConfig.DrawerMenuMaxDuration = GetTextBoxValue("MaxDuration");
            // Cancelling the default back navigation and popping to the first page means that
            // leaving by the back key saves the settings and returns to the start of the stack,
            // not to the previous page.
            e.Cancel = true;
            NavigationHelper.PopToFirstPage();
        }

        private void SetupEasingFunctionPicker()
        {
            EasingFunctionPicker.SetValue(ListPicker.ItemCountThresholdProperty, 20);
            var easingFunctionQuery = DebugConfig.DrawerMenuEasingFunction;

            // A null function maps to "None". An easing type not listed below leaves the name
            // null.
            var selectedItemName = easingFunctionQuery == null ? "None" : null;
            if (easingFunctionQuery is BackEase) selectedItemName = "BackEase";
            else if (easingFunctionQuery is BounceEase) selectedItemName = "BounceEase";
            else if (easingFunctionQuery is CircleEase) selectedItemName = "CircleEase";
            else if (easingFunctionQuery is CubicEase) selectedItemName = "CubicEase";
            else if (easingFunctionQuery is ElasticEase) selectedItemName = "ElasticEase";
            else if (easingFunctionQuery is ExponentialEase) selectedItemName = "ExponentialEase";
            else if (easingFunctionQuery is PowerEase) selectedItemName = "PowerEase";
            else if (easingFunctionQuery is QuadraticEase) selectedItemName = "QuadraticEase";
            else if (easingFunctionQuery is QuarticEase) selectedItemName = "QuarticEase";
            else if (easingFunctionQuery is QuinticEase) selectedItemName = "QuinticEase";
            else if (easingFunctionQuery is SineEase) selectedItemName = "SineEase";

            // This must run before the stored values are copied in, because it creates the option
            // text boxes they are written into, first filled with the new instance's defaults.
            SetEasingFunction(selectedItemName);
            if (easingFunctionQuery != null)
            {
                if (easingFunctionQuery is BackEase) SetTextBoxValue("BackEase.Amplitude", (easingFunctionQuery as BackEase).Amplitude);
                else if (easingFunctionQuery is BounceEase)
                {
                    SetTextBoxValue("BounceEase.Bounces", (easingFunctionQuery as BounceEase).Bounces);
                    SetTextBoxValue("BounceEase.Bounciness", (easingFunctionQuery as BounceEase).Bounciness);
                }
                else if (easingFunctionQuery is ElasticEase)
                {
                    SetTextBoxValue("ElasticEase.Oscillations", (easingFunctionQuery as ElasticEase).Oscillations);
                    SetTextBoxValue("ElasticEase.Springiness", (easingFunctionQuery as ElasticEase).Springiness);
                }
                else if (easingFunctionQuery is ExponentialEase) SetTextBoxValue("ExponentialEase.Exponent", (easingFunctionQuery as ExponentialEase).Exponent);
                else if (easingFunctionQuery is PowerEase) SetTextBoxValue("PowerEase.Power", (easingFunctionQuery as PowerEase).Power);
            }

            // The selection is set before the handler is attached, so this assignment does not
            // call SetEasingFunction again and overwrite the restored values with defaults. First
            // throws if no picker item has matching content.
            EasingFunctionPicker.SelectedItem = EasingFunctionPicker.Items.First(x => (string)(x as ListPickerItem).Content == selectedItemName);
            EasingFunctionPicker.SelectionChanged += OnEasingFunctionPickerSelectionChanged;
        }

        private void SetupEasingModePicker()
        {
            var easingModeQuery = DebugConfig.DrawerMenuEasingFunction;
            // This is the default when no function is stored, since the mode is kept on the
            // function itself.
            string selectedItemName = "EaseIn";

            if (easingModeQuery != null)
            {
                EasingMode query = (easingModeQuery as EasingFunctionBase).EasingMode;
                if (query == EasingMode.EaseIn)
                    selectedItemName = "EaseIn";
                else if (query == EasingMode.EaseOut)
                    selectedItemName = "EaseOut";
                else if (query == EasingMode.EaseInOut)
                    selectedItemName = "EaseInOut";
            }

            // As with the function picker, the field is set directly, and the handler is attached
            // only after SelectedItem is assigned.
            SetEasingMode(selectedItemName);

            EasingModePicker.SelectedItem = EasingModePicker.Items.First(x => (string)(x as ListPickerItem).Content == selectedItemName);
            EasingModePicker.SelectionChanged += OnEasingModePickerSelectionChanged;
        }

        /// <summary>
        /// Returns 0.0 for a missing box or blank text. Unparsable text shows a message naming the
        /// box and also yields 0.0, so a bad entry is saved as zero rather than blocking
        /// navigation.
        /// </summary>
        private double GetTextBoxValue(string name)
        {
            var textBox = FindName(name) as TextBox;
            if (textBox != null)
            {
                var value = textBox.Text;
                if (string.IsNullOrWhiteSpace(value))
                    return 0.0;
                double result;
                if (double.TryParse(value, out result))
                    return result;
                else
                {
                    MessageBox.Show("parse error: " + name);
                    return 0.0;
                }
            }
            else return 0.0;
        }

        /// <summary>
        /// Formats with the current culture, which is also what TryParse uses in GetTextBoxValue,
        /// so the decimal separator matches when the value is read back.
        /// </summary>
        private void SetTextBoxValue(string p1, double p2)
        {
            (FindName(p1) as TextBox).Text = p2 + "";
        }

        private void OnEasingFunctionPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when a selection is only cleared. Only a new selection rebuilds
            // the options.
            if (e.AddedItems.Count > 0)
            {
                var newName = (e.AddedItems[0] as ListPickerItem).Content as string;
                SetEasingFunction(newName);
            }
        }

        private void OnEasingModePickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var newName = (e.AddedItems[0] as ListPickerItem).Content as string;
                SetEasingMode(newName);
            }
        }

        /// <summary>
        /// Any option boxes shown before, along with typed values, are discarded. The new
        /// instance's default property values seed the new boxes.
        /// </summary>
        private void SetEasingFunction(string content)
        {
            EasingFunctionOptions.Children.Clear();
            switch (content)
            {
                case "BackEase":
                    this.easingFunction = new BackEase();
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "BackEase.Amplitude(double)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "BackEase.Amplitude", Text = (easingFunction as BackEase).Amplitude + "" });
                    break;
                case "BounceEase":
                    this.easingFunction = new BounceEase();
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "BounceEase.Bounces(int)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "BounceEase.Bounces", Text = (easingFunction as BounceEase).Bounces + "" });
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "BounceEase.Bounciness(double)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "BounceEase.Bounciness", Text = (easingFunction as BounceEase).Bounciness + "" });
                    break;
                case "CircleEase":
                    this.easingFunction = new CircleEase();
                    break;
                case "CubicEase":
                    this.easingFunction = new CubicEase();
                    break;
                case "ElasticEase":
                    this.easingFunction = new ElasticEase();
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "ElasticEase.Oscillations(int)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "ElasticEase.Oscillations", Text = (easingFunction as ElasticEase).Oscillations + "" });
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "ElasticEase.Springiness(double)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "ElasticEase.Springiness", Text = (easingFunction as ElasticEase).Springiness + "" });
                    break;
                case "ExponentialEase":
                    this.easingFunction = new ExponentialEase();
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "ExponentialEase.Exponent(double)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "ExponentialEase.Exponent", Text = (easingFunction as ExponentialEase).Exponent + "" });
                    break;
                case "PowerEase":
                    this.easingFunction = new PowerEase();
                    EasingFunctionOptions.Children.Add(new TextBlock { Text = "PowerEase.Power(double)" });
                    EasingFunctionOptions.Children.Add(new TextBox { Name = "PowerEase.Power", Text = (easingFunction as PowerEase).Power + "" });
                    break;
                case "QuadraticEase":
                    this.easingFunction = new QuadraticEase();
                    break;
                case "QuarticEase":
                    this.easingFunction = new QuarticEase();
                    break;
                case "QuinticEase":
                    this.easingFunction = new QuinticEase();
                    break;
                case "SineEase":
                    this.easingFunction = new SineEase();
                    break;
                // Unrecognized names, including null, fall back to no easing.
                case "None":
                default:
                    this.easingFunction = null;
                    break;
            }
            // Functions without tunable properties, such as CircleEase or None, leave the panel
            // empty and collapsed.
            EasingFunctionOptions.Visibility = EasingFunctionOptions.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetEasingMode(string content)
        {
            switch (content)
            {
                case "EaseIn":
                // Unknown names fall back to EaseIn.
                default:
                    easingMode = EasingMode.EaseIn; break;
                case "EaseOut":
                    easingMode = EasingMode.EaseOut; break;
                case "EaseInOut":
                    easingMode = EasingMode.EaseInOut; break;
            }
        }

        /// <summary>
        /// Assigning SelectedItem here also fires the handlers attached during setup when the
        /// selection really changes, and they repeat the same Set calls. The durations reset to 200
        /// and 600 in the text boxes only, and nothing reaches DebugConfig until the back key is
        /// pressed.
        /// </summary>
        private void OnRestoreDefaultsClicked(object sender, RoutedEventArgs e)
        {
            SetEasingFunction("None");
            EasingFunctionPicker.SelectedItem = EasingFunctionPicker.Items.First(x => (string)(x as ListPickerItem).Content == "None");
            SetEasingMode("EaseIn");
            EasingModePicker.SelectedItem = EasingModePicker.Items.First(x => (string)(x as ListPickerItem).Content == "EaseIn");
            SetTextBoxValue("MinDuration", 200);
            SetTextBoxValue("MaxDuration", 600);
        }
    }
}
