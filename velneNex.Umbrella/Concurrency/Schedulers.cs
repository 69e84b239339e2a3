using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Concurrency
{
	/// <summary>
	/// The app-wide default scheduler for library code, given by the provider that the app sets at
	/// start.
	/// </summary>
	public static class Schedulers
	{
		public static ISchedulersProvider Provider { get; set; }

		public static IScheduler Default
		{
			get { return Provider.Default; }
		}
	}
}
