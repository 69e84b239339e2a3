/*
 * Log starts an entry stamped with the current UTC time. Callers add parameters, then Send hands
 * the entry to the service and holds the subscription until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using velneNex.Umbrella;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Services.Contract.Analytics
{
	public static class AnalyticsServiceExtensions
	{
		public static IAnalyticsEntry Log(this IAnalyticsService analytics, LogTypes type, String name)
		{
			return new AnalyticsEntry(analytics, type, DateTime.UtcNow, name);
		}

		internal class AnalyticsEntry : IAnalyticsEntry, IDisposable
		{
			private readonly IAnalyticsService _analytics;
			/// <summary>
			/// Each new assignment to a SerialDisposable disposes the previous subscription, so a
			/// second Send replaces the first one's subscription.
			/// </summary>
			private SerialDisposable _subscriptions;

			public DateTime TimestampUtc { get; set; }
			public Exception Error { get; set; }
			public String Name { get; set; }
			public LogTypes Type { get; set; }
			public Dictionary<String, String> Parameters { get; set; }

			internal AnalyticsEntry(IAnalyticsService analytics, LogTypes type, DateTime timestampUtc, String name)
			{
				this._analytics = analytics;
				this._subscriptions = new SerialDisposable();

				this.Type = type;
				this.TimestampUtc = timestampUtc;
				this.Name = name;
				this.Parameters = new Dictionary<string, string>();
			}

			public void Send()
			{
				_subscriptions.Disposable = this._analytics.Log(this)
					.Subscribe(_ => { }, e => this.Log().Error("Could not log action: {0}".InvariantCultureFormat(Name), e));
			}

			public void Dispose()
			{
				// Ends the current subscription; anything assigned afterwards is disposed at once.
				_subscriptions.Dispose();
			}
		}
	}
}
