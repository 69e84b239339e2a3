// Stands in for the maker's spam-filter assemblies that the call monitor (079) imports but calls nothing of: their
// namespaces, so that the imports resolve. This file builds inside 079's assembly.
namespace Nokia.SpamFilter.Common
{
}

namespace Nokia.SpamFilter.CoreUtility
{
}

namespace Nokia.SpamFilter.FilterEngine
{
}
