/*
 * Wraps two capture-device operations, setting the capture resolution and starting recording into
 * a stream, as IAsyncValue<Unit> results that AsyncValue.FromTask builds on the given scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using Windows.Foundation;
using Size = Windows.Foundation.Size;
using Windows.Phone.Media.Capture;
using Windows.Storage;
using Windows.Storage.Pickers.Provider;
using Windows.Storage.Streams;
using velneNex.Umbrella;

namespace Valraria.Extensions
{
	public static class AudioVideoCaptureDeviceExtensions
	{
		public static IAsyncValue<Unit> SetCaptureResolution(this AudioVideoCaptureDevice device, Size size, IScheduler scheduler)
		{
			// The device call sits inside a lambda, so it runs when FromTask invokes the factory
			// and not when this method is entered.
			return AsyncValue.FromTask(() => device.SetCaptureResolutionAsync(size).AsTask(), scheduler);
		}

		public static IAsyncValue<Unit> StartRecordingToStream(this AudioVideoCaptureDevice device, IRandomAccessStream stream, IScheduler scheduler)
		{
			return AsyncValue.FromTask(() => device.StartRecordingToStreamAsync(stream).AsTask(), scheduler);
		}
	}
}
