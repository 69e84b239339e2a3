using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace FamilyMap.UI
{
    /// <summary>The text box a phone number is typed into: PhoneNumber is the number's digits, without the formatting.</summary>
    public class PhoneNumberTextBox : TextBox
    {
        public string PhoneNumber
        {
            get { return Regex.Replace(Text, "[^0-9]", ""); }
        }
    }
}
