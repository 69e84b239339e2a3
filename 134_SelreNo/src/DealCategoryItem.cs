/*
 * Holds a deal category's name, given to the constructor and still publicly settable afterwards.
 */
using System.Device.Location;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Newtonsoft.Json;
using Microsoft.Phone.Tasks;

namespace SelreNo { 
    public class DealCategoryItem
    {
        public string Name { get; set; }

        /// <summary>
        /// Stores the name unchanged, with no check for null or empty strings.
        /// </summary>
        public DealCategoryItem(string strName)
        {
            this.Name = strName;
        }
    }

}
