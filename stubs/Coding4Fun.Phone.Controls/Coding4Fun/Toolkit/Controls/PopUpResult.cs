// Replaces Coding4Fun's Coding4Fun.Toolkit.Controls.PopUpResult: how a prompt ended.
namespace Coding4Fun.Toolkit.Controls
{
    public enum PopUpResult
    {
        Ok,
        NoResponse
    }
}
