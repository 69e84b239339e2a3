/*
 * A TextBox that shows a prompt string, in its own font style and alignment, while the user has
 * entered nothing. The private IsUsingPrompt flag is the shared state. Its setter switches
 * FontStyle and TextAlignment between the prompt values and the normal values, and Loaded, the
 * focus overrides, TextPrompt and the NormalText dependency property all drive it. Gaining focus
 * clears the prompt so typing starts empty. Losing focus with blank or prompt-equal text puts the
 * prompt back. NormalText reads as empty while the prompt is shown, so the prompt is not reported
 * as input.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Telnezo.Controls
{
    /// <summary>
    /// Represents a standard text box with TextPrompt support. 
    /// TextPrompt help user to see some guesture in some better format
    /// </summary>
    public class TextBoxWithPrompt : TextBox
    {
        #region NormalText

        /// <summary>
        /// The field is private, but it is registered as "NormalText", so bindings to NormalText
        /// reach this callback, which pushes the new value into Text. A dependency property
        /// callback runs only when the value changes.
        /// </summary>
        private static readonly DependencyProperty NormalTextProperty =
                DependencyProperty.Register("NormalText", typeof(string),
                    typeof(TextBoxWithPrompt), new PropertyMetadata((d, v) =>
                    {
                        // A null value is treated as an empty string from here on.
                        string valueText = v.NewValue != null ? v.NewValue.ToString() : null;

                        if (v.NewValue == null)
                        {
                            valueText = string.Empty;
                        }

                        // A non-blank value that differs from the prompt leaves prompt mode before
                        // Text is assigned below.
                        if ((d as TextBoxWithPrompt).IsUsingPrompt
                            && valueText.Trim().Length > 0
                            && v.NewValue != ((d) as TextBoxWithPrompt).TextPrompt)
                        {
                            (d as TextBoxWithPrompt).IsUsingPrompt = false;
                        }

                        // Empty or whitespace text with a non-empty prompt shows the prompt
                        // instead. A null prompt counts as empty.
                        if (valueText.Trim().Length == 0
                            && !string.IsNullOrEmpty((d as TextBoxWithPrompt)._textPrompt))
                        {
                            (d as TextBoxWithPrompt).IsUsingPrompt = true;
                            (d as TextBoxWithPrompt).Text = (d as TextBoxWithPrompt).TextPrompt;
                        }
                        else
                        {
                            (d as TextBoxWithPrompt).Text = valueText;
                        }


                    })
                );
        #endregion
        #region Constructor

        public TextBoxWithPrompt()
            : base()
        {
            // Hooked for the first load only; the handler removes itself.
            this.Loaded += new RoutedEventHandler(TextBoxWithPrompt_Loaded);
        }

        private void TextBoxWithPrompt_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once, so later Loaded events do not reset the text again.
            this.Loaded -= new RoutedEventHandler(TextBoxWithPrompt_Loaded);
            // Only Text is trimmed in the comparison, so with prompt "Search" a Text of "Search "
            // also counts as showing the prompt.
            if (this.Text.Trim().Length == 0 || this.Text.Trim() == this.TextPrompt) // sets TextPrompt on the first time that object has loaded
            {
                this.IsUsingPrompt = true; // Add Prompt Text
                this.Text = TextPrompt;
            }
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Clears only the prompt text; real user text stays in place for editing.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (this.IsUsingPrompt)
            {
                this.IsUsingPrompt = false;
                this.Text = string.Empty;
            }
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Same test as on Loaded: blank text, or text equal to the prompt, reverts to prompt
            // mode, so typing the prompt itself cannot be kept as a value.
            if (this.Text.Trim().Length == 0 || this.Text.Trim() == this.TextPrompt)
            {
                this.IsUsingPrompt = true;// Add Prompt Text
                this.Text = TextPrompt;
            }
            base.OnLostFocus(e);
        }
        #endregion

        #region Propert Definitions

        /// <summary>
        /// Backing field for TextPrompt, a plain CLR property that can be set in XAML but not
        /// data-bound.
        /// </summary>
        private string _textPrompt;
        public string TextPrompt
        {
            get
            {
                return _textPrompt;
            }
            set
            {
                // A null value throws here. Setting a non-empty prompt switches to prompt mode
                // only if the box is empty or already in prompt mode; Text itself is not changed.
                IsUsingPrompt = (value.Length > 0 && (IsUsingPrompt || this.Text.Trim().Length == 0));
                _textPrompt = value;
            }
        }

        /// <summary>
        /// The getter reads Text rather than the stored dependency value. Typed text "abc" returns
        /// "abc", while a shown prompt or blank text returns an empty string.
        /// </summary>
        public string NormalText
        {
            get
            {
                if (IsUsingPrompt || this.Text.Trim().Length == 0)
                {
                    return string.Empty;
                }
                return this.Text;

            }
            set
            {
                // Goes through the dependency property, so the change callback updates Text and
                // prompt mode.
                this.SetValue(NormalTextProperty, value);
            }
        }

        bool _isUsingPrompt;
        /// <summary>
        /// Each assignment, even of the same value, reapplies the matching font style and
        /// alignment.
        /// </summary>
        private bool IsUsingPrompt
        {
            set
            {
                _isUsingPrompt = value;
                this.FontStyle = _isUsingPrompt ? PromptFontStyle : NormalFontStyle;
                this.TextAlignment = _isUsingPrompt ? PromptTextAlignment : NormalTextAlignment;
            }
            get
            {
                return _isUsingPrompt;
            }
        }

        TextAlignment _normalTextAlignment = TextAlignment.Left;
        /// <summary>
        /// The Normal and Prompt style setters store their value and apply it only when their mode
        /// is active; otherwise it waits until IsUsingPrompt switches.
        /// </summary>
        public TextAlignment NormalTextAlignment
        {
            get
            {
                return _normalTextAlignment;
            }
            set
            {
                _normalTextAlignment = value;
                if (_isUsingPrompt == false)
                {
                    this.TextAlignment = value;
                }
            }
        }

        TextAlignment _promptTextAlignment = TextAlignment.Left;
        public TextAlignment PromptTextAlignment
        {
            get
            {
                return _promptTextAlignment;
            }
            set
            {
                _promptTextAlignment = value;
                if (_isUsingPrompt == true)
                {
                    this.TextAlignment = value;
                }
            }
        }

        /// <summary>
        /// Defaults are an upright normal style and an italic prompt style, and both alignments
        /// default to Left.
        /// </summary>
        FontStyle _normalFontStyle = FontStyles.Normal;
        public FontStyle NormalFontStyle
        {
            get
            {
                return _normalFontStyle;
            }
            set
            {
                _normalFontStyle = value;
                if (_isUsingPrompt == false)
                {
                    this.FontStyle = value;
                }
            }
        }

        FontStyle _promptFontStyle = FontStyles.Italic;
        public FontStyle PromptFontStyle
        {
            get
            {
                return _promptFontStyle;
            }
            set
            {
                _promptFontStyle = value;
                if (_isUsingPrompt == true)
                {
                    this.FontStyle = value;
                }
            }
        }
        #endregion
    }
}
