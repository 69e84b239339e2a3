/*
 * Each property reads the PhoneDarkThemeOpacity resource and parses it as an int. A value of 1
 * gives a black foreground on a white background; any other value gives the reverse. A failed
 * parse sets the value to 0, which yields white on black. Colors are returned as their ToString
 * text, such as "#FF000000".
 */
using System.Windows;
using System.Windows.Media;

namespace Valraria.Converters
{
    public class ContextMenuColorSetter
    {
        public string Foreground
        {
            get
            {
                int intFind = 1;
                int.TryParse(Application.Current.Resources["PhoneDarkThemeOpacity"].ToString(), out intFind);
                return (intFind == 1 ? Colors.Black : Colors.White).ToString();
            }
        }

        public string Background 
        {
            get
            {
                int intFind=1;
                int.TryParse(Application.Current.Resources["PhoneDarkThemeOpacity"].ToString(), out intFind);
                return (intFind == 1 ? Colors.White : Colors.Black).ToString();
            }
        }
    
    }
}
