using System;
using System.Globalization;
using Nokia.SilentInstaller.Runtime;
namespace Nokia.SilentInstaller.TestUI
{
    /// <summary>
    /// View model for app <see cref="MainPage"/>
    /// </summary>
    public class ApplicationViewItem : ModelBase
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationViewItem"/> class.
        /// </summary>
        /// <param name="appData">
        /// The app data.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the given <paramref name="appData"/> is null.
        /// </exception>
        public ApplicationViewItem(AppData appData)
        {
            // The Id and every display property read through Data, so a null here would fail later
            // at every binding rather than at construction.
            if (appData == null)
            {
                throw new ArgumentNullException("appData");
            }

            this.Data = appData;
        }

        #endregion Constructors

        #region Properties (10)

        /// <summary>
        /// The currently bound app data.
        /// </summary>
        public AppData Data
        {
            get;
            private set;
        }

        /// <summary>
        /// The human readable name of the application, or its id if the name is unknown.
        /// </summary>
        public string DisplayString
        {
            get
            {
                // PackageCache is static and refilled by MainPage only every fifth tick, so an app
                // can show its raw id until the next refresh reaches it.
                return ApplicationViewModel.PackageCache.ContainsKey(this.Data.Id)
                    ? ApplicationViewModel.PackageCache[this.Data.Id]
                    : this.Data.Id;
            }
        } // End property: DisplayString

        /// <summary>
        /// The application id, for example
        /// 12345ea4-19c0-4064-b793-ae3e2ad2ec93
        /// </summary>
        public string Id
        {
            get
            {
                return this.Data.Id;
            }
        }

        /// <summary>
        /// The application installation status.
        /// </summary>
        public int Installed
        {
            get
            {
                return this.Data.Installed;
            }
        }

        /// <summary>
        /// The installation completion time.
        /// </summary>
        public string InstallEndTime
        {
            get
            {
                var iet = this.Data.InstallEndTime;
                try
                {
                    // Empty or null passes through unchanged so an unfinished install shows a
                    // blank end time; only text that fails to parse shows "Unknown".
                    return string.IsNullOrEmpty(iet)
                        ? iet
                        : DateTime.Parse(iet).ToString("HH:mm:ss.fff");
                }
                catch (Exception)
                {
                }

                return "Unknown";
            }
        } // End property: InstallEndTime
        
        /// <summary>
        /// The installation starting time.
        /// </summary>
        public string InstallStartTime
        {
            get
            {
                var ist = this.Data.InstallStartTime;
                try
                {
                    // Same rules as the end time: empty stays empty, unparsable text becomes
                    // "Unknown".
                    return string.IsNullOrEmpty(ist) ? ist : DateTime.Parse(ist).ToString("HH:mm:ss.fff");
                }
                catch (Exception)
                {
                }

                return "Unknown";
            }
        } // End property: InstallStartTime

        /// <summary>
        /// The Installation Starting time as a <see cref="DateTime"/>.
        /// </summary>
        public DateTime InstallStartTimeAsDateTime
        {
            get
            {
                var ist = this.Data.InstallStartTime;
                try
                {
                    // The default DateTime sorts before any real time, so items with no or
                    // unreadable start time come first in the ascending list view.
                    return string.IsNullOrEmpty(ist) ? default(DateTime) : DateTime.Parse(ist);
                }
                catch (Exception)
                {
                }

                return default(DateTime);
            }
        } // End property: InstallStartTimeAsDateTime

        /// <summary>
        /// The current installation progress.
        /// </summary>
        public int Progress
        {
            get
            {
                return this.Data.Progress;
            }
        }

        /// <summary>
        /// Gets the total installation time.
        /// </summary>
        public string TotalInstallationTime
        {
            get
            {
                return this.TotalTime.ToString(CultureInfo.InvariantCulture) + " s";
            }
        } // End property: TotalInstallationTime

        /// <summary>
        /// The total installation time in seconds.
        /// </summary>
        public double TotalTime
        {
            get
            {
                // Both times are needed; while an install is running the end time is empty and the
                // total stays 0.
                if (!string.IsNullOrEmpty(this.Data.InstallEndTime) &&
                    !string.IsNullOrEmpty(this.Data.InstallStartTime))
                {
                    try
                    {
                        var start = DateTime.Parse(this.Data.InstallStartTime);
                        var end = DateTime.Parse(this.Data.InstallEndTime);
                        // Start 10:00:01.500 and end 10:00:04.000 give 2.5 seconds; an end before
                        // start gives a negative value.
                        var time = (end - start).TotalSeconds;
                        return time;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Also reached when either time fails to parse.
                return 0;
            }
        } // End property: TotalTime

        #endregion Properties

        #region Methods (1)

        /// <summary>
        /// Replaces the internal app data with the given new one.
        /// </summary>
        /// <param name="appData">
        /// The app data.
        /// </param>
        public void UpdateApplicationViewItem(AppData appData)
        {
            // An update for a different app is ignored, so callers must match on Id before
            // calling.
            if (this.Data.Id != appData.Id)
            {
                return;
            }

            // Reference equality only; a new object with equal contents still goes on to the
            // change checks below.
            if (this.Data == appData)
            {
                return;
            }

            var oldData = this.Data;
            this.Data = appData;

            if (oldData.Progress != this.Progress)
            {
                this.NotifyPropertyChanged("Progress");
            }

            if (oldData.Id != this.Id)
            {
                this.NotifyPropertyChanged("Id");
            }

            if (oldData.Installed != this.Installed)
            {
                this.NotifyPropertyChanged("Installed");
            }

            // This compares the raw stored string with the formatted property, so the two usually
            // differ and the notification is raised on most updates.
            if (oldData.InstallStartTime != this.InstallStartTime)
            {
                this.NotifyPropertyChanged("InstallStartTime");
                // TotalInstallationTime depends on both times, so it is raised whenever either one
                // changes.
                this.NotifyPropertyChanged("TotalInstallationTime");
            }

            if (oldData.InstallEndTime != this.InstallEndTime)
            {
                this.NotifyPropertyChanged("InstallEndTime");
                this.NotifyPropertyChanged("TotalInstallationTime");
            }

            // Always raised because the package cache may have gained this id's name since the
            // last update.
            this.NotifyPropertyChanged("DisplayString");
        }

        #endregion Methods
    } // End class: ApplicationViewItem
} // End namespace: Nokia.SilentInstaller.TestUI
