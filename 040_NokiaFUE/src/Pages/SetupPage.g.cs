#pragma warning disable 1591

namespace Nokia.FUE.Pages {
    using Nokia.FUE.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    
    
    public partial class SetupPage : BasePage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock PageTitle;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        internal System.Windows.Controls.Grid ContentGrid;
        
        internal System.Windows.Controls.TextBlock ContentTextOne;
        
        internal System.Windows.Controls.TextBlock ContentTextTwo;
        
        internal System.Windows.Controls.TextBlock ResetLink;
        
        internal System.Windows.Controls.Grid AppBar;
        
        internal System.Windows.Controls.Button NextButton;
        
        internal Nokia.FUE.Controls.MessageBoxControl RestartMessageBox;
        
        internal Nokia.FUE.Controls.MessageBoxControl RestartMessageBox2;
        
        private bool _contentLoaded;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/FUELib;component/Pages/SetupPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.PageTitle = ((System.Windows.Controls.TextBlock)(this.FindName("PageTitle")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.ContentGrid = ((System.Windows.Controls.Grid)(this.FindName("ContentGrid")));
            this.ContentTextOne = ((System.Windows.Controls.TextBlock)(this.FindName("ContentTextOne")));
            this.ContentTextTwo = ((System.Windows.Controls.TextBlock)(this.FindName("ContentTextTwo")));
            this.ResetLink = ((System.Windows.Controls.TextBlock)(this.FindName("ResetLink")));
            this.AppBar = ((System.Windows.Controls.Grid)(this.FindName("AppBar")));
            this.NextButton = ((System.Windows.Controls.Button)(this.FindName("NextButton")));
            this.RestartMessageBox = ((Nokia.FUE.Controls.MessageBoxControl)(this.FindName("RestartMessageBox")));
            this.RestartMessageBox2 = ((Nokia.FUE.Controls.MessageBoxControl)(this.FindName("RestartMessageBox2")));
        }
    }
}

#pragma warning restore 1591
