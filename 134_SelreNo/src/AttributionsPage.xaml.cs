using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.IO;
using System.Collections.Generic;
using SelreNo.View;

namespace SelreNo
{
    public partial class AttributionsPage : PageCommon
    {
        private List<string> _paragraph;

        public AttributionsPage()
        {
            InitializeComponent();
            LoadAttributions();
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            App.m_syndication.submitClickLog("1686", "", "");
        }

        private void LoadAttributions()
        {
            // Read the file and display it line by line.
            StreamResourceInfo streamInfo = Application.GetResourceStream(new Uri("Data/Attribution.txt", UriKind.Relative));
            // If the resource is absent, streamInfo is null and this line throws before the null
            // check below is reached.
            Stream myFileStream = streamInfo.Stream;
            if (myFileStream == null)
            {
                return;
            }
            _paragraph = new List<string>();
            // Empty lines are kept, so blank lines in the file show as spacing between paragraphs.
            using (StreamReader file = new StreamReader(myFileStream))
            {
                while (!file.EndOfStream)
                {
                    String line = file.ReadLine();
                    _paragraph.Add(line);
                }
            }
            LayoutRoot.ItemsSource = _paragraph;
        }
    }
}
