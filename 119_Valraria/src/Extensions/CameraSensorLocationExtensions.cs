/*
 * Helpers for a camera sensor location: a display name for the back or front sensor, and an opener
 * that wraps AudioVideoCaptureDevice.OpenAsync as an IAsyncValue.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using Windows.Foundation;
using Size = Windows.Foundation.Size;
using Windows.Phone.Media.Capture;
using velneNex.Umbrella;

namespace Valraria.Extensions
{
	public static class CameraSensorLocationExtensions
	{
		#region Methods

		public static String GetFriendlyName(this CameraSensorLocation location)
		{
			switch (location)
			{
				case CameraSensorLocation.Back:
					return "rear camera";
				case CameraSensorLocation.Front:
					return "front camera";
				// Any other location value throws ArgumentOutOfRangeException instead of returning
				// a name.
				default:
                    throw new ArgumentOutOfRangeException("location"); 
            }
		}

		public static IAsyncValue<AudioVideoCaptureDevice> Open(this CameraSensorLocation sensorLocation, Size initialResolution, IScheduler scheduler)
		{
			// The same scheduler is passed twice here, unlike the single-scheduler FromTask calls
			// used for capture resolution and recording.
			return AsyncValue.FromTask<AudioVideoCaptureDevice>(
				() => AudioVideoCaptureDevice.OpenAsync(sensorLocation, initialResolution).AsTask(),
				scheduler,
				scheduler);
		}

		#endregion
	}
}
