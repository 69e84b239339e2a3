/*
 * Supplies a content type and, asynchronously on a given scheduler, a stream opened in a
 * StreamMode.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
	public interface IStreamProvider
	{
		String ContentType { get; }

		IAsyncValue<System.IO.Stream> GetStream(StreamMode mode, IScheduler scheduler);
	}

	public enum StreamMode
	{
		Undefined,
		Read,
		Write
	}
}
