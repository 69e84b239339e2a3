/*
 * Plain data classes describe a two-level navigation menu: a full menu wraps one menu, whose
 * groups each carry an id, value and href plus a list of child items with the same three fields. A
 * flat display item repeats those fields as properties and adds a child flag, so both levels can
 * sit in one list. A LINQ to SQL data context exposes a table of stored navigation entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace telneLia.Model
{
    public class MobNavMenuItem
    {
        public string id;
        public string value;
        public string href;
    }

    public class MobNavMenuGroupItem
    {
        public string id;
        public string value;
        public string href;
        public List<MobNavMenuItem> menuItem;
    }

    public class MobNavMenu
    {
        public List<MobNavMenuGroupItem> menuGroup;
    }

    public class MobNavFullMenu
    {
        public MobNavMenu menu;
    }

    /// <summary>
    /// Class which holds the display Name and URL for Local Navigation
    /// </summary>
    public class MobNavDisplayMenuItem
    {
        public string id { get; set; }
        public string value { get; set; }
        public string href { get; set; }
        public Boolean child { get; set; }
    }
    /// <summary>
    /// Mobile Navigation Database Context
    /// </summary>
    public class MobileNavigationDataContext : DataContext
    {
        public MobileNavigationDataContext(string connectionString) : base(connectionString) { }
        /// <summary>
        /// The DataContext base constructor fills in public Table fields, so this one needs no
        /// initializer.
        /// </summary>
        public Table<MobNavJSONItem> MobNavJSONItems;
    }

}
