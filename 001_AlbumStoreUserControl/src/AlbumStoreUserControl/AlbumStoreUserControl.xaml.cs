/*
 * Wraps an AlbumAPI renderer in a XAML user control that shows a list of media items. It forwards
 * pointer, keyboard and orientation input to the renderer and layers caption, video, mouse-button,
 * play-button and optional debug overlays over its drawing surface. SetContentAsync has to come
 * first: it wraps the list in a CachingContentList, turns the error and processing messages into
 * bitmaps for the renderer, hooks the renderer's events and starts it. Renderer callbacks queue
 * their XAML work onto the Dispatcher, where m_showUI, m_isInFlick and m_showUIPending decide
 * whether the overlays are shown or deferred. Two timers briefly block UI hiding and orientation
 * changes after events that affect layout, and the Rendering loop draws a frame only when the
 * renderer has asked for one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.System;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using System.Diagnostics;
using ManagedUtils;
using AlbumStoreComp;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Devices.Sensors;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Core;
using Windows.UI.Popups;
using System.Threading;
using AlbumUserControlInterface;
using Extensions = AlbumUserControlInterface.Extensions;
using Windows.Foundation.Diagnostics;
using Windows.UI;
using System.Globalization;
using System.Runtime.InteropServices.WindowsRuntime;
namespace AlbumStoreUserControl
{
public partial class AlbumStoreUserControl : Windows.UI.Xaml.Controls.UserControl
{
/// <summary>
/// isCinemagraph compares this suffix against a lowercased URI; showVideoUI gives items that match
/// it no video controls.
/// </summary>
static readonly string CINEMAGRAPH_VIDEO = "_cinemagraph.mp4.thm";
/// <summary>
/// TimeSpan counts ticks of 100 ns, so 10,000,000 ticks makes m_blockHideUITimer fire after 1
/// second; until then hideUI returns early.
/// </summary>
private const long m_blockHideUITime = 10000000;					// NOTE: Event callbacks occur when the app has new display dimensions, but as it may not have new menu items.  Block UI manipulation events to allow UI to render with updated dimensions.
/// <summary>
/// 15,000,000 ticks is 1.5 seconds; during that window StoreOrientation only records the requested
/// orientation, and the timer tick applies the latest one.
/// </summary>
private const long m_blockOrientationChangeTime = 15000000;			// NOTE: The time for the render and UI flick to finish; otherwise we get a black frame for a while when a flick is interrupted.
/// <summary>
/// Used as the alpha of the upper caption gradient colour and as the grey level of
/// DefaultCaptionColor; 102 of 255 is about 40 percent.
/// </summary>
private const int PHOTO_GRADIENT_START = 102;
/// <summary>
/// Alpha of the lower gradient colour, so the caption background fades down to fully transparent
/// black.
/// </summary>
private const int PHOTO_GRADIENT_END = 0;
/// <summary>
/// Milliseconds that TimedUIFadeOutAsync waits before hiding the overlays: 5 seconds after the
/// countdown was last restarted, unless a newer press cancels it.
/// </summary>
private const int UI_FADEOUT_TIMEOUT = 5000;
/// <summary>
/// HandleKeyCommand maps these two raw key codes to ZoomIn and ZoomOut, alongside VirtualKey.Add
/// and VirtualKey.Subtract.
/// </summary>
private const VirtualKey VirtualKeyOemPlus = (VirtualKey)187;
private const VirtualKey VirtualKeyOemMinus = (VirtualKey)189;
/// <summary>
/// Events raised to the host; each is raised after a null check, so an event with no subscriber is
/// skipped without error.
/// </summary>
public event EventHandler<IndexChangedEventArgs> OnIndexChanged;
public event EventHandler<GoingToSemanticViewEventArgs> OnGoingToSemanticView;
public event EventHandler<CaptionChangedEventArgs> OnCaptionChanged;
public event EventHandler<ContentRemovedEventArgs> OnContentRemoved;
public event EventHandler<int> OnPlayButtonPressed;
public event EventHandler<int> OnHideUI;
public event EventHandler<int> OnShowUI;
public event EventHandler<SaveStateEventArgs> OnSaveState;

/// <summary>
/// The swap chain surfaces the renderer draws into; setting either property moves the pointer
/// handlers from the old panel to the new one, and InitDrawingSurface creates a SwapChainPanel only
/// when both are null.
/// </summary>
private SwapChainPanel m_panel;
private SwapChainBackgroundPanel m_backgroundPanel;
/// <summary>
/// Set once, at the end of InitDrawingSurface; the pointer handlers pass input to the renderer only
/// after it is true.
/// </summary>
private bool m_drawingSurfaceInitialized;
/// <summary>
/// Starts true so the first Rendering tick draws; RequestAdditionalFrame sets it again and
/// CompositionTarget_Rendering clears it before each Render call.
/// </summary>
private bool m_requestNewFrame = true;
/// <summary>
/// Last orientation handed to the renderer; StoreOrientation calls SetOrientation only when a new
/// value differs from it.
/// </summary>
private DisplayOrientations m_currentOrientation = DisplayOrientations.Portrait;
/// <summary>
/// Window bounds from the last unblocked StoreOrientation call; the constructor hands them to the
/// renderer as pointer limits, and correctPointForRTL mirrors X against m_Width.
/// </summary>
private double m_Width;
private double m_Height;
/// <summary>
/// Null until SetContentAsync; ListCountAsync reports 0 while it is null.
/// </summary>
private CachingContentList m_contentList;
/// <summary>
/// Interaction gate: disabling takes effect at once, while enabling and any panel resize leave this
/// false with m_interactionEnabledPending true, and the next PointerPressed switches interaction
/// on. Pointer moves before that press are dropped.
/// </summary>
private bool m_interactionEnabled = true;
private bool m_interactionEnabledPending;
/// <summary>
/// Token source for the pending TimedUIFadeOutAsync countdown; cancelVideoFadeTimer cancels it and,
/// when restarting, replaces it.
/// </summary>
private CancellationTokenSource m_cancelVideoFade;
private CaptionUserControl m_captionView;
private MouseOverlayUserControl m_mouseOverlayView;
private VideoUIUserControl m_videoUI;
private DebugUserControl m_debugUI;
/// <summary>
/// The auto-flick options are only stored here; SetContentAsync builds m_autoFlick from them, once,
/// and only when the control sits inside a Page.
/// </summary>
private bool m_enableAutoFlick;
private bool m_startInFlickMode;
private AutoFlick m_autoFlick;
private List<UIElement> m_externalElementHitList = new List<UIElement>();
/// <summary>
/// Fed presses and releases by the pointer handlers; its OnSingleTapConfirmed toggles the overlays.
/// </summary>
private TapRecognizer m_tapRecognizer = new TapRecognizer();
/// <summary>
/// Index last reported by OnIndexSelected; -1 means none, and SetContentAsync resets it to -1 so
/// the first selection after new content always refreshes the caption.
/// </summary>
private int m_selectedIndex = -1;
/// <summary>
/// True from OnFlickStarted until OnIndexSelected; while it is set, showUIAsync only records
/// m_showUIPending and OnIndexSelected replays the show when the flick ends.
/// </summary>
private bool m_isInFlick;
/// <summary>
/// Whether the overlays are currently shown, which decides if a single tap hides or shows them.
/// </summary>
private bool m_showUI;
private bool m_showUIPending;
/// <summary>
/// While true, hideUI returns without hiding anything; CaptionTextUpdated sets it and
/// BlockHideUITimer_Tick clears it 1 second later.
/// </summary>
private bool m_blockHideUI;
private DispatcherTimer m_blockHideUITimer = new DispatcherTimer();
/// <summary>
/// Orientation block started by SetContentAsync; requests made during it overwrite
/// m_blockedOrientationToSet, so only the last one is applied when the timer ticks.
/// </summary>
private bool m_blockOrientationChange;
private DispatcherTimer m_blockOrientationChangeTimer = new DispatcherTimer();
private DisplayOrientations m_blockedOrientationToSet;
private bool m_blockedOrientationPending;
/// <summary>
/// Used once: the Update...TextImageAsync methods set these to null before rendering, so later
/// SetContentAsync calls do not render the messages again.
/// </summary>
private string m_errorMessage;
private string m_processingMessage;
/// <summary>
/// Set when a playing video is paused because the window lost activation, so that reactivation
/// resumes only a video paused for that reason.
/// </summary>
private bool m_videoWasPlaying;
private TypedEventHandler<SimpleOrientationSensor, SimpleOrientationSensorOrientationChangedEventArgs> m_orientationChangedHandler;
private SimpleOrientationSensor m_orientationSensor;

/// <summary>
/// Flushes the renderer's Direct3D state through the static AlbumAPI.ClearAndFlushD3D when the app
/// suspends or exits. The first control creates the one instance kept in the static
/// m_appEventHandler, so these handlers are registered once per process however many controls
/// exist.
/// </summary>
class AppEventHandler
{
	public AppEventHandler() 
	{
		CoreApplication.Exiting += CoreApplication_Exiting;
		CoreApplication.Suspending += CoreApplication_Suspending;
	}

	private void CoreApplication_Suspending(object sender, SuspendingEventArgs e)
	{
		AlbumAPI.ClearAndFlushD3D();
	}

	private void CoreApplication_Exiting(object sender, object e)
	{
		AlbumAPI.ClearAndFlushD3D();
	}

	~AppEventHandler()
	{
		CoreApplication.Exiting -= CoreApplication_Exiting;
		CoreApplication.Suspending -= CoreApplication_Suspending;
	}
}

private static AppEventHandler m_appEventHandler;

/// <summary>
/// Creates the renderer and adds the optional caption, the video controls, the mouse overlay and
/// the optional debug view to RootLayout in that order, so later ones draw above earlier ones. The
/// error and processing messages are only stored here; SetContentAsync turns them into bitmaps.
/// </summary>
public AlbumStoreUserControl(bool useSemanticZoom, bool optimizeForLowMem, bool useCaption, FlowDirection flowDirection, String errorMessage = "We can't display this content", String processingMessage = "Processing...", bool enableDebugUI = false, bool enableAutoFlick = false, bool startInFlickMode = false)
{
	InitializeComponent();

	m_errorMessage = errorMessage;
	m_processingMessage = processingMessage;
	FlowDirection = flowDirection;
	InternalViewSystem = new AlbumAPI(useSemanticZoom, optimizeForLowMem, false, true);

	if (useCaption)
	{
		m_captionView = new CaptionUserControl();
		// Starts collapsed; showUIAsync fades it in.
		m_captionView.Visibility = Visibility.Collapsed;
		RootLayout.Children.Add(m_captionView);
		RegisterOverlaidUIElement(m_captionView);
	}

	m_mouseOverlayView = new MouseOverlayUserControl();
	m_videoUI = new VideoUIUserControl(InternalViewSystem);

	// Must run before the pointer limits are set below, because StoreOrientation fills m_Width and
	// m_Height from the window bounds; nothing is blocked yet, so it runs in full and passes the
	// orientation to the renderer if it is not Portrait.
	StoreOrientation(DisplayProperties.CurrentOrientation);

	// Read after FlowDirection was assigned above, so the renderer gets the direction the caller
	// asked for.
	InternalViewSystem.IsRightToLeft = isRightToLeft();
	InternalViewSystem.MaxPointerXPosition = (float)m_Width;
	InternalViewSystem.MaxPointerYPosition = (float)m_Height;
	m_videoUI.Visibility = Visibility.Collapsed;					// HACK - Work around so that video UI fade in doesn't activate hide caption timer

	RootLayout.Children.Add(m_videoUI);
	RootLayout.Children.Add(m_mouseOverlayView);

	if (enableDebugUI)
	{
		m_debugUI = new DebugUserControl(InternalViewSystem);
		RootLayout.Children.Add(m_debugUI);
	}

	m_enableAutoFlick = enableAutoFlick;
	m_startInFlickMode = startInFlickMode;

	RegisterOverlaidUIElement(m_videoUI);
	RegisterOverlaidUIElement(OverlayPlayButton);

	if (m_appEventHandler == null)
		m_appEventHandler = new AppEventHandler();

	// Defaults: the zoom starts at radius 1.0 centred at (0.5, 0.5), runs 1.7 times as fast, and
	// settles at radius 0.3 until the next flick.
	initSemanticZoom();

	m_blockHideUITimer.Interval = new System.TimeSpan(m_blockHideUITime);
	m_blockHideUITimer.Tick += BlockHideUITimer_Tick;
	m_blockOrientationChangeTimer.Interval = new System.TimeSpan(m_blockOrientationChangeTime);
	m_blockOrientationChangeTimer.Tick += BlockOrientationChangeTimer_Tick;

	m_orientationChangedHandler = OrientationChanged;
	// GetDefault returns null on devices without the sensor; orientation then changes only through
	// SizeChanged and SetOrientation.
	m_orientationSensor = SimpleOrientationSensor.GetDefault();
	if (m_orientationSensor != null)
	{
		m_orientationSensor.OrientationChanged += m_orientationChangedHandler;
	}
}

/// <summary>
/// Ends the hide block started by CaptionTextUpdated; a hideUI call made during the block was
/// dropped, not deferred.
/// </summary>
void BlockHideUITimer_Tick(object sender, object e)
{
	m_blockHideUITimer.Stop();
	m_blockHideUI = false;
}

/// <summary>
/// Pauses a playing video when the window is deactivated and remembers doing so. On any other
/// activation state it resumes only if auto-play is on, the video can play, it is still paused and
/// this handler paused it; the flag is cleared on resume, so a second activation does not resume it
/// again.
/// </summary>
void CoreWindow_Activated(Windows.UI.Core.CoreWindow sender, Windows.UI.Core.WindowActivatedEventArgs args)
{
	if (args.WindowActivationState == CoreWindowActivationState.Deactivated)
	{
		if (InternalViewSystem.VideoIsPlaying)
		{
			m_videoWasPlaying = true;
			InternalViewSystem.PauseVideo();
		}
		else
			m_videoWasPlaying = false;
	}
	else if (args.WindowActivationState != CoreWindowActivationState.Deactivated)
	{
		if (InternalViewSystem.VideoAutoPlay && InternalViewSystem.VideoCanPlay && InternalViewSystem.VideoIsPaused && m_videoWasPlaying)
		{
			m_videoWasPlaying = false;
			InternalViewSystem.PlayVideo();
		}
	}
}

/// <summary>
/// Ends the orientation block and applies the orientation requested most recently during it, if
/// there was one.
/// </summary>
void BlockOrientationChangeTimer_Tick(object sender, object e)
{
	m_blockOrientationChangeTimer.Stop();
	m_blockOrientationChange = false;
	if (m_blockedOrientationPending)
	{
		StoreOrientation(m_blockedOrientationToSet);
		m_blockedOrientationPending = false;
	}
}

~AlbumStoreUserControl()
{
	if (InternalViewSystem != null)
		InternalViewSystem.StopRenderer();
}

/// <summary>
/// Renders the message as white, centred text of font size 35 into a bitmap for the renderer. The
/// TextBlock joins RootLayout only for the capture and is moved far to the right so it does not
/// appear on screen meanwhile.
/// </summary>
async Task<RenderTargetBitmap> CreateErrorTextImageAsync(String errorMessage)
{
	var textBlock = new TextBlock();
	textBlock.Text = errorMessage;
	textBlock.FontSize = 35;
	textBlock.Foreground = new SolidColorBrush(Windows.UI.Colors.White);
	textBlock.VerticalAlignment = VerticalAlignment.Center;
	textBlock.HorizontalAlignment = HorizontalAlignment.Center;
	textBlock.RenderTransform = new TranslateTransform();
	((TranslateTransform)textBlock.RenderTransform).X = 100000;		// RenderAsync() seems to render widgets according to location regardless of CanvasVisible, but I don't want these displayed 'til we need them.  Should be not visible by default.

	// RenderAsync captures an element connected to the visual tree, so the block is added here and
	// removed once the capture is done.
	RootLayout.Children.Add(textBlock);

	var t2D = new RenderTargetBitmap();
	await t2D.RenderAsync(textBlock);
	RootLayout.Children.Remove(textBlock);

	return t2D;
}

/// <summary>
/// Same steps as CreateErrorTextImageAsync, with font size 17 and 10 pixels of padding around the
/// text.
/// </summary>
async Task<RenderTargetBitmap> CreateProcessingTextImageAsync(String processingMessage)
{
    var textBlock = new TextBlock();
    textBlock.Text = processingMessage;
	textBlock.FontSize = 17;
    textBlock.Foreground = new SolidColorBrush(Windows.UI.Colors.White);
    textBlock.VerticalAlignment = VerticalAlignment.Center;
    textBlock.HorizontalAlignment = HorizontalAlignment.Center;
    textBlock.Padding = new Windows.UI.Xaml.Thickness(10);
    textBlock.RenderTransform = new TranslateTransform();
	((TranslateTransform)textBlock.RenderTransform).X = 100000;		// RenderAsync() seems to render widgets according to location regardless of CanvasVisible, but I don't want these displayed 'til we need them.  Should be not visible by default.

    RootLayout.Children.Add(textBlock);	

	var t2D = new RenderTargetBitmap();
	await t2D.RenderAsync(textBlock);
	RootLayout.Children.Remove(textBlock);

	return t2D;
}

/// <summary>
/// Re-runs StoreOrientation with the unchanged orientation: overlays pick up the new window bounds,
/// and the renderer is not told anything because the orientation did not change.
/// </summary>
private void AlbumStoreUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
{
	StoreOrientation(m_currentOrientation);
}

void initSemanticZoom()
{
	SetSemanticZoomInitialRadius(1.0f);
	SetSemanticZoomSpeedMultiplier(1.7f);
	SetSemanticZoomCenter(.5f, .5f);
	SetSemanticZoomFinalRadius(.3f);
}

public void RegisterOverlaidUIElement(UIElement element)
	{
		m_externalElementHitList.Add(element);
	}

/// <summary>
///Sets radius to go into semantic zoom
/// <para> Range: [0, half the diameter of the ellipse] </para>
///</summary>
public void SetSemanticZoomInitialRadius(float radius)
{
	InternalViewSystem.SetSemanticZoomInitialRadius(radius);
}

/// <summary>
///Sets speed multiplier, higher values make the semantic zoom faster
/// <para> Range: default = 1.0f </para>
///</summary>
public void SetSemanticZoomSpeedMultiplier(float speedMultiplier)
{
	InternalViewSystem.SetSemanticZoomSpeedMultiplyer(speedMultiplier);
}

/// <summary>
///Sets center of semantic zoom effect; default is (.5f, .5f)
/// <para> Range: x in [0, width of ellipse]; y in [0, height of ellipse] </para>
///</summary>
public void SetSemanticZoomCenter(float xCenter, float yCenter)
{
	InternalViewSystem.SetSemanticZoomCenter(xCenter, yCenter);
}

/// <summary>
///Sets semantic zoom radius until next flick
/// <para> Range: (0, half the diameter of the ellipse] </para>
///</summary>
public void SetSemanticZoomFinalRadius(float radius)
{
	InternalViewSystem.SetSemanticZoomFinalRadius(radius);
}

/// <summary>
/// Disabling sets both flags false at once; enabling leaves interaction off and marks it pending,
/// so it starts on the next PointerPressed. Calling it with true while interaction is already on
/// also passes the guard and puts it back to pending.
/// </summary>
public void SetInteractionEnabled(bool enabled)
{
	if (enabled != m_interactionEnabled || enabled != m_interactionEnabledPending)
	{
		if (!enabled)
		{
			m_interactionEnabled = false;
			m_interactionEnabledPending = false;
		}
		else
		{
			m_interactionEnabled = false;						/// Set false immediately; need to catch up to some other items first.
			m_interactionEnabledPending = true;
		}
	}
}

/// <summary>
/// Forwards caption edits to the host, then blocks hiding for 1 second.
/// </summary>
private void CaptionTextUpdated(Object sender, CaptionChangedEventArgs e)
{
	if (OnCaptionChanged != null)
		OnCaptionChanged(this, e);

	// We're going to guess that edits require a new text size calculation.
	// We don't want the title hide timer to get this call before that is done.
	m_blockHideUI = true;
	m_blockHideUITimer.Start();
}

/// <summary>
/// With no caption view this reports false, so the fade-out timer is never held back by editing.
/// </summary>
bool CaptionIsEditing()
{
	return m_captionView != null && m_captionView.IsEditing;
}

void FlickToNext(Object sender, RoutedEventArgs e)
{
	InternalViewSystem.OnControlEvent(ControlEventType.ScrollNext);
}

void FlickToPrevious(Object sender, RoutedEventArgs e)
{
	InternalViewSystem.OnControlEvent(ControlEventType.ScrollPrevious);
}

void m_captionView_OnBackPressed(Object sender, EventArgs e)
{
	if (OnBackPressed != null)
		OnBackPressed(this, e);
}

public event EventHandler<EventArgs> OnBackPressed;

/// <summary>
/// Toggles the overlays; a tap shows them only when the renderer reports that the current view has
/// not failed.
/// </summary>
async void m_tapRecognizer_OnSingleTapConfirmed(object sender, EventArgs e)
{
	if (m_showUI)
		hideUI();
	else if (!HasCurrentViewFailed())
	{
		await showUIAsync();
	}
}

/// <summary>
/// Runs on a video's first rendered frame and shows the video controls again if the overlays are up
/// but those controls are still collapsed.
/// </summary>
void verifyVideoUiVisibility()
{	// When coverflow scrolling, pause/resume controls are being shown when transitioning previous or next media items.
	if (m_showUI && m_videoUI.Visibility == Visibility.Collapsed)
		showVideoUI();
}

/// <summary>
/// True only for a non-null string that ends with the suffix after lowercasing; any exception makes
/// it false.
/// </summary>
public static bool isCinemagraph(String uriString)
{
	try
	{
		return uriString != null && uriString.ToLower().EndsWith(CINEMAGRAPH_VIDEO);
	}
	catch
	{ return false; }
}

/// <summary>
/// Shows the video controls only for playable media that is not a cinemagraph, and turns off the
/// caption's full-screen background while they are up; hideVideoUI turns it back on.
/// </summary>
void showVideoUI()
{
	if (InternalViewSystem.CurrentIsPlayableMedia && !isCinemagraph(InternalViewSystem.GetCurrentUri()))
	{
		m_videoUI.FadeIn();
		if (m_captionView != null)										// To indicate full-screen editable caption
			m_captionView.FullScreenBackgroundOff();
	}
}

void hideVideoUI()
{
	m_videoUI.FadeOut();
	if (m_captionView != null)											// To indicate full-screen editable caption
		m_captionView.FullScreenBackgroundOn();
}

/// <summary>
/// During a flick this only records the request for OnIndexSelected to replay. Otherwise it
/// refreshes and fades in the caption, shows the video controls, tells the host through OnShowUI
/// and updates the play button; m_showUI is set only after these awaits finish.
/// </summary>
async Task showUIAsync()
{
	if (m_isInFlick)
	{
		m_showUIPending = true;
		return;
	}
	if (m_captionView != null)
	{
		await UpdateCaptionAsync();											// UpdateCaptionAsync() checks current item's captionable parameter.
		m_captionView.FadeIn();
	}

	showVideoUI();
	SendShowUI();
	await UpdateOverlayPlayButtonVisibilityAsync();

	m_showUI = true;
}

/// <summary>
/// Does nothing while the hide block is active; slide makes the caption slide out instead of
/// fading. It also drops any show request that a flick deferred.
/// </summary>
void hideUI(bool slide = false)
{
	if (m_blockHideUI)															// XAML model doesn't support the size of text we can currently handle, so we must regenerate all text explicitly.
		return;

	if (m_captionView != null)
	{
		if (slide)
			m_captionView.SlideOut();
		else
			m_captionView.FadeOut();
	}
	hideVideoUI();
	SendHideUI();

	m_showUI = false;
	m_showUIPending = false;
}

/// <summary>
/// Hides the overlays on the UI thread when the renderer reports that the user started working with
/// the image.
/// </summary>
void InternalViewSystem_OnImageInteractionStarted(object obj)
{
	Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
		() =>
		{
			hideUI();
		});
}

/// <summary>
/// Copies the renderer's saved state into a new Dictionary before passing it to OnSaveState; a null
/// state raises nothing.
/// </summary>
void InternalViewSystem_OnBeforeTearDown(object obj, object state)
{
	// We're previously saved state data to return
	if (state != null)
	{
		var sourceDictionary = state as IDictionary<string, string>;
		var targetDictionary = new Dictionary<string, string>();

		foreach (var kvp in sourceDictionary)
		{
			targetDictionary.Add(kvp.Key, kvp.Value);
		}

		if (OnSaveState != null)
		{
			OnSaveState(this, new SaveStateEventArgs(targetDictionary));
		}
	}
}

void InternalViewSystem_OnContentRemoved(object obj, string uri)
{
	if (OnContentRemoved != null)
		OnContentRemoved(this, new ContentRemovedEventArgs(uri));
}

/// <summary>
/// Fetches the current item, then on the UI thread marks the flick so that showUIAsync defers,
/// hides the overlays and fades out the play button.
/// </summary>
async void InternalViewSystem_OnFlickStarted(object obj)			// Run on unknown thread
{
	var aveCol = await m_contentList.GetAtAsync(CurrentIndex);
	Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
		async () =>
		{
			m_isInFlick = true;
			hideUI();
			await HideOverlayPlayButtonAsync(true);
		});
}

// For clients that want to do custom transitions, notify them we're starting one and provide them with a screenshot of the current bitmap
void InternalViewSystem_OnGoingToSemanticView(Object sender, IBuffer screenshotBGRAData, int width, int height)
{
	// With a listener, the UI thread pauses the video, wraps the screenshot in a WriteableBitmap
	// and passes it in GoingToSemanticViewEventArgs. The listener is checked again inside the
	// queued lambda because it can be removed before that lambda runs; with no listener at either
	// point the zoom is cancelled.
	if (OnGoingToSemanticView != null)
	{
		Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
		{
			InternalViewSystem.PauseVideo();
			// A missing buffer or a zero or negative size yields a null image instead of an empty
			// bitmap; the BGRA bytes are copied straight into PixelBuffer, which holds 4 bytes per
			// pixel.
			var previousFrame = screenshotBGRAData == null || width <= 0 || height <= 0 ? null : new Image();
			if (previousFrame != null)
			{
				var writeablebitmap = new WriteableBitmap(width, height);
				screenshotBGRAData.CopyTo(writeablebitmap.PixelBuffer);
				previousFrame.Source = writeablebitmap;
			}
			if (OnGoingToSemanticView != null)
				OnGoingToSemanticView(this, new GoingToSemanticViewEventArgs(previousFrame));
			else
				InternalViewSystem.CancelSemanticZoom();				// If no one is listening, let app know that it should cancel the zoom
		});
	}
	else
	{
		InternalViewSystem.CancelSemanticZoom();						// The app didn't hook up the callback, we should call this to avoid assert
	}
}

public void CancelSemanticZoom()
{
	InternalViewSystem.CancelSemanticZoom();							// Call this if need to avoid event (not called from within the event handler.)
}

/// <summary>
/// The first video frame makes sure the video controls are visible, and scrubber dragging restarts
/// the 5-second fade countdown so the controls stay up while dragging; other media events are
/// ignored.
/// </summary>
void InternalViewSystem_OnMediaEvent(object sender, MediaEventType eventCode)
{
	switch (eventCode)
	{
		case MediaEventType.VIDEO_PLAY_FIRSTFRAME:							// Show buttons on first frame render
			Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => { verifyVideoUiVisibility(); });
			break;
		case MediaEventType.VIDEO_SCRUBBER_DRAGGING:
			Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
			() =>
			{
				cancelVideoFadeTimer(true);
			});
			break;
	}
}

/// <summary>
/// Cancels any pending fade-out; with restart it starts a new 5-second countdown on a fresh token,
/// without awaiting it. Releases restart it, so overlays hide 5 seconds after the last release
/// unless a press comes in first.
/// </summary>
void cancelVideoFadeTimer(bool restart = false)
{
	if (m_cancelVideoFade != null)
	{
		if (m_cancelVideoFade.Token.CanBeCanceled)
			m_cancelVideoFade.Cancel();
	}
	if (restart)
	{
		m_cancelVideoFade = new CancellationTokenSource();
		TimedUIFadeOutAsync(m_cancelVideoFade.Token);
	}
}

/// <summary>
/// Task.Delay is not given the token, so a cancelled countdown still waits its 5 seconds and then
/// does nothing; hiding is also skipped while the caption is being edited.
/// </summary>
async Task TimedUIFadeOutAsync(CancellationToken token)
{
	await Task.Delay(UI_FADEOUT_TIMEOUT);
	if (!token.IsCancellationRequested && !CaptionIsEditing())
		hideUI();
}

/// <summary>
/// Raises the host event on the thread the renderer called back on, queues the prev/next button
/// update to the UI thread, then updates the debug view.
/// </summary>
async void InternalViewSystem_OnIndexChanged(object obj, int index, string uri)
{
	var handler = OnIndexChanged;
	if (handler != null)
	{
		handler(this, new IndexChangedEventArgs(index, uri));
	}

	Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
	() =>
	{
		UpdateMousePrevNextButtonStateAsync();
	});

	await UpdateUIOnIndexChangeAsync(index, uri);
}

/// <summary>
/// Only the debug view reacts here; without it index changes have no further UI effect.
/// </summary>
async Task UpdateUIOnIndexChangeAsync(int nextIndex, string uri)
{
	if (m_debugUI != null)
		m_debugUI.UpdateIndexUriAndCount(nextIndex, uri, await m_contentList.CountAsync());
}

/// <summary>
/// The caption is refreshed and the volume faded up only when the selection really changes. The
/// index is stored before the queued work, so the play button check reads the new selection; on the
/// UI thread the flick ends and any deferred show runs.
/// </summary>
async void InternalViewSystem_OnIndexSelected(object obj, int index)
{
	if (index != m_selectedIndex)
	{
		await updateCaptionWithIndexAsync(index);
		m_videoUI.FadeUpVolume();
	}
	m_selectedIndex = index;

	Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
	async () =>
	{
		m_isInFlick = false;
		if (m_showUIPending)
		{
			m_showUIPending = false;
			await showUIAsync();
		}
		await UpdateOverlayPlayButtonVisibilityAsync();
	});
}

/// <summary>
/// An index outside [0, count), including -1, leaves the caption unchanged; the location is always
/// passed as an empty string.
/// </summary>
async Task updateCaptionWithIndexAsync(int index)
{
	if (index >= 0 && index < await m_contentList.CountAsync())
	{
		var item = await m_contentList.GetAtAsync(index);
		if (item != null)
		{
			Color gradient1, gradient2;
			CorrectCaptionColor(item, out gradient1, out gradient2);
			SetCaption(item.CaptionText, item.CaptureTime, "", item.CaptionEditingAllowed, gradient1, gradient2);
		}
	}
}

Color getDominantColor(IMediaContentItem item)
{
	RGBColor dominantColor = item.DominantColor.RGB;
	return Color.FromArgb(255, dominantColor.R, dominantColor.G, dominantColor.B);
}

/// <summary>
/// Both notifications carry the renderer's current index, not m_selectedIndex.
/// </summary>
void SendHideUI()
{
	if (OnHideUI != null)
		OnHideUI(this, CurrentIndex);
}

void SendShowUI()
{
	if (OnShowUI != null)
		OnShowUI(this, CurrentIndex);
}

/// <summary>
/// Swapping panels first detaches every handler from the old panel. Cancel, capture loss and exit
/// all go to the release handler, so a gesture that leaves the panel still ends in the renderer.
/// </summary>
public SwapChainPanel Panel
{
	get { return m_panel; }
	set
	{
		if (m_panel != null)
		{
			m_panel.PointerPressed -= this.AlbumStoreUserControl_PointerPressed;
			m_panel.PointerMoved -= this.AlbumStoreUserControl_PointerMoved;
			m_panel.PointerReleased -= this.AlbumStoreUserControl_PointerReleased;
			m_panel.PointerCanceled -= this.AlbumStoreUserControl_PointerReleased;
			m_panel.PointerCaptureLost -= this.AlbumStoreUserControl_PointerReleased;
			m_panel.PointerExited -= this.AlbumStoreUserControl_PointerReleased;
			m_panel.SizeChanged -= this.m_panel_SizeChanged;
		}
		m_panel = value;
		if (m_panel != null)
		{
			m_panel.PointerPressed += this.AlbumStoreUserControl_PointerPressed;
			m_panel.PointerMoved += this.AlbumStoreUserControl_PointerMoved;
			m_panel.PointerReleased += this.AlbumStoreUserControl_PointerReleased;
			m_panel.PointerCanceled += this.AlbumStoreUserControl_PointerReleased;
			m_panel.PointerCaptureLost += this.AlbumStoreUserControl_PointerReleased;
			m_panel.PointerExited += AlbumStoreUserControl_PointerReleased;
			m_panel.SizeChanged += m_panel_SizeChanged;
		}
	}
}

/// <summary>
/// A resize puts interaction back to pending; the next press re-enables it.
/// </summary>
private void m_panel_SizeChanged(object sender, SizeChangedEventArgs e)
{
	m_interactionEnabled = false;											/// Resizing... turn off interaction.
	m_interactionEnabledPending = true;
}
		
/// <summary>
/// Same wiring as Panel, except that no SizeChanged handler is attached.
/// </summary>
public SwapChainBackgroundPanel BackgroundPanel
{
	get { return m_backgroundPanel; }
	set
	{
		if (m_backgroundPanel != null)
		{
			m_backgroundPanel.PointerPressed -= this.AlbumStoreUserControl_PointerPressed;
			m_backgroundPanel.PointerMoved -= this.AlbumStoreUserControl_PointerMoved;
			m_backgroundPanel.PointerReleased -= this.AlbumStoreUserControl_PointerReleased;
			m_backgroundPanel.PointerCanceled -= this.AlbumStoreUserControl_PointerReleased;
			m_backgroundPanel.PointerCaptureLost -= this.AlbumStoreUserControl_PointerReleased;
			m_backgroundPanel.PointerExited -= this.AlbumStoreUserControl_PointerReleased;
		}
		m_backgroundPanel = value;
		if (m_backgroundPanel != null)
		{
			m_backgroundPanel.PointerPressed += this.AlbumStoreUserControl_PointerPressed;
			m_backgroundPanel.PointerMoved += this.AlbumStoreUserControl_PointerMoved;
			m_backgroundPanel.PointerReleased += this.AlbumStoreUserControl_PointerReleased;
			m_backgroundPanel.PointerCanceled += this.AlbumStoreUserControl_PointerReleased;
			m_backgroundPanel.PointerCaptureLost += this.AlbumStoreUserControl_PointerReleased;
			m_backgroundPanel.PointerExited += this.AlbumStoreUserControl_PointerReleased;
		}
	}
}

public int CurrentIndex {
	get { return InternalViewSystem.CurrentIndex; }

	set	{
		InternalViewSystem.CurrentIndex = value;
	}
}

/// <summary>
/// Returns 0 before SetContentAsync rather than failing.
/// </summary>
public async Task<int> ListCountAsync()
{
	if (m_contentList == null)
	{
		return 0;
	}

	return await m_contentList.CountAsync();
}

/// <summary>
/// Without a caption view the getter returns null and the setter is ignored; AddCaptionLabel below
/// behaves the same way.
/// </summary>
public CultureInfo Locale
{
	get
	{
		if (m_captionView == null) return null;

		return m_captionView.Locale;
	}
	set
	{
		if (m_captionView != null)
			m_captionView.Locale = value;
	}
}

public String AddCaptionLabel
{
	get
	{
		if (m_captionView != null)
			return m_captionView.AddCaptionLabel;
		else
			return null;
	}
	set
	{
		if (m_captionView != null)
			m_captionView.AddCaptionLabel = value;
	}
}

/// <summary>
/// Pairs of styles that setBackButtonMode swaps on the caption's back button between normal and
/// video looks, in left-to-right and right-to-left forms.
/// </summary>
public Windows.UI.Xaml.Style BackButtonDefaultStyle { get; set; }
public Windows.UI.Xaml.Style BackButtonVideoStyle { get; set; }
public Windows.UI.Xaml.Style BackButtonRTLStyle { get; set; }
public Windows.UI.Xaml.Style BackButtonRTLVideoStyle { get; set; }

public IRegionOfInterest CurrentViewport
{
	get { return InternalViewSystem.GetCurrentViewport(); }
}

/// <summary>
/// Start index 0 is accepted even for an empty list: count 0 with start 0 passes, while count 3
/// with start 3 throws.
/// </summary>
public async Task SetContentAsync(IMediaContentList contentList, int startIndex, bool rightToLeft = false, object savedState = null)
{
	if (contentList == null)
		throw new ArgumentNullException("contentList");

	var count = await contentList.CountAsync();
	if (startIndex < 0 || (startIndex > 0 && startIndex >= count))
		throw new ArgumentOutOfRangeException("startIndex");

	// Reset so the first OnIndexSelected for the new content refreshes the caption.
	m_selectedIndex = -1;
	m_contentList = new CachingContentList(contentList);
	CurrentIndex = startIndex;
	// Returns at once on later calls, so the renderer events and frame loop are hooked only once
	// per control.
	InitDrawingSurface();

	// Both message bitmaps are handed to the renderer before content is set and rendering starts;
	// after the first call the messages are null and these return without work.
	await UpdateErrorTextImageAsync();
	await UpdateProcessingTextImageAsync();

	// Applies the current orientation, then blocks orientation changes for 1.5 seconds; requests
	// made meanwhile are applied when the timer ticks.
	InternalViewSystem.SetOrientation(Extensions.AlbumStoreCompOrientation(m_currentOrientation));
	m_blockOrientationChange = true;
	m_blockOrientationChangeTimer.Start();

	InternalViewSystem.SetContent(m_contentList, startIndex, rightToLeft, savedState as IDictionary<string, string>);
	var displayInformation = DisplayInformation.GetForCurrentView();
	InternalViewSystem.StartRenderer(displayInformation.RawDpiX, displayInformation.RawDpiY);

	await UpdateMousePrevNextButtonStateAsync();

	// Walks up the Parent chain to the nearest Page; AutoFlick is created only if one is found,
	// and gets its BottomAppBar as a CommandBar, or null if it is not one.
	if (m_enableAutoFlick && m_autoFlick == null)
	{
		var parent = Parent;
		while (parent != null && !(parent is Page))
		{
			var element = parent as FrameworkElement;
			parent = element != null ? element.Parent : null;
		}
		if (parent != null)
			m_autoFlick = new AutoFlick(this, (parent as Page).BottomAppBar as CommandBar, m_startInFlickMode);
	}

	// Updates the debug view for the start item only when the list has items.
	if (m_debugUI != null && count > 0)
	{
		var item = await m_contentList.GetAtAsync(startIndex);
		m_debugUI.UpdateIndexUriAndCount(startIndex, item.GetSource().Uri, await m_contentList.CountAsync());
	}
}

public void DebugFillTextureCache()
{
	InternalViewSystem.DebugFillTextureCache();
}

/// <summary>
/// Checks the index against the current count, drops cached items before the renderer removes the
/// item, then hides the overlays.
/// </summary>
public async Task RemoveContentItemAtAsync(int index)
{
	var count = await ListCountAsync();
	if (index < 0 || index >= count)
		throw new ArgumentOutOfRangeException("index");

	m_contentList.InvalidateCache();
	InternalViewSystem.RemoveContentItemAt(index);
	hideUI();
}

/// <summary>
/// Goes through StoreOrientation, so a call made during the orientation block is deferred just like
/// a sensor change.
/// </summary>
public void SetOrientation(DisplayOrientations displayOrientation)
{
	StoreOrientation(displayOrientation);
}

public void SetVideoAutoPlay(bool enabled)
{
	InternalViewSystem.VideoAutoPlay = enabled;
}

internal AlbumAPI InternalViewSystem { get; set; }

/// <summary>
/// Opaque grey with all three channels at 102.
/// </summary>
private Color DefaultCaptionColor
{
	get { return Color.FromArgb(255, PHOTO_GRADIENT_START, PHOTO_GRADIENT_START, PHOTO_GRADIENT_START); }
}

/// <summary>
/// The message is cleared before the attempt, and any failure while rendering or reading pixels is
/// swallowed, so a failed image is not retried.
/// </summary>
async Task UpdateErrorTextImageAsync()
{
	if (m_errorMessage != null)
	{
		var errorMessage = m_errorMessage;
		m_errorMessage = null;
		try
		{
			var bitmap = await CreateErrorTextImageAsync(errorMessage);
			var pixels = await bitmap.GetPixelsAsync();
			InternalViewSystem.SetErrorMessageImageData(pixels, bitmap.PixelWidth, bitmap.PixelHeight);
		}
		catch (Exception)
		{
		}
	}
}

/// <summary>
/// Same steps as UpdateErrorTextImageAsync, for the processing message.
/// </summary>
async Task UpdateProcessingTextImageAsync()
{
	if (m_processingMessage != null)
	{
		var processingMessage = m_processingMessage;
		m_processingMessage = null;
		try
		{
			var bitmap = await CreateProcessingTextImageAsync(processingMessage);
			var pixels = await bitmap.GetPixelsAsync();
			InternalViewSystem.SetProcessingMessageImageData(pixels, bitmap.PixelWidth, bitmap.PixelHeight);
		}
		catch (Exception)
		{
		}
	}
}

/// <summary>
/// Maps sensor readings to display orientations on the UI thread; face-up and face-down readings
/// match no case and change nothing.
/// </summary>
async void OrientationChanged(object sender, SimpleOrientationSensorOrientationChangedEventArgs e)
{
	await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
	{
		switch (e.Orientation)
		{
			case SimpleOrientation.NotRotated:
				StoreOrientation(DisplayOrientations.Portrait);
				break;
			case SimpleOrientation.Rotated180DegreesCounterclockwise:
				StoreOrientation(DisplayOrientations.PortraitFlipped);
				break;
			case SimpleOrientation.Rotated270DegreesCounterclockwise:
				StoreOrientation(DisplayOrientations.LandscapeFlipped);
				break;
			case SimpleOrientation.Rotated90DegreesCounterclockwise:
				StoreOrientation(DisplayOrientations.Landscape);
				break;
		}
	});
}

/// <summary>
/// During the block it records only the latest request and returns. Otherwise it sizes the mouse
/// overlay and cached dimensions to the window bounds, passes orientation and bounds to the caption
/// and video overlays, and informs the renderer only on a real change; a same-orientation resize
/// updates the overlays but not the renderer.
/// </summary>
void StoreOrientation(DisplayOrientations displayOrientation)
{
	if (m_blockOrientationChange)
	{
		m_blockedOrientationToSet = displayOrientation;
		m_blockedOrientationPending = true;
		return;
	}

	var window = CoreWindow.GetForCurrentThread();
	m_mouseOverlayView.Height = window.Bounds.Height;
	m_mouseOverlayView.Width = window.Bounds.Width;
	m_Width = window.Bounds.Width;
	m_Height = window.Bounds.Height;

	if (m_captionView != null)
		m_captionView.SetOrientation(displayOrientation, window.Bounds);
	m_videoUI.SetOrientation(displayOrientation, window.Bounds);

	if (m_currentOrientation != displayOrientation)
	{
		m_currentOrientation = displayOrientation;
		InternalViewSystem.SetOrientation(Extensions.AlbumStoreCompOrientation(m_currentOrientation));
	}
}

public async Task UpdateCaptionAsync()
{
	await updateCaptionWithIndexAsync(InternalViewSystem.CurrentIndex);
}

public bool HasCurrentViewFailed()
{
	return InternalViewSystem.HasCurrentViewFailed();
}

/// <summary>
/// Queued to the UI thread; null text resets the caption instead of assigning it, color1 serves as
/// both text colour and top gradient colour, and DateTime drops the offset of captureDate.
/// </summary>
void SetCaption(String text, DateTimeOffset captureDate, String location, bool enableEditing, Color color1, Color color2)
{
	if (m_captionView != null)
	{
		Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
		{
			if (text != null)
				m_captionView.CaptionText = text;
			else
				m_captionView.ResetText();
			m_captionView.CaptureDate = captureDate.DateTime;
			m_captionView.CaptureLocation = location;
			m_captionView.CaptionColor = color1;
			m_captionView.SetBackgroundGradient(color1, color2);
			m_captionView.CaptionEditingEnabled = enableEditing;
		});
	}
}

/// <summary>
/// True only when the source has a MIME type starting with "video/"; a null item or source, or an
/// empty type, gives false.
/// </summary>
bool isPlayableVideo(IMediaContentItem item)
{
	if (item != null)
	{
		var source = item.GetSource();
		if (source != null && !String.IsNullOrEmpty(source.MimeType))
			return source.MimeType.StartsWith("video/");
	}
	return false;
}

#region Scroll Channel

// BGRA pixel data for the Semantic Zoom background
public static IBuffer CreateIBuffer(int size)
{
	return AlbumAPI.CreateIBuffer(size);
}

#region Semantic Zoom State Changed

void InternalViewSystem_OnSemanticZoomStateChanged(object obj, bool active)		// If the zoom completes, hide the UI that may be remaining visible and update play button state.
{
	// Queue the input for the UI thread
	Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
	async () =>
	{
		// An active zoom hides the overlays; when the zoom ends the play button is refreshed,
		// unless a flick is running, in which case OnIndexSelected refreshes it.
		if (active)
			hideUI();
		else if (!m_isInFlick)
			await UpdateOverlayPlayButtonVisibilityAsync();
	});
}

/// <summary>
/// For a valid selection whose item wants a play button, any fade-out is stopped and the fade-in
/// runs only if the button is hidden. A selection of -1 or an empty list takes the non-animated
/// hide path.
/// </summary>
async Task UpdateOverlayPlayButtonVisibilityAsync()
{
	var selectedIndex = m_selectedIndex;
	var count = await ListCountAsync();
	if (count > 0 && selectedIndex < count && selectedIndex > -1)
	{
		var item = await m_contentList.GetAtAsync(selectedIndex);

		if (item != null && item.ShowPlayButton)
		{
			FadeOutStoryboard.Stop();

			if (OverlayPlayButton.Visibility != Visibility.Visible)
			{
				OverlayPlayButton.Visibility = Visibility.Visible;
				OverlayPlayButton.IsEnabled = true;
				FadeInStoryboard.Begin();
			}
			return;
		}
	}

	await HideOverlayPlayButtonAsync(false);
}

/// <summary>
/// Disables the button at once. When animating and the selected item still wants a play button, it
/// starts the fade-out unless one is running and returns without collapsing; every other case
/// collapses the button immediately.
/// </summary>
async Task HideOverlayPlayButtonAsync(bool animate = true)
{
	OverlayPlayButton.IsEnabled = false;

	FadeInStoryboard.Stop();

	var count = await ListCountAsync();
	if (animate && count > 0 && m_selectedIndex < count && m_selectedIndex > -1)
	{
		var item = await m_contentList.GetAtAsync(m_selectedIndex);

		if (item.ShowPlayButton)
		{
			if (FadeOutStoryboard.GetCurrentState() != Windows.UI.Xaml.Media.Animation.ClockState.Active)
				FadeOutStoryboard.Begin();
			return;
		}
	}

	OverlayPlayButton.Visibility = Visibility.Collapsed;
}

#endregion

/// <summary>
/// Sends key commands from another source into the same handler; the handled result is discarded
/// here.
/// </summary>
void KeyCommand(Object sender, KeyCommandEventArgs e)
{
	HandleKeyCommand(sender, e);
}

/// <summary>
/// Marks the event handled only for recognised keys, so other keys keep routing.
/// </summary>
public void OnKeyDown(object sender, KeyRoutedEventArgs e)
{
	if (HandleKeyCommand(sender, new KeyCommandEventArgs(e.Key)))
	{
		e.Handled = true;
	}
}

// This is an alternate route for key recognition, it is required when we want to detect key presses in a React Native container
public bool HandleKeyCommand(object sender, KeyCommandEventArgs e)
{
	// Arrows flick or scroll, plus and minus zoom, and Escape raises OnBackPressed; Escape counts
	// as handled even with no listener, and any other key returns false.
	var bHandled = true;
	switch (e.Key)
	{
		case VirtualKey.Left:
			InternalViewSystem.OnControlEvent(ControlEventType.FlickLeft);
			break;
		case VirtualKey.Right:
			InternalViewSystem.OnControlEvent(ControlEventType.FlickRight);
			break;
		case VirtualKey.Up:
			InternalViewSystem.OnControlEvent(ControlEventType.ScrollUp);
			break;
		case VirtualKey.Down:
			InternalViewSystem.OnControlEvent(ControlEventType.ScrollDown);
			break;
		case VirtualKey.Add:
		case VirtualKeyOemPlus:
			InternalViewSystem.OnControlEvent(ControlEventType.ZoomIn);
			break;
		case VirtualKey.Subtract:
		case VirtualKeyOemMinus:
			InternalViewSystem.OnControlEvent(ControlEventType.ZoomOut);
			break;
		case VirtualKey.Escape:
			if (OnBackPressed != null)
			{
				OnBackPressed(this, new EventArgs());
			}
			break;
		default:
			bHandled = false;
			break;
	}

	return bHandled;
}

/// <summary>
/// A press first commits a pending enable. Mouse and pen presses show the prev/next buttons and
/// continue only with the left button. Presses on caption controls, tested with the point mirrored
/// for right-to-left, or on video controls stay with those controls; all others go to the renderer
/// and the tap recognizer.
/// </summary>
private void AlbumStoreUserControl_PointerPressed(object sender, PointerRoutedEventArgs e)
{
	if (m_interactionEnabledPending)
	{
		m_interactionEnabledPending = false;
		m_interactionEnabled = true;
	}
	if (!m_interactionEnabled)
		return;

	// Any accepted press cancels the pending fade-out without restarting it.
	cancelVideoFadeTimer();

	if (e.Pointer.PointerDeviceType != Windows.Devices.Input.PointerDeviceType.Touch)
	{
		m_mouseOverlayView.FadeIn();
		if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
			return;
	}

	if (m_drawingSurfaceInitialized)
	{
		if (m_captionView == null || !m_captionView.IsControlHit(correctPointForRTL(e.GetCurrentPoint(this).Position)))
		{
			if (!m_videoUI.IsControlHit(e.GetCurrentPoint(this).Position))
			{
				var point = e.GetCurrentPoint(this);
				// PointerPoint timestamps are in microseconds, so dividing by 1000 gives
				// milliseconds: 2,500,000 becomes 2500.
				InternalViewSystem.OnPointerPressedManaged(point.Timestamp / (ulong) 1000, (float)point.Position.X, (float)point.Position.Y, (int)point.PointerId);

				(m_tapRecognizer as TapRecognizer).OnPress(point.Position.X, point.Position.Y, (int)point.PointerId, (int)point.Timestamp / 1000);
			}
		}
	}
}

/// <summary>
/// Touch hover is ignored. A move whose intermediate points are all out of contact restarts the
/// fade countdown, while other moves only cancel it. Moves over caption or video controls, or
/// during caption editing, do not reach the renderer.
/// </summary>
private void AlbumStoreUserControl_PointerMoved(object sender, PointerRoutedEventArgs e)
{
	if (!m_interactionEnabled)												/// Interaction disabled/changing state... bail.
		return;

	if (!e.Pointer.IsInContact && e.Pointer.PointerDeviceType == Windows.Devices.Input.PointerDeviceType.Touch)
		return;

	var points = e.GetIntermediatePoints(null);

	var isRelease = points.All(p => !p.IsInContact);						/// Hover is not an isInContact state, so last point of a move will always be a hover.
	cancelVideoFadeTimer(isRelease);

	if (e.Pointer.PointerDeviceType != Windows.Devices.Input.PointerDeviceType.Touch)
	{
		m_mouseOverlayView.FadeIn();
		if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
			return;
	}

	if (m_drawingSurfaceInitialized
		&& !(m_captionView != null && m_captionView.IsControlHit(correctPointForRTL(e.GetCurrentPoint(this).Position))
				|| m_videoUI.IsControlHit(e.GetCurrentPoint(this).Position)
				|| (m_captionView != null && m_captionView.IsEditing)))
	{
		var point = e.GetCurrentPoint(this);
		InternalViewSystem.OnPointerMovedManaged(point.Timestamp / (ulong) 1000, (float)point.Position.X, (float)point.Position.Y, (int)point.PointerId);
	}
}

/// <summary>
/// Also wired to cancel, capture loss and exit. It ignores the interaction gate and the control hit
/// tests, so once the surface exists every release reaches the renderer; a single intermediate
/// point counts as a release and restarts the 5-second countdown.
/// </summary>
private void AlbumStoreUserControl_PointerReleased(object sender, PointerRoutedEventArgs e)
{
	if (e.Pointer.PointerDeviceType != Windows.Devices.Input.PointerDeviceType.Touch)
		m_mouseOverlayView.FadeIn();										/// Mouse overlay in control is 'Non-Hit-test-capturing' (hit-test-visible=false) so we use pointer UI to turn mouse buttons on.

	var points = e.GetIntermediatePoints(null);								/// Get last point; returning only one is actually what we want in this case.
	var isRelease = points.Count == 1;
	cancelVideoFadeTimer(isRelease);

	var point = e.GetCurrentPoint(this);
	if (m_drawingSurfaceInitialized)
	{
		InternalViewSystem.OnPointerReleasedManaged(point.Timestamp / (ulong) 1000, (float)point.Position.X, (float)point.Position.Y, (int)point.PointerId);

		(m_tapRecognizer as TapRecognizer).OnRelease(point.Position.X, point.Position.Y, (int)point.PointerId, (int)point.Timestamp / 1000);
	}
}

/// <summary>
/// Swaps only when the current style is one of the known pair members, compared by reference; any
/// other style is left alone.
/// </summary>
void setBackButtonMode(Boolean videoMode)
{
	if (m_captionView != null)
	{
		var style = m_captionView.BackButtonStyle;
		if (videoMode)
		{
			if (style == BackButtonDefaultStyle)
				m_captionView.BackButtonStyle = BackButtonVideoStyle;
			else if (style == BackButtonRTLStyle)
				m_captionView.BackButtonStyle = BackButtonRTLVideoStyle;
		}else
		{
			if (style == BackButtonVideoStyle)
				m_captionView.BackButtonStyle = BackButtonDefaultStyle;

			else if (style == BackButtonRTLVideoStyle)
				m_captionView.BackButtonStyle = BackButtonRTLStyle;
		}
	}
}

#endregion

#region Renderer Update/Process Loop

// Once the first content is set: the surface the renderer draws on (unless the app gave one), the renderer's
// events and frames, and the input and overlays that this control handles.
void InitDrawingSurface()
{
	if (m_drawingSurfaceInitialized)
		return;
	// A panel supplied by the app is used as it is; otherwise a new SwapChainPanel goes in at
	// index 0, beneath every overlay, and setting Panel hooks its pointer handlers.
	if (Panel == null && BackgroundPanel == null)
	{
		Panel = new SwapChainPanel();
		RootLayout.Children.Insert(0, Panel);
	}
	InternalViewSystem.RequestAdditionalFrame += InternalViewSystem_RequestAdditionalFrame;
	InternalViewSystem.OnIndexChanged += InternalViewSystem_OnIndexChanged;
	InternalViewSystem.OnIndexSelected += InternalViewSystem_OnIndexSelected;
	InternalViewSystem.OnFlickStarted += InternalViewSystem_OnFlickStarted;
	InternalViewSystem.OnContentRemoved += InternalViewSystem_OnContentRemoved;
	CompositionTarget.Rendering += CompositionTarget_Rendering;
	CoreWindow.GetForCurrentThread().Activated += CoreWindow_Activated;
	// Trims the renderer on suspend, separately from the static Direct3D flush.
	CoreApplication.Suspending += CoreApplication_Suspending;
	SizeChanged += AlbumStoreUserControl_SizeChanged;
	m_tapRecognizer.OnSingleTapConfirmed += m_tapRecognizer_OnSingleTapConfirmed;
	m_mouseOverlayView.PrevButton.Click += FlickToPrevious;
	m_mouseOverlayView.NextButton.Click += FlickToNext;
	if (m_captionView != null)
		m_captionView.OnBackPressed += m_captionView_OnBackPressed;
	m_videoUI.Init();
	// Set last, after every handler is hooked and the video controls are initialised.
	m_drawingSurfaceInitialized = true;
}

/// <summary>
/// Several requests before the next Rendering tick collapse into one drawn frame.
/// </summary>
void InternalViewSystem_RequestAdditionalFrame()
{
	m_requestNewFrame = true;
}

void DisplayProperties_OrientationChanged(object sender)
{
	DisplayOrientations displayOrientation = DisplayProperties.CurrentOrientation;
}

#endregion

#region Event Handlers

void CompositionTarget_Rendering(object sender, object e)																								/// Called every frame when rendering.
{
	// Drawing happens only when the renderer has asked for it, not on every tick.
	if (m_requestNewFrame)
	{
		m_requestNewFrame = false;
		InternalViewSystem.Render();
	}
}

/// <summary>
/// Passes on the button as sender together with the selected index.
/// </summary>
private void OverlayPlayButton_Click(object sender, RoutedEventArgs e)
{
	if (OnPlayButtonPressed != null)
		OnPlayButtonPressed(sender, m_selectedIndex);
}

void CoreApplication_Suspending(object sender, SuspendingEventArgs e)
{
	InternalViewSystem.Trim();
}

#endregion

#region Utils

/// <summary>
/// Prev shows when the index is past the first item, Next when it is before the last: with 3 items,
/// index 0 shows only Next and index 2 only Prev, and with 1 item both are collapsed.
/// </summary>
async Task UpdateMousePrevNextButtonStateAsync()
{
	var count = await m_contentList.CountAsync();
	m_mouseOverlayView.SetPrevButtonVisibility(m_contentList != null && count > 0 && CurrentIndex > 0 ? Visibility.Visible : Visibility.Collapsed);
	m_mouseOverlayView.SetNextButtonVisibility(m_contentList != null && count > 0 && CurrentIndex < count-1 ? Visibility.Visible : Visibility.Collapsed);
}

/// <summary>
/// Mirrors X across the stored width for right-to-left layouts, e.g. width 1000 and X 200 give 800;
/// Point is a struct, so the caller's value is unchanged.
/// </summary>
Windows.Foundation.Point correctPointForRTL(Windows.Foundation.Point point)
{
	if (isRightToLeft())
		point.X = m_Width - point.X;

	return point;
}

/// <summary>
/// The item is not read: every caption gets the same black gradient, from alpha 102 at the start to
/// alpha 0 at the end.
/// </summary>
void CorrectCaptionColor(IMediaContentItem item, out Color gradient1, out Color gradient2)
{
	gradient1 = Color.FromArgb(PHOTO_GRADIENT_START, 0, 0, 0);
	gradient2 = Color.FromArgb(PHOTO_GRADIENT_END, 0, 0, 0);
}

/// <summary>
/// True only when FlowDirection is RightToLeft.
/// </summary>
bool isRightToLeft()
{
	if (FlowDirection != Windows.UI.Xaml.FlowDirection.RightToLeft)
		return false;
	else return true;
}

#endregion

}
}
