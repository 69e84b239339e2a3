/*
 * Keeps a catalogue of a publisher's related apps, downloaded as JSON, and reports which of them
 * are installed on the device. CheckProductDescription starts an asynchronous download whose
 * completion handler rebuilds the shared productList. GetInstalledApps matches the packages
 * installed from the current publisher against that list. If it runs before the download finishes,
 * or after parsing failed, the list is empty and the result is an empty string.
 */
using lanmeVo;
using Newtonsoft.Json.Linq;
using System;
using System.Net.NetworkInformation;
using System.Windows;
using telneLia;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Shell;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Store;
using Windows.Storage;
using Windows.Phone.Management.Deployment;
using Coding4Fun.Toolkit.Controls;
using telneLia.Resources;




namespace telneLia.Utils
{
    public class FusionUtils
    {
        /// <summary>
        /// Holds only what the most recent download produced; it is cleared at the start of every
        /// completion.
        /// </summary>
        List<InstalledApp> productList = new List<InstalledApp>();
        public string GetInstalledApps()
        {
            var packages = InstallationManager.FindPackagesForCurrentPublisher();

            List<string> installedAppList = new List<string>();

            foreach (Package package in packages)
            {
                string productId = package.Id.ProductId;

                InstalledApp ia = productList.Find((p) => { return p.AppDesc.ProductId == productId; });
                if (ia != null)
                {
                    installedAppList.Add(ia.AppName);
                }
            }
            // Matched names are joined with underscores, so matches "A" and "B" give "A_B"; a name
            // appears once for each matching package.
            return string.Join("_", installedAppList.ToArray());
        }

        public void CheckProductDescription()
        {
            string url = webServiceURL.MOBNAV_PREFIX + "/media/cms/mobile/scripts/fusionApp/data/app.json";

            WebClient wc = new WebClient();
            wc.DownloadStringCompleted += webClient_DownloadStringCompleted;
            wc.DownloadStringAsync(new Uri(url));
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Clearing happens before parsing, so a failure part-way through leaves only the
            // entries added before the error.
            productList.Clear();
            try
            {
                // e.Result throws when the download failed; that exception is caught below along
                // with JSON errors.
                JObject jo = JObject.Parse(e.Result);
                var children = jo["appList"].Children();
                foreach (var node in children)
                {
                    //retrieve the appName
                    var appName = ((JProperty)node).Name;

                    // Moves two levels into the property's value and iterates the children found
                    // there.
                    var nodes = node.First.First.Children();
                    foreach (var n in nodes)
                    {
                        // The first entry with an empty Windows id ends the scan of this app's
                        // remaining entries.
                        if(string.IsNullOrEmpty(n["Windows"]["id"].ToString()))
                         break;

                        //fecth the productId and strUrl for each subnode
                        string productId = n["Windows"]["id"].ToString();
                        string storeUrl = n["Windows"]["storeUrl"].ToString();
                        InstalledApp ia = new InstalledApp();
                        ia.AppName = appName;
                        // The id is upper-cased and wrapped in braces, which is the form
                        // GetInstalledApps compares with package.Id.ProductId.
                        ia.AppDesc = new Wins() { ProductId = "{"+(productId.ToUpper())+"}", StoreUrl = storeUrl };
                        productList.Add(ia);
                    }

                }
            }
            catch (System.Exception ex)
            {
                lanmeVo.lanmeVoDebug.WriteLine("Parsing fusion JSON: " + ex.Message);
                
            }
        }
    }

    public class InstalledApp
    {
        public string AppName { get; set; }
        public Wins AppDesc { get; set; }
    }

    public class Wins
    {
        public string ProductId { get; set; }
        public string StoreUrl { get; set; }
    }
}
