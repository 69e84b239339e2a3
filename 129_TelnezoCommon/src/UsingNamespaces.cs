// Namespaces that the common layer's files name only in `using` lines; no type of theirs is used.
namespace Telnezo.Common.Constants { }
namespace Telnezo.Common.Setup { }
namespace Telnezo.Common.Model.Binding { }
namespace Telnezo.Api.Services.Definition { }
