/*
 * Code-behind for the route planner page, which hosts a map and a route planner panel. The
 * IRoutePlannerPage members are implemented explicitly and forward to the page's own Visibility
 * and UpdateLayout.
 */
using System.Windows;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Pages {
    public partial class RoutePlannerPage : ApplicationPage, IRoutePlannerPage {
        #region Properties
        public RoutePlannerPanel RoutePlanner {
            get { return RoutePlannerPanel; }
        }

        public IRichMap MapControl {
            get { return Map; }
        }

        #endregion

        #region Constructors
        public RoutePlannerPage() {
            InitializeComponent();

            // This wiring must come after InitializeComponent, because Map and RoutePlannerPanel
            // exist only once the XAML has loaded.
            RoutePlannerPanel.Map = Map;
            RoutePlannerPanel.ParentPage = this;
        }

        #endregion

        #region IRoutePlannerPage interface implementation

        Visibility IRoutePlannerPage.Visibility {
            get {
                return Visibility;
            }
            set {
                Visibility = value;
            }
        }

        void IRoutePlannerPage.UpdateLayout() {
            base.UpdateLayout();
        }

        #endregion
    }
}
