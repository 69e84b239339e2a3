/*
 * Wraps the XNA Guide's Begin/End message box pair in a Task, so callers can await the result.
 */
using Microsoft.Xna.Framework.GamerServices;
using System.Threading.Tasks;

namespace StandbySettings.Util
{
    static class MessageBoxExtensions
    {
        public static Task<int?> ShowMessageBoxAsync(this string title,
                                                     string content,
                                                     string[] buttons,
                                                     MessageBoxIcon icon)
        {
            // Index 0 makes the first button the default. FromAsync completes the task with
            // EndShowMessageBox's result once the box closes.
            return Task<int?>.Factory.FromAsync(
                Guide.BeginShowMessageBox(title, content,
                                          buttons, 0, icon,
                                          null, null),
                Guide.EndShowMessageBox
                    );

        }
    }
}
