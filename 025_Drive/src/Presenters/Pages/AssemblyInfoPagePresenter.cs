/*
 * Presenter that builds a text list of the loaded assemblies' full names, one per line, leaving
 * out framework assemblies.
 */
using Drive.Pages.Debug.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using System;
using System.Text;

namespace Drive.Presenters.Pages
{
    public class AssemblyInfoPagePresenter : IAssemblyInfoPagePresenter
    {
        private IAssemblyInfoPage assemblyInfoPage;

        public AssemblyInfoPagePresenter(IAssemblyInfoPage page)
        {
            assemblyInfoPage = page;
        }

        public string GetVersionText()
        {
            var sb = new StringBuilder();
            var assemblies = System.AppDomain.CurrentDomain.GetAssemblies();

            foreach (var a in assemblies)
            {
                var name = a.FullName;
                // A case-sensitive substring test on the full name, so System.Core is left out, as
                // is any name that merely contains either word.
                if (!name.Contains("Microsoft") && !name.Contains("System"))
                {
                    sb.AppendLine(a.FullName);
                }
            }
            return sb.ToString();
        }
    }
}
