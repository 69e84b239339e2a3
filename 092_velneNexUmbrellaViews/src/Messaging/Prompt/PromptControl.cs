using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Presentation.Messaging.Prompt;

namespace velneNex.Umbrella.Views.Messaging.Prompt
{
    /// <summary>
    /// Templated control for a text or password prompt bound to a PromptViewModel through its
    /// DataContext. OnApplyTemplate finds the text box and password box template parts, and Update
    /// shows and focuses one of them based on the prompt type. Update runs both after the template
    /// is applied and on Loaded, and it does nothing until the view model and both parts are
    /// present.
    /// </summary>
    [TemplatePart(Name = PasswordBoxName, Type = typeof (PasswordBox))]
    [TemplatePart(Name = TextBoxName, Type = typeof (TextBox))]
    public class PromptControl : Control
    {
        private const string PasswordBoxName = "PART_PasswordBox";
        private const string TextBoxName = "PART_TextBox";

        private TextBox _textBox;
        private PasswordBox _passwordBox;

        public PromptControl()
        {
            DefaultStyleKey = typeof(PromptControl);
            // Loaded covers the case where the DataContext is set after the template was applied.
            Loaded += (snd, e) => Update();
        }

        private PromptViewModel ViewModel
        {
            get { return DataContext as PromptViewModel; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild(TextBoxName) as TextBox;
            _passwordBox = GetTemplateChild(PasswordBoxName) as PasswordBox;

            Update();
        }

        private void Update()
        {
            var viewModel = ViewModel;

            // If either template part is missing or the DataContext is not a PromptViewModel, the
            // control is left as the template defines it.
            if (viewModel == null || _textBox == null || _passwordBox == null)
            {
                return;
            }

            // Password prompts hide the text box, while every other type uses the text box with an
            // input scope chosen for that type.
            if (viewModel.Type == PromptViewModel.PromptType.Password)
            {
                _textBox.Visibility = Visibility.Collapsed;
                _passwordBox.Visibility = Visibility.Visible;
                _passwordBox.Focus();
            }
            else
            {
                _textBox.Visibility = Visibility.Visible;
                _passwordBox.Visibility = Visibility.Collapsed;
                _textBox.InputScope = GetScope(viewModel.Type);
                _textBox.Focus();
            }
        }

        private System.Windows.Input.InputScope GetScope(PromptViewModel.PromptType type)
        {
            var scope = new System.Windows.Input.InputScope();

            // Only Phone adds a scope name, with the Default value; any other type gets a scope
            // with no names.
            switch (type)
            {
                case PromptViewModel.PromptType.Phone:
                    scope.Names.Add(new System.Windows.Input.InputScopeName()
                    {
                        NameValue = System.Windows.Input.InputScopeNameValue.Default
                    });
                    break;
            }

            return scope;
        }
    }
}
