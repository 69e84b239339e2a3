/*
 * Maps each tool group to its tool ids, and keeps item configurations keyed by group or by tool.
 */
using System.Collections.Generic;

namespace Nokia.CreativeStudio.Model.Contracts
{
   public interface IItemsConfiguration
    {
        Dictionary<ToolGroupId, ToolId[]> ToolsSet { get; }
        Dictionary<ToolGroupId, ItemConfiguration> RootItemStore { get; }
        Dictionary<ToolId, ItemConfiguration> ToolItemStore { get; }
    }
}
