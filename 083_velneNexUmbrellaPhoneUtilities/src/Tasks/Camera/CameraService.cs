/*
 * Launches the camera capture task and exposes its single outcome as an observable. An OK result
 * becomes a CameraPicture carrying the photo's file name and its ChosenPhoto stream. Any other
 * result completes the sequence without a value or an error.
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
	public class CameraService : ICameraService
	{
		private readonly CameraCaptureTask _cameraTask = new CameraCaptureTask();

		public IObservable<CameraPicture> GetPhoto()
		{
			var start = DateTime.Now;
			_cameraTask.Show();

			// Take(1) keeps only the first Completed event. Materialize, Select and Dematerialize
			// replace a non-OK value with OnCompleted, so SavePhoto only ever sees OK results.
			return Observable.FromEventPattern<PhotoResult>(_cameraTask, "Completed")
						 .Do(args =>
						 {
							 // For example, a cancel returning after 400 ms with no network
							 // interface shows the message, but the same cancel after 2 s, or with
							 // Wi-Fi up, shows nothing.
							 if (args.EventArgs.TaskResult != TaskResult.OK // Result was NOT ok
								&& DateTime.Now - start < TimeSpan.FromMilliseconds(1000) // And the task ended quicker than one second
								&& NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.None)  // And we have no network
							 {
								 // All bets are off... most likely cause is no sd card

								 ServiceLocator.Current
								  .GetInstance<IMessagingService>()
								  .Show(TaskResources.NoPhotoWhenPhoneConnected, TaskResources.NoPhotoWhenPhoneConnectedTitle);
							 }
						 })
						 .Take(1)
						 .Materialize()
						 .Select(x => !x.HasValue || x.Value.EventArgs.TaskResult == TaskResult.OK ? x : Notification.CreateOnCompleted<EventPattern<PhotoResult>>())
						 .Dematerialize()
					 .Select(SavePhoto);
		}

		/// <summary>
		/// Path.GetFileName drops the directory part, so a path ending in \IMG_01.jpg yields
		/// IMG_01.jpg.
		/// </summary>
		private CameraPicture SavePhoto(EventPattern<PhotoResult> photoResult)
		{
			return new CameraPicture(Path.GetFileName(photoResult.EventArgs.OriginalFileName), photoResult.EventArgs.ChosenPhoto);
		}
	}
}
