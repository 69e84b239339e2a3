/*
 * Reports whether the code is running inside a visual design tool rather than the live app.
 */
using Telnezo.Common.ServicesDefinition.Designer;
using System.ComponentModel;

namespace Telnezo.Services.Designer
{
    public class DesignerService : IDesignerService
    {
        public bool IsDesignTime()
        {
            return DesignerProperties.IsInDesignTool;
        }
    }
}
