/*
 * Contract for an adapter attached to an AppBar that reports whether a MenuItem is visible and
 * exposes a Refresh signal stream.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Shell;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Subjects;

namespace velneNex.Umbrella.Views.Controls.AppBar
{
	public interface IAppBarAdapter
	{
		void AttachTo(AppBar appBar);
		bool IsVisible(MenuItem item);
        IObservable<Unit> Refresh { get; } 
	}
}
