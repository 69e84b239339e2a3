using Drive.Pages.Debug.Interfaces;
using System;
using System.Text;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// The object AssemblyInfoPagePresenter as its callers see it.
    /// </summary>
    public interface IAssemblyInfoPagePresenter
    {
        string GetVersionText();
    }
}
