/*
 * User control listing a random number of placeholder programs. On selection it hands the chosen
 * program to the frame and opens GuideTable. Each instance takes a distinct id from a static
 * counter, used in its titles and the navigation query.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using dorledex.CustomControls;
namespace NextGenTV
{
    public partial class Guide : UserControl
    {
        static int nextId = 0;
        /// <summary>
        /// Post-increment: the first Guide gets 0; the third gets 2, titled "Folder2sub0" onward.
        /// </summary>
        private int id = Guide.nextId++;
        ProgramCollection programs;
        
        public Guide()
        {
            InitializeComponent();
            programs = new ProgramCollection(false);
            programs.Clear();
            Random r = new Random();
            // Upper bound is exclusive, so each control holds 5 to 19 programs.
            int count = r.Next(5, 20);
            for (int i = 0; i < count; i++) {
                Program p = new Program();
                p.Title = "Folder" + id + "sub" + i;
                p.Description = "Description will appear here";
                programs.Add(p);
            }
            
            this.GuideListBox.ItemsSource = programs;
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            Program p = (Program)(sender as ListBox).SelectedItem;
            // The selected program reaches the next page through the frame's DataContext; the
            // query carries only the id.
            frame.DataContext = p;
            (frame).Navigate(new Uri("/GuideTable.xaml?Id=" + id, UriKind.Relative));
        }
    }
}
