using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Nokia.MobileDevices.Ymtf.FrameworkElements
{
    /// <summary>
    /// What a page shows, for an XML screenshot: the page's name and its named elements in tree order,
    /// each as its type and name.
    /// </summary>
    [DataContract(Name = "PageInfo", Namespace = "http://www.vendor.example/Ymtf")]
    public class PageInfo
    {
        public PageInfo(PhoneApplicationPage page)
        {
            PageName = GetPageName(page);
            Elements = new List<string>();
            AddNamedElements(page);
        }

        [DataMember]
        public string PageName { get; set; }

        [DataMember]
        public List<string> Elements { get; set; }

        /// <summary>
        /// The page's class, with its namespace.
        /// </summary>
        public static string GetPageName(PhoneApplicationPage page)
        {
            return page.GetType().FullName;
        }

        private void AddNamedElements(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var element = child as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name))
                {
                    Elements.Add(element.GetType().Name + " " + element.Name);
                }
                AddNamedElements(child);
            }
        }
    }
}
