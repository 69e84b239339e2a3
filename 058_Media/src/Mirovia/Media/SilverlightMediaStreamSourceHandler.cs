/*
 * Plays an HTTP audio stream through a MediaElement by downloading it with a web client, picking
 * an AAC or MP3 stream source, and handing that source to the element. Buffer starts an
 * asynchronous read that asks for ICY metadata. When the read completes, the codec comes from the
 * constructor, from the Content-Type response header, or, if no such header is found, from a
 * background thread that parses header lines out of the stream itself. Once a source is built,
 * buffering completion is posted to the root frame's dispatcher, and PlayCurrent attaches the
 * source when mPlayAfterBuffer is set. MediaElement events then drive PlaybackState, the start,
 * stop and end notifications, and a one-second progress timer.
 */
#region Imports

using System;
using System.IO;
using System ;
using System.Net ;
using System.Windows.Media ;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using MediaParsers;
using Logger.Log;
using Platform;

#endregion  // Imports

namespace Mirovia.Media
{
public class SilverlightMediaStreamSourceHandler : IMediaHandler
{
   #region Enums

  /// <summary>
  /// AUTO means detect the codec from the response. ContentTypeToCodec also returns AUTO for
  /// unrecognised types, which SetSourceCodecAndReportBufferingFinished turns into
  /// PlaybackStates.ERROR.
  /// </summary>
  public enum AudioCodec
  {
      AAC,
      MP3,
      AUTO
  }
  
  /// <summary>
  /// Result of SetCodecFromResponseHeader: SYNC means the codec was decided from a response header,
  /// so the caller builds the source now. ASYNC means a background thread will decide it and build
  /// the source itself.
  /// </summary>
  public enum ReadCodec
  {
    SYNC,
    ASYNC,
    ERROR
  }
  #endregion  // Enums

  #region Private Members

  /// <summary>
  /// The handler delegates are kept so that unregisterEvents detaches the very instances that were
  /// attached; a non-null mMediaFailedHandler doubles as the "registered" flag.
  /// </summary>
  private MediaElement mMediaElement;
  private RoutedEventHandler mMediaEndedHandler;
  private RoutedEventHandler mMediaOpenedHandler;
  private EventHandler<ExceptionRoutedEventArgs> mMediaFailedHandler;
  private DispatcherTimer mProgressTimer;
  private RoutedEventHandler mMediaStateChangedHandler;
  /// <summary>
  /// At most one download is tracked; each Buffer call cancels and replaces it.
  /// </summary>
  MiroviaWebClient mWebClient ;
  MediaStreamSource mStreamSource ;
  /// <summary>
  /// mCodec is the working codec and may be overwritten by detection; mRequestedCodec keeps the
  /// constructor's choice, so each Buffer restarts from it.
  /// </summary>
  AudioCodec mCodec ;
  AudioCodec mRequestedCodec ;
  /// <summary>
  /// Holds the response stream while the background header parser reads from it.
  /// </summary>
  Stream mStream;
  Thread mParseThread ;
  /// <summary>
  /// Byte interval between ICY metadata blocks, taken from icy-metaint. It is -1 until a header is
  /// read and is passed to the stream source.
  /// </summary>
  int mMetaintValue ;

  #endregion  // Private Members

  #region Construction / Destruction


  /// <summary>
  /// The progress timer is created here but only started once the element reports Playing.
  /// </summary>
  public SilverlightMediaStreamSourceHandler(MediaElement me,
      AudioCodec codec = AudioCodec.AUTO)
  {
    mMediaElement = me ;
    mCodec = codec ;
    mRequestedCodec = codec ;
    setupProgressTimer();
    mMetaintValue = -1 ;
    
  }

  ~SilverlightMediaStreamSourceHandler()
  {
    if( mWebClient != null ) {
      mWebClient.Dispose();
      mWebClient = null ;
    }
  }

  #endregion  // Construction / Destruction

  #region Timers

  /// <summary>
  /// DispatcherTimer ticks on the UI thread, so the tick handler may read mMediaElement.Position
  /// directly.
  /// </summary>
  private void setupProgressTimer()
  {
    mProgressTimer = new DispatcherTimer();
    mProgressTimer.Interval = new TimeSpan(0, 0, 1);
    mProgressTimer.Tick += new EventHandler(mProgressTimer_Tick);
  }

  protected void mProgressTimer_Tick(object sender, EventArgs e)
  {
    if (mMediaElement != null)
    {
      TimeSpan progress = mMediaElement.Position;
      this.Progress = progress;
      throwTick() ;
    }
  }

  #endregion //Timers

  #region Interface

  /// <summary>
  /// Resets the codec to the requested one and cancels any earlier download. The cancelled client's
  /// completion then sees e.Cancelled and does nothing. Returns NONET when the platform supplies no
  /// client.
  /// </summary>
  public override ErrorStates Buffer()
  {
    BufferingState = BufferingStates.BUFFERING ;
    PlaybackState = PlaybackStates.BUFFERING ;
    mCodec = mRequestedCodec ;
    Logger.Log.Logger.Log("SimpleMediaHandler:Buffer()") ;

    if( mWebClient != null ) {
      Logger.Log.Logger.Log("Canceling old Webrequest") ;
      mWebClient.CancelAsync() ;
      mWebClient = null ;
    }

    mWebClient = Platform.Platform.getWebClient() ;

    if( mWebClient != null ) {
      mWebClient.OpenReadCompleted +=
           new OpenReadCompletedEventHandler(mWebClient_OpenReadCompleted) ;

      mWebClient.DownloadProgressChanged += 
           new DownloadProgressChangedEventHandler(mWebClient_DownloadProgressChanged) ;

      // With read buffering off, OpenReadCompleted fires once the response starts rather than
      // after the whole body, which an endless radio stream would never finish.
      mWebClient.AllowReadStreamBuffering = false ;
      // Asks the server to interleave metadata blocks every icy-metaint bytes; the stream sources
      // receive that interval so they can separate metadata from audio.
      mWebClient.Headers["Icy-Metadata"] = "1" ;

      mWebClient.OpenReadAsync(mUri) ;
      PlaybackState = PlaybackStates.BUFFERING ;
      BufferingState = BufferingStates.BUFFERING ;
      return ErrorStates.SUCCESS ;
    } else {
      return ErrorStates.NONET ;
    }
  }

  void mWebClient_DownloadProgressChanged( object sender,
      DownloadProgressChangedEventArgs e)
  {
    Logger.Log.Logger.Log("Dl Progress Changed " + e.ProgressPercentage) ;
    this.BufferedPercent = e.ProgressPercentage;
  }
  
  /// <summary>
  /// A cancelled read is ignored, while any other error sets ERROR. On success, an AUTO codec is
  /// resolved from the headers. Otherwise the fixed codec is used, and only the metadata interval
  /// is read from the headers.
  /// </summary>
  void mWebClient_OpenReadCompleted(object sender,
      OpenReadCompletedEventArgs e)
  {

    Logger.Log.Logger.Log("SimpleMediaHandler:OpenReadCompleted") ;

    WebClient wc = sender as WebClient ;
    if( e.Error == null && !e.Cancelled ) {
      if( wc != null && mCodec == AudioCodec.AUTO ) {

        ReadCodec result = SetCodecFromResponseHeader(wc, e) ;
        // SYNC builds the source from e.Result at once. ASYNC does nothing here, because
        // ReadHeaders builds the source when it finishes.
        if(  result == ReadCodec.SYNC  ) {
          SetSourceCodecAndReportBufferingFinished(e.Result, mMetaintValue) ;
        }else if( result == ReadCodec.ASYNC ) {
        } else {
          throw new Exception("Error in Reading Codec Type!");
        }
          //trigger async codec parser
      }else {
        // The metadata was asked for whatever the codec, so its interval is read here too.
        mMetaintValue = Convert.ToInt32(wc.ResponseHeaders["icy-metaint"]);
        SetSourceCodecAndReportBufferingFinished(e.Result, mMetaintValue) ;
      }
    }else if( !e.Cancelled ) {
      PlaybackState = PlaybackStates.ERROR ;
    }
  }

  /// <summary>
  /// Needs mStreamSource from a finished Buffer; called earlier, it throws. registerEvents is
  /// idempotent, so repeated calls do not attach handlers twice.
  /// </summary>
  public override ErrorStates PlayCurrent()
  {

    if (mMediaElement != null)
    {
	    // Register the events.
	    registerEvents();

	    if (mStreamSource != null)
	    {
	      // clear out data, stop current HTTP access, (don't load MediaElement) 
	      // and create new HTTP access for MediaElement
	      mMediaElement.Source = null;

	      mMediaElement.SetSource(mStreamSource);
	    }
	    else
	    {
	      throw new Exception("StreamSource is null");
	    }

      mMediaElement.Volume = 10 ;
      return ErrorStates.SUCCESS ;
     }else {
      return ErrorStates.NULLREF ;
    }
  }

  /// <summary>
  /// Handles three cases. PLAYING tears down download, element and source. BUFFERING or UNDERRUN
  /// only cancels the download and drops the source. Every other state returns GENERAL and changes
  /// nothing. While buffering without a client, it returns NULLREF and leaves the state as it was.
  /// </summary>
  public override ErrorStates Stop()
  {
    if (PlaybackState == PlaybackStates.PLAYING) {
      if (mMediaElement != null)
      {
        if( mWebClient != null ) {
          mWebClient.CancelAsync() ;
          mWebClient.Dispose() ;
          mWebClient = null ;
        }
        PlaybackState = PlaybackStates.STOPPED ;

        mUri = null ;

        mMediaElement.Stop();

        //required for some reason, tring to re-use the streamsource 
        //killed the app
        mMediaElement.Source = null;

        mStreamSource = null ;
        throwStopOfMedia() ;
      }else {
        return ErrorStates.NULLREF ;
      }
      return ErrorStates.SUCCESS ;;
    }else if( PlaybackState == PlaybackStates.BUFFERING || 
        PlaybackState == PlaybackStates.UNDERRUN ) {
      if( mWebClient != null ) {

        if( mWebClient.IsBusy ) {
          mWebClient.CancelAsync() ;
        }
        mWebClient.Dispose() ;

        mWebClient = null;

        mUri = null ;
        mStreamSource = null ;
        PlaybackState = PlaybackStates.STOPPED ;
        throwStopOfMedia() ;

       }else {
        return ErrorStates.NULLREF ;
       }
      return ErrorStates.SUCCESS ;
    }else {
      return ErrorStates.GENERAL ;
    }
  }

  /// <summary>
  /// Registers the media events on the media element.
  /// </summary>
  public override void registerEvents()
  {
    // Skips if already registered; fresh delegates are created so a later unregisterEvents can
    // detach exactly these.
    if (mMediaFailedHandler != null)
        return;
    createEventHandlers();

    if (mMediaElement != null)
    {
      mMediaElement.MediaEnded += mMediaEndedHandler;
      mMediaElement.MediaFailed += mMediaFailedHandler;
      mMediaElement.MediaOpened += mMediaOpenedHandler;
      mMediaElement.CurrentStateChanged += mMediaStateChangedHandler;
    }
  }

  /// <summary>
  /// Unregisters the media events from the media element.
  /// </summary>
  public override void unregisterEvents()
  {
    if (mMediaElement != null)
    {
      if (mMediaEndedHandler != null)
      {
        mMediaElement.MediaEnded -= mMediaEndedHandler;
      }
      if (mMediaFailedHandler != null)
      {
        mMediaElement.MediaFailed -= mMediaFailedHandler;
      }
      if (mMediaOpenedHandler != null)
      {
        mMediaElement.MediaOpened -= mMediaOpenedHandler;
      }
      if (mMediaStateChangedHandler != null)
      {
        mMediaElement.CurrentStateChanged -= mMediaStateChangedHandler;
      }
    }

    mMediaEndedHandler = null;
    mMediaOpenedHandler = null;
    mMediaFailedHandler = null;
    mMediaStateChangedHandler = null;
  }

  public override void setMuted(bool muteValue) {
    if( mMediaElement != null ) {
      mMediaElement.IsMuted = muteValue;
    }
  }

  public override bool getMuted() {
    if( mMediaElement != null ) {
      return mMediaElement.IsMuted;
    }else {
      return false;
    }
  }
    #endregion  // Interface

    #region Media Event Handlers

  public void createEventHandlers()
  {
    mMediaEndedHandler = new RoutedEventHandler(mMediaElement_MediaEnded);
    mMediaFailedHandler = new EventHandler<ExceptionRoutedEventArgs>(mMediaElement_MediaFailed);
    mMediaOpenedHandler = new RoutedEventHandler(mMediaElement_MediaOpened);
    mMediaStateChangedHandler = new RoutedEventHandler(mMediaElement_CurrentStateChanged);
  }

  /// <summary>
  /// Starts playback as soon as the source opens; PLAYING itself is set later by the
  /// CurrentStateChanged handler.
  /// </summary>
  private void mMediaElement_MediaOpened(object sender, RoutedEventArgs e)
  {
    if (mMediaElement != null)
    {
      BufferingState = BufferingStates.DONE;
      MediaElementState state = mMediaElement.CurrentState;
      mMediaElement.Play() ;
    }else {
      BufferingState = BufferingStates.DONE;
      PlaybackState = PlaybackStates.ERROR;
    }
  }

  private void mMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
  {
    if(mPlayAfterBuffer){
      BufferingState = BufferingStates.DONE;
    }
    PlaybackState = PlaybackStates.ERROR;
    throwErrorOfMedia() ;
  }

  /// <summary>
  /// Detaches handlers so that replaying through PlayCurrent registers one fresh set instead of
  /// stacking duplicates.
  /// </summary>
  private void mMediaElement_MediaEnded(object sender, RoutedEventArgs e)
  {
    unregisterEvents();
    PlaybackState = PlaybackStates.ENDOFTRACK;
    throwEndOfMedia() ;
  }

  /// <summary>
  /// Maps element states to handler state. Playing sets PLAYING, the duration and the start
  /// notification, and starts the timer. Closed sets ENDOFTRACK and zero duration and stops the
  /// timer. Paused only raises the stop notification. Buffering sets both buffering states and
  /// stops the timer, so Progress freezes. Other states are ignored.
  /// </summary>
  private void mMediaElement_CurrentStateChanged(object sender, RoutedEventArgs e)
  {
    MediaElement me = sender as MediaElement;
    Logger.Log.Logger.Log("SilverlightMediaStreamSourceHandler::CurrentStateChanged:"
        + me.CurrentState );
    if (me.CurrentState == MediaElementState.Playing)
    {
      PlaybackState = PlaybackStates.PLAYING;
      Duration = me.NaturalDuration;
      throwStartOfMedia() ;

      if (mProgressTimer != null)
      {
        if (!mProgressTimer.IsEnabled)
        {
          mProgressTimer.Start();
        }
      }
    }
    else if (me.CurrentState == MediaElementState.Closed )
    {
      PlaybackState = PlaybackStates.ENDOFTRACK;
      Duration = new Duration( new TimeSpan(0)) ;
      if (mProgressTimer != null)
      {
        if (mProgressTimer.IsEnabled)
        {
          mProgressTimer.Stop();
        }
      }
   }
    else if (me.CurrentState == MediaElementState.Paused)
    {
      throwStopOfMedia() ;
    }
    else if (me.CurrentState == MediaElementState.Buffering)
    {
      PlaybackState = PlaybackStates.BUFFERING;

      this.BufferingState = BufferingStates.BUFFERING;
      if (mProgressTimer != null)
      {
        if (mProgressTimer.IsEnabled)
        {
          mProgressTimer.Stop();
        }
      }
    }
  }

  #endregion // Media event Handlers
  
  #region Private Methods
  
  /// <summary>
  /// Builds the source matching mCodec and subscribes to its title, artist and error events. An
  /// unresolved codec sets ERROR and never reports buffering as finished.
  /// </summary>
  void SetSourceCodecAndReportBufferingFinished(Stream stream, int metaintValue) {
    if( mCodec ==  AudioCodec.MP3 ) {


      mStreamSource = 
        new Mp3IceCastStreamSource(stream, mMetaintValue) ;
        ((Mp3IceCastStreamSource)mStreamSource).ShoutcastTitleChanged += 
          mStreamSource_ShoutcastTitleChanged;
        ((Mp3IceCastStreamSource)mStreamSource).ShoutcastArtistChanged +=
          mStreamSource_ShoutcastArtistChanged;
        ((Mp3IceCastStreamSource)mStreamSource).ShowErrorHandler +=
          mStreamSource_ShowError;

    }else if( mCodec == AudioCodec.AAC ) {

      mStreamSource = 
        new AACIceCastStreamSource(stream, mMetaintValue) ;
      ((AACIceCastStreamSource)mStreamSource).ShoutcastTitleChanged += 
      mStreamSource_ShoutcastTitleChanged;
      ((AACIceCastStreamSource)mStreamSource).ShoutcastArtistChanged +=
      mStreamSource_ShoutcastArtistChanged;
      ((AACIceCastStreamSource)mStreamSource).ShowErrorHandler +=
      mStreamSource_ShowError;
  
    }else {
      PlaybackState = PlaybackStates.ERROR ;
      return;
    }

    // This may run on the header-parsing thread, and PlayCurrent touches the MediaElement, so
    // completion is marshalled to the UI dispatcher. Without a RootFrame, completion is never
    // reported.
    if ( Platform.Platform.RootFrame != null) {
    Platform.Platform.RootFrame.Dispatcher.BeginInvoke(() => {
        ReportBufferingFinished();
        });
    }
  }

  /// <summary>
  /// Marks buffering done; playback starts only if mPlayAfterBuffer was set.
  /// </summary>
  void ReportBufferingFinished() {
    BufferingState = BufferingStates.DONE;
    if( mPlayAfterBuffer ) {
      Logger.Log.Logger.Log("PlayAfterBuffer");
      PlayCurrent();
    }else {
      Logger.Log.Logger.Log("DontPlayAfterBuffer");
    }
  }

  /// <summary>
  /// Tries three spellings of the content-type header, then reads the metadata interval. A
  /// NullReferenceException from the headers is swallowed, leaving contenttype null so the stream
  /// is parsed instead. For example, "audio/aacp; charset=x" resolves to AAC and returns SYNC.
  /// </summary>
  private ReadCodec SetCodecFromResponseHeader(WebClient wc, OpenReadCompletedEventArgs e) {
    string contenttype = null ;
    try{
      contenttype = 
      wc.ResponseHeaders["CONTENT_TYPE"];

      if( contenttype == null ) {
        contenttype = wc.ResponseHeaders["Content_Type"];
      }

      if( contenttype == null ) {
        contenttype = wc.ResponseHeaders["content-type"];
      }
      mMetaintValue = Convert.ToInt32( wc.ResponseHeaders["icy-metaint"] );
    }catch(NullReferenceException) {
    }

      if( contenttype != null ) {

        mCodec = ContentTypeToCodec(contenttype) ;
        return ReadCodec.SYNC;

      }else {
        mStream = e.Result ;
        //Lower Priority, Async Read Codec from Stream
        ParseHeaders(e) ;
        return ReadCodec.ASYNC;
      }
  }

  /// <summary>
  /// Header parsing reads from the network stream, so it runs on its own thread instead of blocking
  /// the completion callback.
  /// </summary>
  private void ParseHeaders(OpenReadCompletedEventArgs e) {
    mParseThread = new Thread( new ThreadStart(ReadHeaders) ) ;
    mParseThread.Start();
  }

  /// <summary>
  /// Splits the extracted header on CRLF, takes the first icy-metaint line, then finds a
  /// content-type line with either spelling. With no content-type line, it defaults to MP3.
  /// </summary>
  void ReadHeaders() {
    char[] header = null;

    if (mStream != null)
    {
      header = BitTools.parseOutHeader(mStream);

    }

    string s = null;
    if (header != null)
    {
      s = new string(header);
    }
    else
    {
      throw new Exception("Result was Null!") ;
    }

    string[] linesOfHeader =  null ;
    if (s != null)
    {
      linesOfHeader = s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
    }

    string match = "CONTENT_TYPE";
    string match2 = "CONTENT-TYPE" ;



    if (linesOfHeader != null)
    {
      //find the metaint
      int i = 0;

      int lineInd = -1;
      for (i = 0; i < linesOfHeader.Length; i++)
      {
        if (linesOfHeader[i].StartsWith("icy-metaint", StringComparison.CurrentCultureIgnoreCase))
        {
          lineInd = i;
          break;
        }
      }

      if (lineInd >= 0 && lineInd < linesOfHeader.Length)
      {
        // i still equals lineInd because the loop broke there. Example: "icy-metaint:16000" gives
        // 16000.
        mMetaintValue =
          Convert.ToInt32(
          linesOfHeader[i].Substring(linesOfHeader[i].IndexOf(":") + 1));
      }


      //find the contenttype after
      i = 0;
      int lineIndContentType = -1;
      for (i = 0; i < linesOfHeader.Length; i++)
      {
        if (linesOfHeader[i].StartsWith(match, StringComparison.CurrentCultureIgnoreCase))
        {
          lineIndContentType = i;
          break ;
        }else if (linesOfHeader[i].StartsWith(match2, StringComparison.CurrentCultureIgnoreCase))
        {
          lineIndContentType = i;
          break ;
        }
      }

      if (lineIndContentType >= 0 && lineIndContentType < linesOfHeader.Length)
      {
        //find a and A

        int onelowA = linesOfHeader[lineIndContentType].IndexOf("a");
        int oneUpA = linesOfHeader[lineIndContentType].IndexOf("A");

        int chosenIndex = -1;
        if (onelowA < 0 && oneUpA > 0)
        {
          chosenIndex = oneUpA;
        }
        else if (oneUpA < 0 && onelowA > 0)
        {
          chosenIndex = onelowA;
        }
        else if (oneUpA > 0 && onelowA > 0)
        {
          if (oneUpA > onelowA)
          {
            chosenIndex = onelowA;
          }else {
            chosenIndex = oneUpA ;
          }
        }

        if( chosenIndex > 0 ) {
          string rest = linesOfHeader[lineIndContentType].Substring(chosenIndex);
          mCodec = 
            ContentTypeToCodec(rest);
          SetSourceCodecAndReportBufferingFinished(mStream, 
              mMetaintValue ) ;
        }

      }
      else
      {
        mCodec = AudioCodec.MP3 ;
        SetSourceCodecAndReportBufferingFinished(mStream, 
            mMetaintValue ) ;
      }
    }
  }

  /// <summary>
  /// Drops any parameters after ';' and compares case-insensitively. Example: "audio/mpeg;
  /// charset=UTF-8" becomes "audio/mpeg", which maps to MP3.
  /// </summary>
  private AudioCodec ContentTypeToCodec(string contenttype) {
    int semicolonIndex = contenttype.IndexOf(';') ;
    string actualContentType ;
    if( semicolonIndex != -1 ) {
      actualContentType = contenttype.Substring(0, semicolonIndex  ) ;
    }else {
      actualContentType = contenttype ;
    }

    if( string.Compare(actualContentType, "audio/aac", true)== 0 ) {
      return AudioCodec.AAC;
    }else if(  string.Compare(actualContentType, "audio/aacp", true)== 0 ) {
      return AudioCodec.AAC;
    }else if(  string.Compare(actualContentType, "audio/mpeg", true)== 0 ) {
      return AudioCodec.MP3;
    }else {
      return AudioCodec.AUTO;
    } 

  }

  /// <summary>
  /// The name is the instance's hash code plus the .mirovia suffix, for example "12345.mirovia".
  /// </summary>
  protected string getFileName()
  {
    return GetHashCode().ToString() + ".mirovia";
  }

  #endregion  // Private Methods

  #region StreamSourceEvents

  /// <summary>
  /// The source passes the new text as the sender itself, not the source object, hence the string
  /// cast.
  /// </summary>
  void mStreamSource_ShoutcastTitleChanged(object sender, EventArgs e)
  {
    ShoutcastTitle = (string)sender;
  }
  void mStreamSource_ShoutcastArtistChanged(object sender, EventArgs e)
  {
    ShoutcastArtist = (string)sender;
  }

  #endregion  //StreamSourceEvents
}
}
