using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Phone.Controls;
using Nokia.SilentInstaller.Runtime;
using Windows.ApplicationModel;
using Windows.Phone.Management.Deployment;
using System.Windows.Data;
using System.ComponentModel;
namespace Nokia.SilentInstaller.TestUI
{
    /// <summary>
    /// View model for application <see cref="MainPage"/>
    /// </summary>
    public class ApplicationViewModel : ModelBase
    {
        #region Fields (8)

        /// <summary>
        /// Number of all newly supported apps.
        /// </summary>
        private uint _otherAppCount;

        /// <summary>
        /// The runtime used to get the installed applications
        /// </summary>
        private readonly CSilentInstallerRuntime _runtime = new CSilentInstallerRuntime();

        /// <summary>
        /// Number of the failed apps.
        /// </summary>
        private uint _faildAppCount;

        /// <summary>
        /// Number of the finished apps.
        /// </summary>
        private uint _finishedAppCount;

        /// <summary>
        /// Number of the staged apps.
        /// </summary>
        private uint _stagedAppCount;

        /// <summary>
        /// The data provider for the targeted serivice
        /// </summary>
        private readonly InstallDataProvider _provider;

        /// <summary>
        /// Number of total apps.
        /// </summary>
        private uint _totalAppCount;

        /// <summary>
        /// The total installation time
        /// </summary>
        private double _totalTime;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationViewModel"/> class.
        /// </summary>
        /// <param name="dataProvider">
        /// The data provider.
        /// </param>
        public ApplicationViewModel(InstallDataProvider dataProvider)
        {
            _provider = dataProvider;
            DetailItems = new ObservableCollection<ApplicationViewItem>();
            PackageCache = new Dictionary<string, string>();
            Source = new CollectionViewSource { Source = DetailItems };
            // Sorting by the parsed start time keeps rows in install order even though they are
            // added in query order.
            Source.SortDescriptions.Add(new SortDescription("InstallStartTimeAsDateTime", ListSortDirection.Ascending));
        }

        #endregion Constructors

        #region Properties (5)

        /// <summary>
        /// The package cache, which is used to map from the application id to the human readable one.
        /// </summary>
        public static Dictionary<string, string> PackageCache { get; set; }

        /// <summary>
        /// The application view items
        /// </summary>
        public ObservableCollection<ApplicationViewItem> DetailItems { get; private set; }

        /// <summary>
        /// The data source.
        /// </summary>
        public CollectionViewSource Source { get; set; }

        /// <summary>
        /// The title displayed to the user.
        /// </summary>
        public string SubTitle
        {
            get
            {
                return string.Format(
                    "Total Applications ({0})\r\nInstalled ({1}), Staged ({2}), Failed ({3}), Others ({4})",
                    _totalAppCount, _finishedAppCount, _stagedAppCount, _faildAppCount, _otherAppCount);
            }
        }

        /// <summary>
        /// The total time the installation took.
        /// </summary>
        public string TotalTime
        {
            get
            {
                return string.Format("Total installation time is {0} s", _totalTime);
            }
        }

        #endregion Properties

        #region Methods (3)

        // Public Methods (3) 

        /// <summary>
        /// Updates the package cache.
        /// </summary>
        public static void UpdatePackageCache()
        {
            var query = InstallationManager.FindPackages();
            if (query == null)
            {
                return;
            }

            // The cache is cleared only once a query result exists, so a null result keeps the old
            // names.
            PackageCache.Clear();
            foreach (var package in query)
            {
                try
                {
                    // Add throws on a duplicate ProductId; the catch skips that package and keeps
                    // the first name found.
                    PackageCache.Add(package.Id.ProductId,
                        string.Format("{0} ({1}.{2}.{3}.{4})", package.Id.Name, package.Id.Version.Major,
                            package.Id.Version.Minor, package.Id.Version.Build, package.Id.Version.Revision));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Resets the current view model.
        /// </summary>
        public void Reset()
        {
            // Counters are zeroed too so the header does not show the previous install set's
            // numbers after a switch.
            DetailItems.Clear();

            this._finishedAppCount = 0;
            this._stagedAppCount = 0;
            this._faildAppCount = 0;
            this._totalTime = 0;
            this._totalAppCount = 0;
            this._otherAppCount = 0;

            this.NotifyPropertyChanged("SubTitle");
            this.NotifyPropertyChanged("TotalTime");
        }

        /// <summary>
        /// Updates or adds the given application data to the internal collection.
        /// </summary>
        /// <param name="data">
        /// The data value of the application.
        /// </param>
        public void UpdateOrAddApplicationViewItem(AppData data)
        {
            // check if the given data is already there.
            var isExistDataInList = false;
            // Only the first matching item is updated; a new id is appended instead.
            foreach (var item in this.DetailItems.Where(applicationViewItem => applicationViewItem.Id == data.Id))
            {
                item.UpdateApplicationViewItem(data);
                isExistDataInList = true;
                break;
            }

            if (!isExistDataInList)
            {
                // add the app data to the list of view data.
                this.DetailItems.Add(new ApplicationViewItem(data));
            }

            // The total comes from the registry root of the current install set, not from the list
            // size.
            this._totalAppCount = this._runtime.GetRegDWORDValue(this._provider.SilentInstallerRootRegsz, "TotalAppCount");
            this._finishedAppCount = 0;
            this._stagedAppCount = 0;
            this._faildAppCount = 0;
            this._otherAppCount = 0;
            this._totalTime = 0;
            // All counts are rebuilt from the whole list on every call rather than adjusted, so a
            // status change moves an app between counters correctly.
            foreach (var applicationViewItem in this.DetailItems)
            {
                // Statuses other than 0, 1 and 2 fall into no counter and end up among the others.
                switch (applicationViewItem.Installed)
                {
                    case 0:
                        this._faildAppCount++;
                        break;
                    case 1:
                        this._stagedAppCount++;
                        break;
                    case 2:
                        this._finishedAppCount++;
                        break;
                }

                var time = applicationViewItem.TotalTime;
                // Negative durations from an end before start are counted as 0 so they cannot
                // reduce the total.
                if (time < 0)
                {
                    time = 0;
                }

                this._totalTime += time;
            }

            var handledAppCount = this._faildAppCount + this._stagedAppCount + this._finishedAppCount;
            // The counts are unsigned, so the subtraction is guarded; more listed apps than the
            // registry total gives 0 others instead of a wrap-around.
            this._otherAppCount = this._totalAppCount > handledAppCount ? this._totalAppCount - handledAppCount : 0;

            this.NotifyPropertyChanged("SubTitle");
            this.NotifyPropertyChanged("TotalTime");
        }

        #endregion Methods
    } // End class: ApplicationViewModel
} // End namespace: Nokia.SilentInstaller.TestUI
