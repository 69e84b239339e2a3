/*
 * Carries the clicked link's Uri and action string along with a routed event.
 */
using System;

namespace EvvaTo.Windows
{
   public class LinkClickEventArgs: System.Windows.RoutedEventArgs
    {
        
        public LinkClickEventArgs():base() {
            
        }

        public Uri NavigateUri { get; set; }
        public string Action { get; set; }
    }
}
