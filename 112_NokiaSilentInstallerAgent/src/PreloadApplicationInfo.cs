/*
 * Holds one preloaded app's install data, turns its stored paths into Uris, and runs its install
 * through InstallationManager.AddPackageAsync, reporting through two events. Install calls
 * ApplyAppInstall, which sets InstallState to Staged, starts the operation and attaches Completed
 * and Progress callbacks; Install does not wait for the operation to finish. Every InstallState
 * assignment raises InstallStatusChanged, and every progress report raises InstallProgressChanged.
 * Setting a new non-null ErrorCode forces InstallState to NotInstalled, so an error reported by
 * the operation and an exception thrown while starting it both end in a status event.
 */
using System;
using Windows.Foundation;
using Windows.Management.Deployment;
using Windows.Phone.Management.Deployment;

namespace Nokia.SilentInstaller.Agent
{
    /// <summary>
    /// Describes a Multivariant preloaded application.
    /// </summary>
    public class PreloadApplicationInfo
    {
        #region Private Member Variables

        /// <summary>
        /// Backing field written only through the ErrorCode setter, which skips null and the same
        /// instance.
        /// </summary>
        private Exception _errorCode;
        /// <summary>
        /// Backing field written through InstallState, so each change raises the status event.
        /// </summary>
        private PackageInstallState _installState;

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when the app installation progress changes.
        /// </summary>
        public event InstallEventprogressHandler InstallProgressChanged;

        /// <summary>
        /// Occurs when the app installation status changes.
        /// </summary>
        public event InstallEventHandler InstallStatusChanged; 

        #endregion

        #region Constructors
        /// <summary>
        /// All six arguments must be non-null but may be empty; SourceLocation is assigned before
        /// the Title fallback because Name reads it, so an empty title with source
        /// @"\Apps\Game.xap" becomes "Game". Both times start as empty strings.
        /// </summary>
        public PreloadApplicationInfo(string title, string sourceLocation, string instanceId, string offerId, string licence, string id)
        {
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }
            if (sourceLocation == null)
            {
                throw new ArgumentNullException("sourceLocation");
            }
            if (instanceId == null)
            {
                throw new ArgumentNullException("instanceId");
            }
            if (offerId == null)
            {
                throw new ArgumentNullException("offerId");
            }
            if (licence == null)
            {
                throw new ArgumentNullException("licence");
            }
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            this.Title = title;
            this.SourceLocation = sourceLocation;
            this.InstanceId = instanceId;
            this.OfferId = offerId;
            this.License = licence;
            this.Id = id;
            if (string.IsNullOrEmpty(this.Title))
            {
                this.Title = this.Name;
            }
            this.InstallStartTime = "";
            this.InstallEndTime = "";
        } 

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a flag indicating that the application is already installed.
        /// </summary>
        public bool AppAlreadyInstalled { get; set; }

        /// <summary>
        /// Gets or sets the error code if application installation fails.
        /// </summary>
        public Exception ErrorCode
        {
            get
            {
                return this._errorCode;
            }
            set
            {
                // Null is ignored, so the error cannot be cleared through this setter, and
                // assigning the same exception again raises no second event; each different
                // exception sets NotInstalled and raises InstallStatusChanged.
                if (this._errorCode == value || value == null)
                {
                    return;
                }
                this._errorCode = value;
                this.InstallState = PackageInstallState.NotInstalled;
            }
        }
        /// <summary>
        /// Gets id of the Multivariant Preloaded application.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Set to an "hh:mm:ss.fff tt" string when the operation ends or fails; empty until then.
        /// </summary>
        public string InstallEndTime { get; set; }

        /// <summary>
        /// Set to an "hh:mm:ss.fff tt" string when ApplyAppInstall starts; empty until then.
        /// </summary>
        public string InstallStartTime { get; set; }

        /// <summary>
        /// Gets or sets the app installation state.
        /// </summary>
        public PackageInstallState InstallState
        {
            get
            {
                return this._installState;
            }
            // The event fires on every assignment, even when the value does not change.
            set
            {
                this._installState = value;
                this.NotifyInstallStatus();
            }
        }
        /// <summary>
        /// Gets instance id of the Multivariant Preloaded application.
        /// </summary>
        public string InstanceId { get; private set; }

        /// <summary>
        /// Gets or sets url of the app license.
        /// </summary>
        public string License { get; set; }
        /// <summary>
        /// With UsePreDeterminedPath, the text from the last backslash onwards (backslash included)
        /// is appended to ProvXMlLocation, e.g. @"C:\x\lic.xml" with @"C:\prov" gives
        /// @"C:\prov\lic.xml"; a License with no backslash makes Substring(-1) throw. Otherwise
        /// "C:" is prefixed when it is missing, e.g. @"\Data\lic.xml" becomes @"C:\Data\lic.xml".
        /// </summary>
        public Uri LicenseUri
        {
            get
            {
                if (this.UsePreDeterminedPath)
                {
                    string license = this.License;
                    int index = license.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                    license = license.Substring(index);
                    return new Uri(this.ProvXMlLocation + license);
                }
                if (!this.License.StartsWith("C:", StringComparison.OrdinalIgnoreCase))
                {
                    return new Uri("C:" + this.License);
                }
                return new Uri(this.License);
            }
        }

        /// <summary>
        /// Gets name of the Multivariant Preloaded application.
        /// </summary>
        public string Name
        {
            // Takes the text between the last backslash and the last dot, e.g.
            // @"C:\Apps\Game.v2.xap" gives "Game.v2" and "Game.xap" gives "Game"; with no dot, or
            // a dot before the last backslash, the length is negative and Substring throws.
            get
            {
                string appName = this.SourceLocation;
                int startIndex = appName.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                int lastIndex = appName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
                appName = appName.Substring(startIndex + 1, lastIndex - startIndex - 1);
                return appName;
            }
        }

        /// <summary>
        /// Gets offer id of the Multivariant Preloaded application.
        /// </summary>
        public string OfferId { get; private set; }

        /// <summary>
        /// Gets current app installation progress.
        /// </summary>
        public uint Progress { get; private set; }

        /// <summary>
        /// Used only as the prefix for both Uris when UsePreDeterminedPath is true.
        /// </summary>
        public string ProvXMlLocation  { get; set; }

        /// <summary>
        /// Gets or sets url of the app source location.
        /// </summary>
        public string SourceLocation { get; set; }
        /// <summary>
        /// Builds the Uri with the same rules as LicenseUri, applied to SourceLocation.
        /// </summary>
        public Uri SourceLocationUri
        {
            get
            {
                if (this.UsePreDeterminedPath)
                {
                    string sourceLocation = this.SourceLocation;
                    int index = sourceLocation.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                    sourceLocation = sourceLocation.Substring(index);
                    return new Uri(this.ProvXMlLocation + sourceLocation);
                }
                if (!this.SourceLocation.StartsWith("C:", StringComparison.OrdinalIgnoreCase))
                {
                    return new Uri("C:" + this.SourceLocation);
                }
                return new Uri(this.SourceLocation);
            }
        }

        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// Gets title of the Multivariant Preloaded application.
        /// </summary>
        public string Title { get; private set; }

        public bool UsePreDeterminedPath
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns as soon as the operation is started; the result comes later through
        /// InstallState, ErrorCode and the events.
        /// </summary>
        public void Install()
        {
            this.ApplyAppInstall();
        }

        /// <summary>
        /// Lists the raw stored strings rather than the Uris built from them, each on its own line
        /// with a trailing newline.
        /// </summary>
        public override string ToString()
        {
            string str = "Title is " + this.Title;
            str += Environment.NewLine;
            str = str + "SourceLocation URI is " + this.SourceLocation;
            str += Environment.NewLine;
            str = str + "InstanceId is " + this.InstanceId;
            str += Environment.NewLine;
            str = str + "OfferId is " + this.OfferId;
            str += Environment.NewLine;
            str = str + "License URI is " + this.License;
            str += Environment.NewLine;
            str = str + "Id is " + this.Id;
            str += Environment.NewLine;
            return str;
        }

        #endregion

        #region Private Methods

        private void ApplyAppInstall()
        {
            try
            {
                // Staged is set before the call, so subscribers get a status event first; if
                // anything in the try block throws, the catch sets ErrorCode, which turns the
                // state into NotInstalled.
                this.InstallState = PackageInstallState.Staged;
                this.InstallStartTime = DateTime.Now.ToString("hh:mm:ss.fff tt");
                // Both Uri getters run here inside the try, so a malformed path ends in the catch
                // block like a failed call.
                IAsyncOperationWithProgress<PackageInstallResult, uint> op = InstallationManager.AddPackageAsync(this.Title, this.SourceLocationUri, this.InstanceId, this.OfferId, this.LicenseUri);
                op.Completed = delegate (IAsyncOperationWithProgress<PackageInstallResult, uint> info, AsyncStatus status)
                {
                    switch (status)
                    {
                        // Started is only logged and changes no state.
                        case AsyncStatus.Started:
                            {
                                InstacyvoTro.LogResult("AddPackageAsync() reported AsyncStatus.Started for " + this.Name, LogType.Info);
                                return;
                            }
                        case AsyncStatus.Completed:
                            {
                                PackageInstallResult result = op.GetResults();
                                this.InstallEndTime = DateTime.Now.ToString("hh:mm:ss.fff tt");
                                // The end time is stored before the state, so status handlers
                                // already see it; the result's own state is copied across as
                                // reported.
                                this.InstallState = result.InstallState;

                                return;
                            }
                        case AsyncStatus.Error:
                            {
                                this.InstallEndTime = DateTime.Now.ToString("hh:mm:ss.fff tt");
                                // An error with a code goes through the ErrorCode setter, which
                                // marks NotInstalled; without a code the last progress decides,
                                // where 100 counts as Installed and anything lower as
                                // NotInstalled.
                                if (op.ErrorCode != null)
                                {
                                    InstacyvoTro.LogResult(this.HandleException(string.Format("AddPackageAsync() reported AsyncStatus.Error -> Error occured when installing\t{0}", this.Name), op.ErrorCode), LogType.Info);
                                    this.ErrorCode = op.ErrorCode;
                                    return;
                                }
                                else
                                {
                                    InstacyvoTro.LogResult(string.Format("AddPackageAsync() reported AsyncStatus.Error -> Error occured when installing\t{0}\tErrorCode is null and Progress is {1}", this.Name, this.Progress), LogType.Info);
                                    this.InstallState = (this.Progress == 100) ? PackageInstallState.Installed : PackageInstallState.NotInstalled;
                                }
                                return;
                            }
                        case AsyncStatus.Canceled:
                            {
                                InstacyvoTro.LogResult("AddPackageAsync() reported AsyncStatus.Canceled for " + this.Name, LogType.Info);
                                this.InstallEndTime = DateTime.Now.ToString("hh:mm:ss.fff tt");
                                this.InstallState = PackageInstallState.NotInstalled;
                                return;
                            }
                    }
                };
                // Each progress report stores the value and raises InstallProgressChanged;
                // Progress is what the error branch above reads.
                op.Progress =
                    delegate(IAsyncOperationWithProgress<PackageInstallResult, uint> info, uint progress)
                    {
                        this.Progress = progress;
                        this.NotifyProgress();
                    };
            }
            catch (Exception ex)
            {
                // A synchronous failure is logged with the whole exception chain, then stored as
                // ErrorCode, which sets NotInstalled.
                string errorMessage = HandleException(String.Format("AddPackageAsync() exception caught-> Error occured when installing\t{0}", Name), ex);
                InstacyvoTro.LogResult(errorMessage, LogType.Info);
                this.InstallEndTime = DateTime.Now.ToString("hh:mm:ss.fff tt");
                this.ErrorCode = ex;
            }
        }

        /// <summary>
        /// Walks the InnerException chain from the outer exception inwards, adding each non-empty
        /// Message and StackTrace on its own line; an outer exception with one inner one gives the
        /// message line, then the outer message and trace, then the inner message and trace.
        /// </summary>
        private string HandleException(string message, Exception ex)
        {
            string returnMessage = message + Environment.NewLine;
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (!String.IsNullOrEmpty(e.Message))
                {
                    returnMessage = returnMessage + e.Message + Environment.NewLine;
                }
                if (!String.IsNullOrEmpty(e.StackTrace))
                {
                    returnMessage = returnMessage + e.StackTrace + Environment.NewLine;
                }
            }
            return returnMessage;
        }

        /// <summary>
        /// Helper method for notifying install status changes.
        /// </summary>
        private void NotifyInstallStatus()
        {
            // Raised only when there are subscribers; each raise passes a new InstallEventArgs
            // wrapping this instance, whose PackageInstallState is left unset here.
            if (this.InstallStatusChanged != null)
            {
                this.InstallStatusChanged(this, new InstallEventArgs(this));
            }
        }

        /// <summary>
        /// Helper method for notifying progress status changes.
        /// </summary>
        private void NotifyProgress()
        {
            if (this.InstallProgressChanged != null)
            {
                this.InstallProgressChanged(this, new InstallEventArgs(this));
            }
        }

        #endregion
    }
}
