/*
 * Contract for switching application idle detection off and on, and for reporting whether it is
 * off.
 */
namespace Telnezo.Common.ServicesDefinition.AppIdle
{
    public interface IAppIdleService
    {
        bool IsApplicationIdleDeactivated { get; }

        void DeactivateApplicationIdleDetection();

        void ActivateApplicationIdleDetection();
    }
}
