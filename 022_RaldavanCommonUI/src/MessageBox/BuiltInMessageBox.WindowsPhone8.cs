/*
 * Holds the text, an optional caption and the button set for a message box as a plain data object,
 * with no logic for showing it.
 */
using System.Windows;


namespace Raldavan.Common.UI.MessageBox
{
    public class BuiltInMessageBox 
    {

        /// <summary>
        /// Text-only form: leaves Caption null and the buttons at the enum's default value, and
        /// marks the box as simple.
        /// </summary>
        public BuiltInMessageBox(string messageBoxText)
        {
            this.MessageBoxText = messageBoxText;
            this.IsSimple = true;
        }

        /// <summary>
        /// Describes a message box with a message, a caption and the buttons to show.
        /// </summary>
        public BuiltInMessageBox(string messageBoxText, string caption, MessageBoxButton messageBoxButtons)
        {
            this.MessageBoxText = messageBoxText;
            this.Caption = caption;
            this.MessageBoxButtons = messageBoxButtons;
            this.IsSimple = false;
        }

        public string MessageBoxText { get; set; }

        public string Caption { get; set; }

        public MessageBoxButton MessageBoxButtons { get; set; }

        public bool IsSimple { get; set; }
    }
}
