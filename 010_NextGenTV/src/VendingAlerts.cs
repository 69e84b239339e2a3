/*
 * Phone page whose code-behind holds no state or handlers. Its constructor only calls
 * InitializeComponent to build the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using com.quanezo.tdata.impl;
using com.quanezo.tdata.iface;
using com.elb.mobibaseapp.core;
using com.elb.mobibaseapp.platform.shareddata;
using dorledex;

namespace NextGenTV
{
    public partial class VendingAlerts : PhoneApplicationPage
    {
        public VendingAlerts()
        {
            InitializeComponent();
        }
    }
}
