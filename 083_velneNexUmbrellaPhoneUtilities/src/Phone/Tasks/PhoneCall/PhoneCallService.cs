/*
 * Opens the phone's call prompt for a single number by filling a PhoneCallTask with the number and
 * display name and showing it; nothing is returned.
 */
using Microsoft.Phone.Tasks;
using velneNex.Umbrella.Phone.Utilities.Tasks.PhoneCall;

namespace velneNex.Umbrella.Phone.Utilities.Phone.Tasks.PhoneCall
{
    public class PhoneCallService : IPhoneCallService
    {
        public void Call(string phoneNumber, string displayName)
        {
            var phoneCallTask = new PhoneCallTask
            {
                PhoneNumber = phoneNumber,
                DisplayName = displayName
            };

            phoneCallTask.Show();
        }
    }
}
