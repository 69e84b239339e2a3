/*
 * Turns a gate's status into an Rx stream and adds status queries. ToObservable starts with the
 * current status and then follows GateStatusChanged. It ends when the status becomes Destroyed and
 * drops repeated values. OnOpened and the composite gate build on it.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

using velneNex.Umbrella.Extensions;

using velneNex.Umbrella.Presentation;

using Microsoft.Phone.Shell;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Presentation
{
	public static class InitializationGateExtensions
	{
		public static IObservable<GateStatus> ToObservable(this IInitializationGate gate)
		{
			if (gate == null) throw new ArgumentNullException("gate");
			return Observable
				.FromEventPattern(h => gate.GateStatusChanged += h, h => gate.GateStatusChanged -= h)
				.Select(evt => ((IInitializationGate)evt.Sender).Status)
				.StartWith(gate.Status)
				.TakeWhile(s => s != GateStatus.Destroyed)
				.DistinctUntilChanged();
		}

		public static bool IsClosed(this IInitializationGate gate)
		{
			return gate.Status == GateStatus.Closed;
		}

		public static bool IsDestroyed(this IInitializationGate gate)
		{
			return gate.Status == GateStatus.Destroyed;
		}

		/// <summary>
		/// Destroyed counts as opened here, because only Closed is excluded.
		/// </summary>
		public static bool IsOpened(this IInitializationGate gate)
		{
			return gate.Status != GateStatus.Closed;
		}

		public static IDisposable OnOpened(this IInitializationGate gate, Action action)
		{
			// The action runs at most once, right at subscription if the gate is already Opened. A
			// destroyed gate ends the stream, so the action never runs.
			return gate.ToObservable()
				.Where(s => s == GateStatus.Opened)
				.Take(1)
				.Subscribe(_ => action());
		}

		public static IInitializationGate ToGate(this IObservable<bool> source, GateStatus initialState)
		{
			return new ObservableInitializationGate(initialState, source);
		}
	}
}
