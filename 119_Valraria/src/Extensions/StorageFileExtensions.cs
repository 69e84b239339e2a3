/*
 * Opens a storage file in the requested access mode and returns its random-access stream as an
 * IAsyncValue, built by AsyncValue.FromTask on the given scheduler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Windows.Storage;
using Windows.Storage.Streams;
using velneNex.Umbrella;

namespace Valraria.Extensions
{
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Based on open source initially; no need to decompose.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Based on open source initially; no need to decompose.")]
	public static class StorageFileExtensions
	{
		public static IAsyncValue<IRandomAccessStream> Open(this StorageFile file, FileAccessMode accessMode, IScheduler scheduler)
		{
			// Because the lambda is async, a failure in OpenAsync is captured in its task instead
			// of being thrown synchronously.
			return AsyncValue.FromTask<IRandomAccessStream>(async () => await file.OpenAsync(accessMode), scheduler);
		}
	}
}
