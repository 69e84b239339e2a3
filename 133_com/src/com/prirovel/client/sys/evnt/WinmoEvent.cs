/*
 * Turns Windows Phone input and lifecycle callbacks into calls on a Handler: key, back-button,
 * pointer, app foreground and background, screen, push, battery, network and SD events. Each post
 * method drops the event while no handler is set, and most stamp it with sched.apptime(). The most
 * recently constructed instance is kept in a static field for global lookup. setHandler delivers a
 * pending foreground event once a handler arrives. Pointer events use code 3 for press, 4 for
 * release and 5 for move. They share mouseIsPressed, so releases and moves are posted only while a
 * press is recorded.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Net.NetworkInformation;

using com.prirovel.client.dotnet;
using org.luaj.vm;

namespace com.prirovel.client.sys.evnt
{
	// provide event generation mechanism that:
	//   gathers events from some source (HTML or UI controls etc), and 
	//   pulls events from the handler queue as demanded.
	public class WinmoEvent : Event
	{
		/// <summary>
		/// Overwritten by every constructor call, so it holds the latest instance.
		/// </summary>
		private static WinmoEvent _event;
		
		protected internal WinmoLuaJControl window;
		protected internal Schedule sched;
		protected internal Handler handler;
        /// <summary>
        /// Shared by the touch-manipulation and mouse handlers to pair press and release.
        /// </summary>
        bool mouseIsPressed;

	    /// <summary>
	    /// Returns null until an instance has been constructed.
	    /// </summary>
	    public static WinmoEvent getWinmoEvnet() {
	    	return _event;
	    }
	    
	    public virtual bool Foreground {
	    	get {
	    		return inForeground;
	    	}
	    }

	    /// <summary>
	    /// When MainPageImpl has sendForeground set, the new handler gets an activated event (code
	    /// 33) and the flag is cleared, so it is sent once. Setting a null handler leaves the flag
	    /// for a later call.
	    /// </summary>
	    public void setHandler(Handler handler) {
	        this.handler = handler;
	        if ((this.handler != null) && (dorledex.MainPageImpl.Instance.sendForeground)) {
	        	activated();
	        	dorledex.MainPageImpl.Instance.sendForeground = false;
			}
		}
		
		public Handler getHandler() {
	        return handler;
	    }
	    
	    /// <summary>
	    /// Starts true, and is changed only by activated and deactivated.
	    /// </summary>
	    private bool inForeground = true;
		
		public WinmoEvent( UIElement window, Schedule sched ) {
			this.window = (WinmoLuaJControl) window;
			this.sched = sched;
			_event = this;
		}
		
		/// <summary>
		/// Converts the Key enum value to the script's key code. For example, Key value 17 becomes
		/// -2, and unlisted values pass through unchanged. The platform key code is passed
		/// alongside as the native key.
		/// </summary>
		public void postKeyEvent( int code, KeyEventArgs evnt ) {
			if ( handler != null ) {
				int millis = sched.apptime();
				Key kvk = evnt.Key;
				int key = evnt.PlatformKeyCode;
				int native_key = key;
				int jkey = (int)kvk;
				switch ( jkey ) {
					case 15: jkey = -1; break; // enter or DPAD_CENTER
					case 17: jkey = -2; break; // down arrow or DPAD_DOWN
					case 14: jkey = -3; break; // left arrow or DPAD_LEFT
					case 16: jkey = -4; break; // right arrow or DPAD_RIGHT
					case 12: jkey = -11; break; // volume_up
					case 13: jkey = -12; break; // volume_down
					case 64: jkey = -8; break; // clear_key maps to -8
					case 65: jkey = -10; break;
					case 66: jkey = -13; break;
					case 67: jkey = -14; break;
				}
				
				// modifier flags for scripts: 1 shift, 2 alt, 4 control
				int mods = 0;
				if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0) {
					mods |= 1;
				}
				if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0) {
					mods |= 2;
				}
				if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) {
					mods |= 4;
				}
				
				// The code comes from keyPressed (1) or keyReleased (2), and the event is always
				// sent with a count of 1.
				handler.onKeyEvent( code, jkey, native_key, mods, 1, millis, null );
			}
		}
		
		public void postPointerEvent( int code, double x, double y, int screenId, int t ) {
			if ( handler != null ) {
				handler.onPointerEvent( code, x, y, screenId, t );
			}
		}

		public void postAppEvent( int code, String url, int time ) {
			if ( handler != null ) {
				handler.onAppEvent( code, url, time );
			}
		}
		
		public void postScreenEvent( int code, int width, int height, String orienation, int screenId ) {
			if ( handler != null ) {
				handler.onScreenEvent( code, width, height, orienation, screenId, sched.apptime() );
			}
		}
		
		public void postPushRegisterEvent(string errorMessage, bool state, bool status, string token)
		{
			if (handler != null) 
			{
				handler.onPushRegisterEvent(errorMessage, state, status, token);
			}
		}
		
		public void postPushReceivedEvent(string header, LTable body)
		{
			if (handler != null) 
			{
				handler.onPushReceivedEvent(header,body);
			}
			
		}

		public void postBatteryEvent( int level ) {
			if ( handler != null ) {
				handler.onBatteryEvent( level, sched.apptime() );
			}
		}

        public void postNetworkEvent()
        {
            if (handler != null)
            {
                handler.onNetworkEvent(sched.apptime());
            }
        }

		public void postSDInsertedEvent( string path ) {
			if ( handler != null ) {
				handler.onSDInsertedEvent( path, sched.apptime() );
			}
		}
		
		public void postSDRemovedEvent( string path ) {
			if ( handler != null ) {
				// Removal is sent as onSDRemovedEvent with the same arguments as insertion.
				handler.onSDRemovedEvent( path, sched.apptime() );
			}
		}
		
		/// <summary>
		/// Maps the same four direction values as postKeyEvent, turns 3 into 13, and leaves every
		/// other code unchanged.
		/// </summary>
		private static int mapKey( int keyCode ) {
			switch ( keyCode ) {
				case 15: return -1;
				case 17: return -2;
				case 14: return -3;
				case 16: return -4;
				case 3: return 13;
				default: return keyCode;
			}
		}
		
		/// <summary>
		/// Marks the app as backgrounded and posts app event 32; activated is the counterpart,
		/// posting 33.
		/// </summary>
		public void deactivated() {
			inForeground = false;
			postAppEvent(32, null, sched.apptime());
		}
		
		public void activated() {
			inForeground = true;
			postAppEvent(33, null, sched.apptime());
		}
		
		/// <summary>
		/// Cancels the navigation when SysUi.onBackKeyPress returns true. Either way, the handler
		/// then receives a press (1) and a release (2) of key 127.
		/// </summary>
		public void backPressed( object event_sender, System.ComponentModel.CancelEventArgs e) {
			
			if(com.prirovel.client.luaj.SysUi.onBackKeyPress())
			{
				e.Cancel = true;
			}
			
			if (handler != null) {
				handler.onKeyEvent( 1, 127, 
					0, 0, 1, sched.apptime(), null );
				handler.onKeyEvent( 2, 127, 
					0, 0, 1, sched.apptime(), null );
			}
		}
		
		public void keyPressed( object event_sender, KeyEventArgs e) {
			postKeyEvent(1, e);
		}
			
		public void keyReleased( object event_sender, KeyEventArgs e) {
			postKeyEvent(2, e);
		}
		
		public void orientationChanged( object event_sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e) {
			// The swap test reads the screen's current size, so a repeated notification for the
			// same orientation does not swap it back.
			Screen screen = window.sys.screen;
			int width = screen.getWidth();
			int height = screen.getHeight();
			// Swaps width and height only when the stored size is not yet of the new orientation's
			// shape: wider than high in landscape, higher than wide in portrait.
			if ( ((e.Orientation & Microsoft.Phone.Controls.PageOrientation.Landscape) != 0) == (width < height) ) {
				screen.setSize( height, width, true );
			}
		}
		
		/// <summary>
		/// Converts the point into window coordinates. PortraitUp then swaps X and Y, and
		/// LandscapeLeft flips Y against the page height: with a height of 480, y 100 becomes 380.
		/// Other orientations keep the converted point.
		/// </summary>
		private Point translatePoint(Point p, UIElement e) {
			GeneralTransform gt = e.TransformToVisual((UIElement)window);
            Point p2 = gt.Transform(new Point( p.X, p.Y ));
            double pX = p2.X;
            double pY = p2.Y;
			
			Microsoft.Phone.Controls.PageOrientation ao = window.page.Orientation;
			
            if ( ao==Microsoft.Phone.Controls.PageOrientation.PortraitUp ) {
                double tmp = pX;
                pX = pY;
                pY = tmp;
            } else if ( ao==Microsoft.Phone.Controls.PageOrientation.LandscapeLeft ) {
                pY = window.page.ActualHeight - pY;
            }
            
            return new Point(pX, pY);
		}
		
		public void manipulationCompleted( object event_sender, ManipulationCompletedEventArgs e )
        {
            // Posts a release only if a press is recorded, so a mouse release and a manipulation
            // end do not both report one.
            if ( this.mouseIsPressed )
            {
                this.mouseIsPressed = false;
                this.postPointerEvent( 4, e.ManipulationOrigin.X, e.ManipulationOrigin.Y, 1, sched.apptime() );
            }
        }

        public void manipulationDelta( object event_sender, ManipulationDeltaEventArgs e )
        {
            if ( this.mouseIsPressed )
            {
                this.postPointerEvent( 5, e.ManipulationOrigin.X, e.ManipulationOrigin.Y, 1, sched.apptime() );
            }
        }

        public void manipulationStarted( object event_sender, ManipulationStartedEventArgs e )
        {
            // This makes it so the dragging is relative to the container (the page)
            // Needed because the container will be cleared on a drag, sometimes
            // causing the manipulation event to be cancelled, but then the container
            // gets re-instantiated, leaving a normal mouse started event to occur, but
            // not a mouse pressed event. Luckily, the corresponding UP touch event
            // will still occur.
            e.ManipulationContainer = (UIElement)this.window;

            // Skips the press when a mouse press is already recorded.
            if ( !this.mouseIsPressed )
            {
                this.mouseIsPressed = true;
                this.postPointerEvent( 3, e.ManipulationOrigin.X, e.ManipulationOrigin.Y, 1, sched.apptime() );
            }
        }
		
		/// <summary>
		/// Unlike manipulationStarted, this posts a press without checking the flag. The position
		/// is taken relative to the window.
		/// </summary>
		public void mousePressed( object event_sender, MouseEventArgs e )
        {
            Point p = e.GetPosition((UIElement)window);
            
            this.mouseIsPressed = true;
            this.postPointerEvent( 3, p.X, p.Y, 1, sched.apptime() );
        }
        
        public void mouseReleased( object event_sender, MouseEventArgs e )
        {
            Point p = e.GetPosition((UIElement)window);

            if ( this.mouseIsPressed )
            {
                this.mouseIsPressed = false;
                this.postPointerEvent( 4, p.X, p.Y, 1, sched.apptime() );
            }
        }
        
        public void mouseDragged( object event_sender, MouseEventArgs e )
        {
            Point p = e.GetPosition((UIElement)window);

            // Moves are posted only between a recorded press and its release.
            if ( this.mouseIsPressed )
            {
                this.postPointerEvent( 5, p.X, p.Y, 1, sched.apptime() );
            }
        }

	}
}
