/*
 * Opens the photo picker with its camera option on and returns the first chosen photo as an
 * IAsyncValue of CameraPicture. The single task instance is held in a field and reused on every
 * call. A non-OK result produces no picture, and a quick failure with no network also shows a
 * message through the messaging service.
 */
using System;
using System.Linq;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Security;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella.Phone.Utilities.Tasks.Resources;
using velneNex.Umbrella.Services.Messaging;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Camera
{
	public class PhotoChooserService : IPhotoChooserService
	{
		private readonly PhotoChooserTask _photoChooserTask = new PhotoChooserTask();

		public IAsyncValue<CameraPicture> GetPhoto()
		{
			var start = DateTime.Now;

			_photoChooserTask.ShowCamera = true;

			_photoChooserTask.Show();

			// Take(1) runs before the check, so only the first completion is examined. Where then
			// drops a non-OK result, leaving the sequence to end empty before AsAsyncValue wraps
			// it.
			return Observable.FromEventPattern<PhotoResult>(_photoChooserTask,
																"Completed")
				.Take(1)
				.Do(args =>
					{
						if (args.EventArgs.TaskResult !=
							TaskResult.OK // Result was NOT ok
							&&
							DateTime.Now - start <
							TimeSpan.FromMilliseconds(1000) // And the task ended quicker than one second
							&&
							NetworkInterface.NetworkInterfaceType ==
							NetworkInterfaceType.None)
							// And we have no network
						{
							// All bets are off... most likely cause is no sd card

							ServiceLocator.Current
										  .GetInstance<IMessagingService>()
										  .Show(TaskResources.NoPhotoWhenPhoneConnected,
												TaskResources.NoPhotoWhenPhoneConnectedTitle);
						}
					})
				.Where(e => e.EventArgs.TaskResult == TaskResult.OK)
				.Select(SavePhoto)
				.AsAsyncValue();
		}

		private CameraPicture SavePhoto(EventPattern<PhotoResult> photoResult)
		{
			return new CameraPicture(Path.GetFileName(photoResult.EventArgs.OriginalFileName), photoResult.EventArgs.ChosenPhoto);
		}
	}
}
