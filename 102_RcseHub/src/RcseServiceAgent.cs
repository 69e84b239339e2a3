/*
 * Runs a background agent that listens to RCS-e engine events and forwards selected ones to a
 * service agent handler. Each of the three lifecycle entry points checks whether RCS-e is enabled;
 * if it is, the entry point builds the engine, subscribes five event callbacks and then creates
 * the handler. The handler is constructed with the engine, so InitializeEngine has to run before
 * InitializeHandler. Accepted events are turned into RcseOBAData by CreateOBAData and passed to
 * HandleEvents. A disabled state, a shutdown request or a startup exception leads to DoCompletion,
 * which tears down the engine and handler through CleanUp and calls NotifyComplete unless the
 * ObaFwk entry points started the agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Phone.DeviceManufacturers;
using RcseObaEngineWrapper;
using RcseHub.Localization;
using System.Windows;
using Windows.Phone.Management.Deployment;
using Windows.ApplicationModel;

namespace RcseHub
{
  // data from RCS-e to ServiceAgent
	public class RcseOBAData
	{
		/// <summary>
		/// The remote party copied from the event's remote field; note events set it to
		/// string.Empty, and the deferred handler uses it as the duplicate key.
		/// </summary>
		public string remoteNumber;
		/// <summary>
		/// CreateOBAData never assigns this field, so it stays null in the data it builds.
		/// </summary>
		public string remoteName;
		/// <summary>
		/// Keeps the enum's default value when CreateOBAData meets an argument type or subtype that
		/// it does not map.
		/// </summary>
		public RcseOBAEventType eventType;
        /// <summary>
        /// The original RCS-e argument object, kept so the handler can read fields that are not
        /// copied into this class.
        /// </summary>
        public Object eventArg;
        /// <summary>
        /// Filled only for GroupChat session events, from the session's fileName.
        /// </summary>
        public string fileName;
    }

  public sealed class RcseServiceAgent : ServiceAgent, IDisposable
  {
    /// <summary>
    /// The event callbacks compare networkId against this constant and drop any event that matches
    /// it.
    /// </summary>
    public const string SessionIdNotDefined = "";

    internal RcseEngine engine;
    internal IServiceAgentHandler serviceAgentHandler;
    private const Int32 SLEEPPERIOD = 100;
    /// <summary>
    /// Static, so it affects every agent instance; when true, InitializeHandler uses
    /// RcseServiceAgentHandlerEmulation and never starts engine listening.
    /// </summary>
    public static bool testMode; // set by RcseOBA unit test only, default in instantiation/reset would be false

    /// <summary>
    /// Set by the ObaFwk* entry points; while it is true, DoCompletion still cleans up but skips
    /// NotifyComplete.
    /// </summary>
    public bool ObaFwkActive { get; set; }

    public RcseServiceAgent()
    {
    }

    /// <summary>
    /// Disposes the engine but leaves its event subscriptions and the fields as they are; after
    /// CleanUp the engine is already null, so this only logs.
    /// </summary>
    public void Dispose()
    {
      RcseDebugger.LogWhen( RcseDebugger.LogTiming.LogWhenEnter );
      if( engine != null )
      {
        engine.Dispose();
      }
      RcseDebugger.LogWhen( RcseDebugger.LogTiming.LogWhenExit );
    }

    /// <summary>
    /// Creates the engine and wires its five event sources to this agent. Any exception is logged
    /// and swallowed, so engine can be left null or only partly subscribed, and callers go on to
    /// InitializeHandler regardless.
    /// </summary>
    public void InitializeEngine()
    {
      try
      {
        RcseDebugger.Log( "InitializeEngine, start" );

        engine = new RcseEngine();

        // ITC with main application
        engine.SetItcReceivedObserver();

        // Register for RCSe events
        engine.SessionAPI.rcsChatHandler += this.RcseChatEventOccurred;
        engine.SessionAPI.rcsSessionHandler += this.RcseSessionEventOccurred;
        engine.SessionAPI.rcsEventHandler += this.RcseEventOccurred;
        engine.SessionAPI.rcsNoteHandler += this.RcseNoteEventOccurred;
        engine.SessionAPI.rcsObaShutdownHandler += this.RcseObaShutdownRequestOccurred;
      }
      catch( Exception e )
      {
        RcseDebugger.Log( "RcseOBA::InitializeEngine() failed" + e.ToString() );
      }
    }

    /// <summary>
    /// The callback posts the work to the UI dispatcher and returns at once; the queued work
    /// removes the RCS-e enabled key and then completes the agent, and a failure in either step is
    /// only logged.
    /// </summary>
    private void RcseObaShutdownRequestOccurred( object sender, EventArgs e )
    {
      // Switching to UI thread
      Deployment.Current.Dispatcher.BeginInvoke( () =>
        {
          RcseDebugger.Log( "Do shutdown" );
          try
          {
            RcseEngine.RemoveRCSeEnabledKey();

            DoCompletion();
          }
          catch( Exception exception )
          {
            RcseDebugger.Log( "Shutdown failed" + exception.ToString() );
          }

          return;
        } );
    }

    /// <summary>
    /// Scans every installed package and returns true if any package's ProductId equals the given
    /// id; the loop keeps going after a match and logs every package it sees.
    /// </summary>
    private bool CheckIfAppIsInstalled( string appProductId )
    {
      Boolean latestJoynInstalled = false;
      IEnumerable<Package> packages = InstallationManager.FindPackages();

      foreach( Package package in packages )
      {
        PackageId id = package.Id;

        RcseDebugger.Log( "Name: " + id.Name + " productId:" + id.ProductId );
        if( appProductId == id.ProductId )
        {
          latestJoynInstalled = true;
        }
      }

      return latestJoynInstalled;
    }

    /// <summary>
    /// The real handler receives the current engine, which is null if engine creation failed, and
    /// listening starts only when an engine exists.
    /// </summary>
    public void InitializeHandler()
    {
      // Create the service agent handler and open a service port for RcseOBA
      if( testMode )
        serviceAgentHandler = new RcseServiceAgentHandlerEmulation();
      else
      {
        serviceAgentHandler = new RcseServiceAgentHandler( engine );

        if( engine != null )
        {
          engine.StartListening();
        }
      }
    }

    /// <summary>
    /// A chat event is forwarded only when its network id is defined, its state is Delivered and
    /// its message is non-empty; every other chat event is ignored.
    /// </summary>
    private void RcseChatEventOccurred( Object sender, RcseServicesAPI.RcsChatArgs e )
    {
      RcseDebugger.Log( "RcseChatEventOccurred" );

      if( e.networkId != SessionIdNotDefined &&
          e.deliveryState == RcseServicesAPI.RcsDeliveryStates.Delivered &&
          e.message.Length > 0 )
      {
        serviceAgentHandler.HandleEvents( CreateOBAData( e ) );
      }
    }

    /// <summary>
    /// Only InCallService events are forwarded, and CreateOBAData maps them to
    /// RcseOBAEventType.Call.
    /// </summary>
    private void RcseEventOccurred( Object sender, RcseServicesAPI.RcsEventArgs e )
    {
      RcseDebugger.Log( "RcseEventOccurred" );

      if( e.eventType == RcseServicesAPI.RcsEventTypes.InCallService )
      {
        RcseDebugger.Log( "RcseServicesAPI.RcsEventTypes.InCallService" );
        serviceAgentHandler.HandleEvents( CreateOBAData( e ) );
      }
    }

    /// <summary>
    /// Forwards only SessionInvitation events for group chat, video share or group chat file
    /// sessions that have a defined network id; any other session type or state is dropped.
    /// </summary>
    private void RcseSessionEventOccurred( Object sender, RcseServicesAPI.RcsSessionArgs e )
    {
      RcseDebugger.Log( "RcseSessionEventOccurred" );

      if( e.networkId != SessionIdNotDefined )
      {
        if( ( e.sessionType == RcseServicesAPI.RcsSessionType.GroupChat
              || e.sessionType == RcseServicesAPI.RcsSessionType.VideoShare
              || e.sessionType == RcseServicesAPI.RcsSessionType.GroupChatFile
            ) && e.sessionState == RcseServicesAPI.RcsSessionStates.SessionInvitation )
        {
          RcseDebugger.Log( "RcseServicesAPI.RcsSessionType: " + e.sessionType );

          serviceAgentHandler.HandleEvents( CreateOBAData( e ) );
        }
      }
    }

    /// <summary>
    /// Every note event is forwarded without filtering and becomes an ActivationEvent with an empty
    /// remote number.
    /// </summary>
    private void RcseNoteEventOccurred( Object sender, RcseServicesAPI.RcsNoteArgs e )
    {
      RcseDebugger.Log( "RcseSessionEventOccurred" );

      serviceAgentHandler.HandleEvents( CreateOBAData( e ) );
    }

    /// <summary>
    /// Each ObaFwk* method marks the agent as framework-driven before it runs the matching
    /// lifecycle override, so a later DoCompletion does not call NotifyComplete.
    /// </summary>
    public void ObaFwkOnBoot()
    {
      RcseDebugger.Log( "RcseServiceAgent : ObaFwkOnBoot()" );
      ObaFwkActive = true;
      OnBoot();
    }

    public void ObaFwkOnRestartAfterUnexpectedTermination()
    {
      RcseDebugger.Log( "RcseServiceAgent : ObaFwkOnRestartAfterUnexpectedTermination()" );
      ObaFwkActive = true;
      OnRestartAfterUnexpectedTermination();
    }


    public void ObaFwkOnRestartAfterUpdate()
    {
      RcseDebugger.Log( "RcseServiceAgent : ObaFwkOnRestartAfterUpdate()" );
      ObaFwkActive = true;
      OnRestartAfterUpdate();
    }


    /// <summary>
    /// Call when service agent is first time started up.
    /// </summary>
    protected override void OnBoot()
    {
      try
      {
        RcseDebugger.Log( "OnBoot" );

        if( RcseEngine.IsRCSeEnabled() )
        {
          RcseDebugger.Log( "RCSe enabled, starting" );

          // Initialize and start listening to RCSe events
          InitializeEngine();

          // Create the service agent handler and open a service port for RcseOBA
          InitializeHandler();

          // Launch toast for first time launch scenario
          if( engine != null )
          {
            // The welcome toast appears only on this boot path, not on restarts, and only when the
            // engine reports a first start; the branding flag picks the title, and both variants
            // link to /MainPage.xaml.
            if( engine.CheckAppStartForWelcomeToast() )
            {
              if( RcseEngine.IsJoynBrandingOn() )
              {
                engine.ShowToast( AppResources.NwwpRcseWelcomeToJoynText, AppResources.NLRcsWelcomeToMessagingTextBody, "/MainPage.xaml" );
              }
              else
              {
                engine.ShowToast( AppResources.NLRcsWelcomeToMessagingText, AppResources.NLRcsWelcomeToMessagingTextBody, "/MainPage.xaml" );
              }
            }
          }
        }
        else
        {
          RcseDebugger.Log( "RCSe not enabled, stopping" );

          // Stop and close this service agent
          DoCompletion();

          RcseDebugger.Log( "RCSe not enabled, stopping done" );
        }

        RcseDebugger.Log( "OnBoot Exit" );
      }
      catch( Exception exception )
      {
        RcseDebugger.Log( "OnBoot failed:" + exception.ToString() );

        // Any failure, including one raised while showing the toast, ends the agent through
        // DoCompletion.
        DoCompletion();
      }
    }

    /// <summary>
    /// Call after unexpected termination (crash/out of memory/kill).
    /// </summary>
    protected override void OnRestartAfterUnexpectedTermination()
    {
      // Unlike OnBoot, this restart path first tears down any leftover engine and handler, then
      // starts fresh, and shows no welcome toast.
      try
      {
        RcseDebugger.Log( "OnRestartAfterUnexpectedTermination" );

        // Clean up prior to complete service agent
        CleanUp();

        if( RcseEngine.IsRCSeEnabled() )
        {
          RcseDebugger.Log( "RCSe enabled, starting" );

          // Initialize and start listening to RCSe events
          InitializeEngine();

          // Create the service agent handler and open a service port for RcseOBA
          InitializeHandler();
        }
        else
        {
          RcseDebugger.Log( "RCSe not enabled, stopping" );

          // Stop and close this service agent
          DoCompletion();

          RcseDebugger.Log( "RCSe not enabled, stopping done" );
        }

        RcseDebugger.Log( "OnRestartAfterUnexpectedTermination Exit" );
      }
      catch( Exception exception )
      {
        RcseDebugger.Log( "OnRestartAfterUnexpectedTermination failed:" + exception.ToString() );

        DoCompletion();
      }
    }
    /// <summary>
    /// Call after OBA update.
    /// </summary>
    protected override void OnRestartAfterUpdate()
    {
      // Follows the same sequence as a restart after unexpected termination: clean up, then either
      // start or complete depending on whether RCS-e is enabled.
      try
      {
        RcseDebugger.Log( "OnRestartAfterUpdate" );

        // Clean up prior to complete service agent
        CleanUp();

        if( RcseEngine.IsRCSeEnabled() )
        {
          RcseDebugger.Log( "RCSe enabled, starting" );

          // Initialize and start listening to RCSe events
          InitializeEngine();

          // Create the service agent handler and open a service port for RcseOBA
          InitializeHandler();
        }
        else
        {
          RcseDebugger.Log( "RCSe not enabled, stopping" );

          // Stop and close this service agent
          DoCompletion();

          RcseDebugger.Log( "RCSe not enabled, stopping done" );
        }

        RcseDebugger.Log( "OnRestartAfterUpdate Exit" );
      }
      catch( Exception exception )
      {
        RcseDebugger.Log( "OnRestartAfterUpdate failed:" + exception.ToString() );

        DoCompletion();
      }
    }

    /// <summary>
    /// Returns null before InitializeHandler has run and again after CleanUp.
    /// </summary>
    public IServiceAgentHandler GetServiceAgentHandler()
    {
      return serviceAgentHandler;
    }

    /// <summary>
    /// Complete this service agent
    /// </summary>
    internal void DoCompletion()
    {
      // Clean up before complete
      try
      {
        CleanUp();
      }
      catch( Exception e )
      {
        RcseDebugger.Log( "NotifyComplete failed at cleanup:" + e.ToString() );
      }
      // Cleanup and notification sit in separate try blocks, so an exception thrown while
      // disposing the engine still lets the notify step run.
      try
      {
        RcseDebugger.Log( "NotifyComplete start" );

        if( !ObaFwkActive )
          NotifyComplete();

        // Forces a full collection after the notify step, whether or not NotifyComplete was
        // called.
        GC.Collect();

        RcseDebugger.Log( "NotifyComplete done" );
      }
      catch( Exception e )
      {
        RcseDebugger.Log( "NotifyComplete failed at notify:" + e.ToString() );
      }
    }
  
    /// <summary>
    /// Clean up RcseOba related resources
    /// </summary>
    public void CleanUp()
    {
      RcseDebugger.Log( "CleanUp" );

      // Remove any service port handler related objects
      if( serviceAgentHandler != null )
      {
        RcseDebugger.Log( "CleanUp handler" );

        // The handler is cleaned up first, before the engine it was built with is disposed.
        serviceAgentHandler.CleanUp();
      }

      // Remove any RcseEngine related objects
      if( engine != null )
      {
        RcseDebugger.Log( "CleanUp engine" );

        // The callbacks are detached before the engine is disposed, so the engine stops holding
        // references to this agent.
        engine.SessionAPI.rcsChatHandler -= this.RcseChatEventOccurred;
        engine.SessionAPI.rcsSessionHandler -= this.RcseSessionEventOccurred;
        engine.SessionAPI.rcsEventHandler -= this.RcseEventOccurred;
        engine.SessionAPI.rcsNoteHandler -= this.RcseNoteEventOccurred;
        engine.SessionAPI.rcsObaShutdownHandler -= this.RcseObaShutdownRequestOccurred;

        // May throw exception while disposing RcseEngine
        engine.Dispose();
        // Nulling both fields means a second CleanUp call only logs, and the lifecycle methods
        // rebuild everything from scratch.
        engine = null;
      }

      serviceAgentHandler = null;

      RcseDebugger.Log( "CleanUp Done" );
    }

    /// <summary>
    /// Create generic OBA data from RCS-e event data
    /// </summary>
    /// <param name="eventArg">Event data from RCS-e</param>
    /// <returns>OBA data</returns>
    public RcseOBAData CreateOBAData( Object eventArg )
    {
      RcseDebugger.Log( "CreateOBAData" );

      // Fields not set below keep their defaults: an argument of an unlisted type, or an
      // RcsEventArgs that is not InCallService, yields null strings and the default eventType.
      RcseOBAData obaData = new RcseOBAData();

      // Check if session related event data
      if( eventArg is RcseServicesAPI.RcsSessionArgs )
      {
        RcseDebugger.Log( "CreateOBAData: RcseServicesAPI.RcsSessionArgs" );

        RcseServicesAPI.RcsSessionArgs sessionArgs = eventArg as RcseServicesAPI.RcsSessionArgs;

				if ( sessionArgs.sessionType == RcseServicesAPI.RcsSessionType.GroupChat )
				{
					// A null or empty groupChatFtGroupChatSessionId gives GroupChatSession; any
					// other value gives GroupChatFile, and the file name is copied in either case.
					obaData.eventType = ( String.IsNullOrEmpty( sessionArgs.groupChatFtGroupChatSessionId ) ) ? RcseOBAEventType.GroupChatSession : RcseOBAEventType.GroupChatFile;
					obaData.fileName = sessionArgs.fileName;
				}
        if ( sessionArgs.sessionType == RcseServicesAPI.RcsSessionType.VideoShare )
				{
					obaData.eventType = RcseOBAEventType.VSSession;
				}
        if ( sessionArgs.sessionType == RcseServicesAPI.RcsSessionType.GroupChatFile )
				{
					obaData.eventType = RcseOBAEventType.GroupChatSession;
				}

        obaData.remoteNumber = sessionArgs.remote;
        obaData.eventArg = eventArg;
      }
      // Check if event data
      else if( eventArg is RcseServicesAPI.RcsEventArgs )
      {
        RcseDebugger.Log( "CreateOBAData: RcseServicesAPI.RcsEventArgs" );

        RcseServicesAPI.RcsEventArgs eventArgs = eventArg as RcseServicesAPI.RcsEventArgs;

        if( eventArgs.eventType == RcseServicesAPI.RcsEventTypes.InCallService )
        {
          obaData.remoteNumber = eventArgs.remote;
          obaData.eventType = RcseOBAEventType.Call;
          obaData.eventArg = eventArg;
        }
      }
      // Check if session chat event data
      else if( eventArg is RcseServicesAPI.RcsChatArgs )
      {
        RcseDebugger.Log( "CreateOBAData: RcseServicesAPI.RcsChatArgs" );

        RcseServicesAPI.RcsChatArgs chatArgs = eventArg as RcseServicesAPI.RcsChatArgs;

        // A chat type other than Chat or GroupChat leaves eventType at its default, but the remote
        // number and the argument are still copied.
        if( chatArgs.type == MsgType.Chat )
        {
          RcseDebugger.Log( "MsgType.Chat: " + chatArgs.message + " from:" + chatArgs.remote );

          obaData.eventType = RcseOBAEventType.IncomingChatMessage;
        }
        if( chatArgs.type == MsgType.GroupChat )
        {
          RcseDebugger.Log( "MsgType.GroupChat: " + chatArgs.message + " from: " + chatArgs.remote );

          obaData.eventType = RcseOBAEventType.IncomingGroupChatMessage;
        }

        obaData.remoteNumber = chatArgs.remote;
        obaData.eventArg = eventArg;
      }
      // Check if RCSe notes event data
      else if( eventArg is RcseServicesAPI.RcsNoteArgs )
      {
        RcseDebugger.Log( "CreateOBAData: RcseServicesAPI.RcsNoteArgs" );

        obaData.eventType = RcseOBAEventType.ActivationEvent;

        // Note events carry no remote party, so the number is set to an empty string instead of
        // being left null.
        obaData.remoteNumber = string.Empty;
        obaData.eventArg = eventArg;
      }

      return obaData;
    }

    /// <summary>
    /// Returns the executing assembly's four-part version string, for example 1.0.0.0.
    /// </summary>
    public static string Version()
    {
      Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
      AssemblyName an = assembly.GetName();
      return an.Version.ToString();
    }

    /// <summary>
    /// The Messaging+ name is returned only when the Messaging+ OBA flag is set and joyn branding
    /// is off; every other combination gives the joyn name.
    /// </summary>
    public static string Name()
    {
      if( RcseEngine.IsMSGPLUSOBA() &&
          !RcseEngine.IsJoynBrandingOn() )
      {
        return "Messaging+ agent";
      }

      return "Joyn agent";
    }

    /// <summary>
    /// Call this to get shown SA in extras
    /// </summary>
    public static Boolean Shown()
    {
      // Starts as false, so an exception from the enabled check hides the agent instead of
      // propagating.
      Boolean isOBAShown = false;
      try
      {
        RcseDebugger.Log();

        isOBAShown = RcseEngine.IsRCSeEnabled();

        RcseDebugger.Log( "RCSe enabled:" + isOBAShown.ToString() );
      }
      catch( Exception exception )
      {
        RcseDebugger.Log( "Shown failed:" + exception.ToString() );
      }
      return isOBAShown;
    }
  }
}
