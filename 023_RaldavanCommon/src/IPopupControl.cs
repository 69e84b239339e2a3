/*
 * A control shown as a popup that raises Close when it goes away.
 */
using System;

namespace Raldavan.Common
{
    public interface IPopupControl
    {
        event EventHandler Close;
    }
}
