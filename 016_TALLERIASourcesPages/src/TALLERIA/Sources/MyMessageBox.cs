namespace TALLERIA.Sources
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.GamerServices;

    /// <summary>
    /// A message box with one or two buttons of the app's own text. Show blocks until the user
    /// answers, so it is called off the UI thread.
    /// </summary>
    public static class MyMessageBox
    {
        public static MyMessageBoxResult Show(string a_Text, string a_Caption, string a_Button1, string a_Button2)
        {
            List<string> buttons = new List<string> { a_Button1 };
            if (a_Button2 != null) buttons.Add(a_Button2);
            int? button = Guide.EndShowMessageBox(Guide.BeginShowMessageBox(a_Caption, a_Text, buttons, 0, MessageBoxIcon.None, null, null));
            // No button is the Back key.
            return button == 0 ? MyMessageBoxResult.Button1 : button == 1 ? MyMessageBoxResult.Button2 : MyMessageBoxResult.None;
        }
    }
}
