// Replaces Coding4Fun's Coding4Fun.Phone.Controls.RoundButton: a plain button (its round look is not drawn).
using System.Windows.Controls;

namespace Coding4Fun.Phone.Controls
{
    public class RoundButton : Button
    {
    }
}
