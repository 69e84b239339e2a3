/*
 * A browser control that adds nothing to the Control base and differs from it only by type.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenreVo.Model.Library
{
    class WebBrowserControl : Control
    {
    }
}
