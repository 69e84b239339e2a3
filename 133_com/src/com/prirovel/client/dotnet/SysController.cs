/*
 * Builds the platform services for a phone control and answers screen configuration requests. The
 * constructor creates the log, schedule, input events, paint screen, network, media, device, cache
 * and location objects, passes them into one Sys, and subscribes the event object to the control's
 * key and manipulation events. elranexChangeConfiguration turns flag bits into a page orientation
 * and a screen mode, posts changeOrientation to the UI dispatcher, and blocks on orientationEvent
 * until that method has applied the change and set the event.
 */
using System;
using System.Threading;
using System.Windows;
using com.prirovel.client.sys;
using com.prirovel.client.sys.cache;
using com.prirovel.client.sys.device;
using com.prirovel.client.sys.evnt;
using com.prirovel.client.sys.lbs;
using com.prirovel.client.sys.media;
using com.prirovel.client.sys.net;
using com.prirovel.client.sys.task;
using com.prirovel.client.sys.util;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Controls;

namespace com.prirovel.client.dotnet
{
	public class SysController
	{
		/// <summary>
		/// Bit flags for elranexChangeConfiguration; one orientation bit and one screen-mode bit may
		/// be combined in a single value.
		/// </summary>
		private const int SCREEN_LANDSCAPE = 1;
		private const int SCREEN_PORTRAIT = 2;
		private const int SCREEN_FULLSCREEN = 4;
		private const int SCREEN_PANE = 8;
		
		public Log log;
		public Sys sys;
		public PaintScreen paint;
		public WinmoEvent evnt;
		
		private Screen screen;
		
		public const String SPLASH_PNG = "splash.png";
		public WinmoLuaJControl window;
		
		private SupportedPageOrientation orientation;
		private int screenMode = SCREEN_FULLSCREEN;
		
		/// <summary>
		/// Lets elranexChangeConfiguration block until the dispatcher has applied the change.
		/// </summary>
		private ManualResetEvent orientationEvent = new ManualResetEvent(false);
		
		public SysController (UserControl window, int w, int h, Cache cache)
		{
			// The cast requires the passed control to be a WinmoLuaJControl; any other UserControl
			// throws InvalidCastException here.
			this.window = (WinmoLuaJControl) window;	
			
			log = new RingLog(true);
			Schedule schedule = new BasicSchedule(log);
            MediaImpl media = new MediaImpl();

			evnt = new WinmoEvent(window, schedule);
			paint = new PaintScreen(null);
			schedule.atExit(paint, null, null);
			
			screen = paint;
			// The screen size comes from the root visual's current ActualWidth and ActualHeight,
			// not from w and h.
			screen.setSize((int) ((FrameworkElement) Application.Current.RootVisual).ActualWidth, (int) ((FrameworkElement) Application.Current.RootVisual).ActualHeight, false);
			sys = new Sys(log, paint, screen, schedule, evnt, new WinmoNet(schedule), media, new SimpleDevice(evnt), cache, new WinmoUtil(), new BaseLocation());

			window.KeyDown += evnt.keyPressed;
			window.KeyUp += evnt.keyReleased;
			window.ManipulationStarted += evnt.manipulationStarted;
			window.ManipulationDelta += evnt.manipulationDelta;
			window.ManipulationCompleted += evnt.manipulationCompleted;
		}
		
		/// <summary>
		/// Queues runnable on the UI dispatcher and returns without waiting for it to run.
		/// </summary>
		public void invokeLater(ThreadStart runnable)
		{
			Deployment.Current.Dispatcher.BeginInvoke(runnable);			
		}

		/// <summary>
		/// Runs on the dispatcher thread. orientation keeps its default of zero until a call sets a
		/// landscape or portrait bit, so the page orientation is left alone until then. The system
		/// tray is hidden only in full-screen mode and shown in pane mode. Setting the event
		/// releases the caller waiting in elranexChangeConfiguration.
		/// </summary>
		private void changeOrientation() 
		{
			if (orientation > 0) {
				window.page.SupportedOrientations = orientation;
			}
			if (screenMode > 0) {
				bool hidden = false;
				if (screenMode == SCREEN_FULLSCREEN) {
					hidden = true;
				}
				SystemTray.SetIsVisible(this.window.page, !hidden);
			}
			orientationEvent.Set();
		}
		
		/// <summary>
		/// Example: flags 1|2|8 = 11 selects PortraitOrLandscape and pane mode, and flags 0 keeps
		/// both earlier settings. When both 4 and 8 are set, full screen takes precedence. The
		/// method always returns 0. It must not be called on the dispatcher thread, because WaitOne
		/// would block the thread that has to run changeOrientation.
		/// </summary>
		public int elranexChangeConfiguration(int flags, com.prirovel.client.sys.PaintOp newRoot)
		{
			// orientation
			if ((flags & (SCREEN_LANDSCAPE | SCREEN_PORTRAIT)) == (SCREEN_LANDSCAPE | SCREEN_PORTRAIT)) {
				orientation = SupportedPageOrientation.PortraitOrLandscape;
			} else if ((flags & SCREEN_LANDSCAPE) != 0) {
				orientation = SupportedPageOrientation.Landscape;
			} else if ((flags & SCREEN_PORTRAIT) != 0) {
				orientation = SupportedPageOrientation.Portrait;
			}
			// pane mode
			if ((flags & SCREEN_FULLSCREEN) != 0) {
				screenMode = SCREEN_FULLSCREEN;
			} else if ((flags & SCREEN_PANE) != 0) {
				screenMode = SCREEN_PANE;
			}
			// Reset comes before posting so that WaitOne cannot pass on a Set left over from an
			// earlier call.
			orientationEvent.Reset();
			Deployment.Current.Dispatcher.BeginInvoke(new Action(changeOrientation));
			orientationEvent.WaitOne();
			return 0;
		}
	}
}
