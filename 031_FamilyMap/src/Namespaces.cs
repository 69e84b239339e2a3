// Namespaces that 031's files name only in their using lines; nothing of them is used.
namespace ObjCClient { }
namespace CouldFMLib { }
namespace SchedulerUI { }
namespace AppCommons { }
namespace CoreUI.Settings { }
namespace FamilyMap.Phone.View { }
namespace FamilyMap.CoreUI.Settings { }
namespace FamilyMap.Utils { }
namespace LLFinderAPI.Helper { }
namespace LLDataManager.Store { }
namespace LLDataManager.Parser.Utils { }
