#pragma warning disable 1591
namespace NextGenTV {
    using System;
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Windows.Markup.UPXClassGenerator", "0.2.218.3")]
    public partial class DataWarning : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock splash_datawarning_text_title;
        
        internal System.Windows.Controls.TextBlock splash_datawarning_text_body;
        
        internal System.Windows.Controls.HyperlinkButton splash_datawarning_btn_ok;
        
        private bool _contentLoaded;
        
        public DataWarning() {
            InitializeComponent();
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {

            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/GalraZo-jalnoTra;component/DataWarning.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.splash_datawarning_text_title = ((System.Windows.Controls.TextBlock)(this.FindName("splash_datawarning_text_title")));
            this.splash_datawarning_text_body = ((System.Windows.Controls.TextBlock)(this.FindName("splash_datawarning_text_body")));
            this.splash_datawarning_btn_ok = ((System.Windows.Controls.HyperlinkButton)(this.FindName("splash_datawarning_btn_ok")));
        }
    }
}
#pragma warning restore 1591
