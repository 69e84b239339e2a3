using System;
using System.Collections.Generic;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Provides methods helping with creation of commonly used items
    /// for the apps carousels, manu items, etc.
    /// </summary>
    public static class ItemsViewModelsFactory
    {

        /// <summary>
        /// Gets or sets  the lookup table containing the default values
        /// to be used for the tools, filters and more
        /// </summary>
        public static IItemsConfiguration ItemsConfiguration
        {
            get;
            set;
        }

        /// <summary>
        /// Tool item name if the provided tool id can't be retrieved from the tools config
        /// </summary>
        private const string DefaultItemName = "unknown";
        
        #region private api
        /// <summary>
        /// Throws if toolId is missing from ToolItemStore, while CreateGenericToolItem falls back
        /// to a placeholder name. ItemsConfiguration must be set before either is called.
        /// </summary>
        private static ISliderToolItem CreateSliderToolItem(ToolId toolId)
        {
            if (!ItemsConfiguration.ToolItemStore.ContainsKey(toolId))
            {
                throw new ArgumentException("ToolId specified has not been configured");
            }

            // If the entry is a plain ItemConfiguration, the returned slider has only its Id and
            // name set, and its range and value stay at their defaults.
            if (ItemsConfiguration.ToolItemStore[toolId] is SliderItemConfiguration)
            {
                var sl = ItemsConfiguration.ToolItemStore[toolId] as SliderItemConfiguration;
                var item = new SliderToolPickerItem
                           {
                               Id = toolId,
                               ItemName = sl.ItemName,
                               MinValue = sl.MinValue,
                               MaxValue = sl.MaxValue,
                               LargeChange = sl.LargeChange,
                               SmallChange = sl.SmallChange,
                               SliderValue = sl.SliderValue,
                               DefaultValue = sl.SliderValue
                           };
                // The UI range and format have to be set before the value text is formatted on the
                // next line.
                item.SetUiValueRangeAndFormat(sl.UiMaxValue, sl.UiMinValue, sl.UiStringFormat);
                item.SliderValueText = item.ConvertDoubleToSliderValueUiText(item.SliderValue);

                return item;
            }
            return new SliderToolPickerItem
                   {
                       Id = toolId,
                       ItemName = ItemsConfiguration.ToolItemStore[toolId].ItemName
                   };
        }

        private static IPickerItem CreateGenericToolItem(ToolId toolId)
        {
            if (!ItemsConfiguration.ToolItemStore.ContainsKey(toolId))
            {
                // An unconfigured tool still returns an item, named with DefaultItemName, so menus
                // keep working.
                return new ToolPickerItem
                       {
                           Id = toolId,
                           ItemName = DefaultItemName
                       };
            }
            ItemConfiguration itemConfig = ItemsConfiguration.ToolItemStore[toolId];
            return new ToolPickerItem
                   {
                       Id = toolId,
                       ItemName = itemConfig.ItemName
                   };
        }

        #endregion

        /// <summary>
        /// Builds a new instance of the type parameter.
        /// The item type is specified as a type parameter. ISliderToolItem yields a slider item,
        /// any other type yields a generic tool item.
        /// Each new item will be associated with the provided toolId
        /// </summary>
        /// <typeparam name="T">T specifies the item type that will be created</typeparam>
        /// <param name="toolId"> The toolId to be associated with all new items</param>
        /// <returns>A new item of the type specified  </returns>
        public static IPickerItem CreateToolItem<T>(ToolId toolId) where T : IPickerItem
        {
            Type type = typeof(T);
            // Only an exact match on ISliderToolItem creates a slider; a class that implements it
            // still gets a generic ToolPickerItem.
            if ( type == typeof(ISliderToolItem))
            {
                return CreateSliderToolItem(toolId);
            }
            
            return CreateGenericToolItem(toolId);
        }
        /// <summary>
        /// Builds a list of new instances of the type parameter using the tool ids passed up in the array.
        /// The result array will have the same size and order of toolIds array.
        /// </summary>
        /// <typeparam name="T">T specifies the item type that will be created</typeparam>
        /// <param name="toolIds">ToolIds for which items need to be buuilt</param>
        /// <returns> An array of the tool items created</returns>
        public static T[] CreateToolItems<T>(ToolId[] toolIds) where T : IPickerItem
        {
            var list = new List<T>();
            foreach (var toolId in toolIds)
            {
                // The cast throws InvalidCastException when T is a type that ToolPickerItem or
                // SliderToolPickerItem cannot be converted to.
                var newItem = (T)CreateToolItem<T>(toolId);
                list.Add(newItem);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds a new dictionary of tool items. The dictionary contains tool ids as keys and tool items
        /// built using the tool id. 
        /// </summary>
        /// <typeparam name="T">T specifies the item type that will be created</typeparam>
        /// <param name="toolIds">The tool ids array in order to build the toolitems</param>
        /// <returns>The resulting dictionary</returns>
        public static Dictionary<ToolId, T> CreateToolItemsDictionary<T>(ToolId[] toolIds) where T : IPickerItem
        {
            var dict = new Dictionary<ToolId, T>();
            foreach (var toolId in toolIds)
            {
                var newItem = (T)CreateToolItem<T>(toolId);
                // Add throws on a duplicate tool id, so toolIds must not repeat.
                dict.Add(toolId, newItem);
            }
            return dict;

        }

    }
}
