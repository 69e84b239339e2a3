/*
 * Contract for filling WCF client credentials, with change notification.
 */
using System.ComponentModel;
using System.ServiceModel.Description;

namespace velneNex.Umbrella.Client.Security
{
	public interface ICredentialsService : INotifyPropertyChanged
	{
		void Fill(ClientCredentials credentials);
	}
}
