/*
 * Contract that reports whether code is running at design time.
 */
namespace Telnezo.Common.ServicesDefinition.Designer
{
    public interface IDesignerService
    {
        bool IsDesignTime();
    }
}
