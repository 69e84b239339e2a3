/*
 * A Canvas subclass with no added members or behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace dorledex
{
    public class Screen : Canvas
   {
        public Screen()
            : base()
        {
        }
    }
}
