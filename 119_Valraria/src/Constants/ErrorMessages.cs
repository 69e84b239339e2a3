/*
 * Shows a message box with an OK button; any exception from MessageBox.Show is caught and ignored,
 * so callers never see it fail.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace Valraria.Constants
{
    public class ErrorMessages
    {
        public static void ShowNote(string caption, string error)
        {
            try
            {
                MessageBox.Show(error, caption, MessageBoxButton.OK);               
            }
            catch (Exception) { }
        }
                    
    }
}
