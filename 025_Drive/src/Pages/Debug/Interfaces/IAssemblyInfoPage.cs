using Drive.FrameworkExtensions;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;
using System;
using System.Windows;
using System.Windows.Navigation;

namespace Drive.Pages.Debug.Interfaces
{
    /// <summary>
    /// The page AssemblyInfoPage as its callers see it.
    /// </summary>
    public interface IAssemblyInfoPage : Drive.FrameworkExtensions.IPage
    {
    }
}
