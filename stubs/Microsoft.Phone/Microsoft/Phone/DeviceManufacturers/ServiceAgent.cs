// Stands in for the phone's Microsoft.Phone.DeviceManufacturers.ServiceAgent (Microsoft.Phone.dll): an OEM
// agent the phone starts at boot or after a restart; the host starts it through Boot,
// RestartAfterUpdate or RestartAfterUnexpectedTermination.
using System.Threading.Tasks;
using PhoneHostRuntime;

namespace Microsoft.Phone.DeviceManufacturers
{
    public abstract class ServiceAgent : BackgroundAgent
    {
        protected virtual void OnBoot()
        {
        }

        protected virtual void OnRestartAfterUpdate()
        {
        }

        protected virtual void OnRestartAfterUnexpectedTermination()
        {
        }

        // The host's entries: each runs its handler and gives the run's end.
        public Task<bool> Boot()
        {
            HostRecords.Add("agent", GetType().Name + " OnBoot");
            OnBoot();
            return Completion;
        }

        public Task<bool> RestartAfterUpdate()
        {
            HostRecords.Add("agent", GetType().Name + " OnRestartAfterUpdate");
            OnRestartAfterUpdate();
            return Completion;
        }

        public Task<bool> RestartAfterUnexpectedTermination()
        {
            HostRecords.Add("agent", GetType().Name + " OnRestartAfterUnexpectedTermination");
            OnRestartAfterUnexpectedTermination();
            return Completion;
        }
    }
}
