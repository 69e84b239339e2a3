using Microsoft.Phone.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SelreNo.View;

namespace SelreNo
{
    public partial class BrowseCategoryPage : PageCommon
    {
        /// <summary>
        /// -1 means the top category level is shown; a value of zero or more is the subcategory
        /// currently listed.
        /// </summary>
        private int m_nSubCatIndex = -1;
        private int m_nStartLevel;
        private bool m_bIsRestaurants;

        public BrowseCategoryPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // Both query values must be present; if either is missing the page opens at the
                // top level and back goes straight to the previous page.
                m_nSubCatIndex = Convert.ToInt16(NavigationContext.QueryString["subCatIndex"]);
                m_bIsRestaurants = Convert.ToInt16(NavigationContext.QueryString["restaurants"]) > 0;
                // Level 2 means the page was opened on a subcategory, so back leaves the page
                // instead of returning to the top list.
                m_nStartLevel = 2;
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                m_nStartLevel = 1;
            }
            lbBrowse.ItemsSource = new BrowseCategoryList(
                (m_nSubCatIndex < 0) ? 1 : 2,
                m_nSubCatIndex
                );

            if (m_nSubCatIndex >= 0)
            {
                lbBrowse.ItemTemplate = (DataTemplate)Resources["level2"];
            }
            App.m_syndication.submitRequestLog(104, -1, -1, "");
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // When the user drilled down on this page, back returns to the top list instead of
            // leaving the page.
            if ((m_nSubCatIndex >= 0) && (m_nStartLevel == 1))
            {
                e.Cancel = true;
                m_nSubCatIndex = -1;
                lbBrowse.ItemsSource = new BrowseCategoryList(1, -1);
                lbBrowse.ItemTemplate = (DataTemplate)Resources["level1"];
            }
            else
            {
                base.OnBackKeyPress(e);
            }
            App.m_syndication.submitClickLog("1686", "", "");
        }

        private void BrowseSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;

            // Selection changes also fire when the list is replaced; -1 means nothing is selected,
            // so it is ignored.
            if (lb.SelectedIndex < 0)
                return;

            BrowseCategoryItem bci = (BrowseCategoryItem)lb.SelectedItem;

            // A negative NextLevelIndex marks a leaf; the chosen name becomes the search category
            // and the page returns to the previous page.
            if (bci.NextLevelIndex < 0)
            {
                if (m_bIsRestaurants)
                {
                    if (bci.Name.Equals("all restaurant categories"))
                    {
                        App.m_strBrowseCategory = "restaurant";
                    }
                    else
                    {
                        // For example "Thai" under restaurants becomes "Thai restaurant".
                        App.m_strBrowseCategory = bci.Name + " restaurant";
                    }
                }
                else if (bci.Name.Equals("all community organization categories"))
                {
                    App.m_strBrowseCategory = "community organization";
                }
                else
                {
                    App.m_strBrowseCategory = bci.Name;
                }

                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            else
            {
                if (bci.Name.Equals("restaurants"))
                {
                    m_bIsRestaurants = true;
                }

                m_nSubCatIndex = bci.NextLevelIndex;
                BrowseCategoryList bcl = new BrowseCategoryList(2, m_nSubCatIndex);

                lbBrowse.ItemTemplate = (DataTemplate)Resources["level2"];

                // SlideTransitions
                var transition = new SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut };
                var transit1 = transition.GetTransition(lbBrowse);
                // The list is swapped only after the slide-out finishes, so the old items animate
                // out before the new ones slide in.
                transit1.Completed += (d, a) =>
                {
                    // SlideTransition
                    transit1.Stop();
                    lbBrowse.ItemsSource = bcl;
                    var transitionIn = new SlideTransition { Mode = SlideTransitionMode.SlideRightFadeIn };
                    var transit2 = transitionIn.GetTransition(lbBrowse);
                    transit2.Completed += (s, @as) =>
                    {
                        transit2.Stop();
                    };
                    transit2.Begin();
                };
                transit1.Begin();
            }
        }
    }
}
