/*
 * Gives a TextBox or PasswordBox one shared face: a Text property and a TextChanged event. The
 * constructor rejects any other control, then hooks the control's own change event, so every edit
 * to TextBox.Text or PasswordBox.Password is forwarded as TextChanged with the wrapper as sender.
 * Text reads whichever property matches the wrapped type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Nokia.RecordAndPlay.UITestRecorder
{
    internal class TextControlWrapper
    {
        private Control _textControl;

        public event EventHandler TextChanged;

        public TextControlWrapper(Control textControl)
        {
            // A null control also fails this check, so null yields ArgumentException here rather
            // than a later NullReferenceException.
            if (!IsSupportedTextControl(textControl))
            {
                throw new ArgumentException("Text control is not of support type", "textControl");
            }
            _textControl = textControl;
            HandleTextChangedEvent();
        }
        /// <summary>
        ///   Subscribes to the text change event of the wrapped text control.
        /// </summary>
        private void HandleTextChangedEvent()
        {
            if (_textControl is TextBox)
            {
                (_textControl as TextBox).TextChanged += TextControlWrapper_TextChanged;
            }
            if (_textControl is PasswordBox)
            {
                (_textControl as PasswordBox).PasswordChanged += TextControlWrapper_PasswordChanged;
            }
        }

        void TextControlWrapper_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            InvokeTextChanged();
        }

        void TextControlWrapper_PasswordChanged(object sender, RoutedEventArgs e)
        {
            InvokeTextChanged();
        }

        private void InvokeTextChanged()
        {
            // With no subscribers the change is simply dropped instead of raising on a null
            // delegate.
            if (TextChanged != null)
            {
                TextChanged(this, new EventArgs());
            }
        }

        public string Text
        {
            get
            {
                if (_textControl is TextBox)
                {
                    return (_textControl as TextBox).Text;
                }
                else if (_textControl is PasswordBox)
                {
                    return (_textControl as PasswordBox).Password;
                }
                else
                {
                    // Not reachable through the constructor, which only stores supported controls;
                    // _textControl is set nowhere else.
                    throw new NotSupportedException("Text control is not of support type");
                }
            }
        }

        /// <summary>
        /// Also serves as the constructor's guard; returns false for null or any control other than
        /// TextBox and PasswordBox.
        /// </summary>
        public static bool IsSupportedTextControl(Control textControl)
        {
            if (textControl == null) 
                return false;
            if (textControl is TextBox)
                return true;
            if (textControl is PasswordBox)
                return true;
            return false;
        }
    }
}
