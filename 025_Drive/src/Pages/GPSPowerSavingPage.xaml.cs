/*
 * Exposes a GPS power-saving settings page through plain properties. The subtitle and explanation
 * text can only be written, the switch state reads and writes the item's nullable check state, and
 * click subscriptions pass straight through to the item.
 */
using System;
using System.Windows;
using System.Windows.Resources;

using Microsoft.Phone.Controls;

using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Pages
{
  public partial class GPSPowerSavingPage : ApplicationPage, IGPSPowerSavingPage
  {
    public event EventHandler<RoutedEventArgs> GPSPowerSavingItemClick
    {
      add
      {
        GPSPowerSavingItem.Click += value;
      }
      remove
      {
        GPSPowerSavingItem.Click -= value;
      }
    }

    public ScrollableContainer PageScrollableContainer { get { return this.ScrollableContainer; } }

    public string GPSPowerSavingSwitchSubtitle { set { SwitchSubtitle.Text = value; } }
    public string PageExplanationText { set { ExplanationText.Text = value; } }
    /// <summary>
    /// This is nullable because it mirrors IsChecked directly, so a null value passes through
    /// unchanged in both directions.
    /// </summary>
    public bool? GPSPowerSavingItemValue
    {
      get { return GPSPowerSavingItem.IsChecked; }
      set { GPSPowerSavingItem.IsChecked = value; }
    }

    public GPSPowerSavingPage()
    {
      InitializeComponent();
    }
  }
}
