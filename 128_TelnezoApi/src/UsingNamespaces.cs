// Namespaces that the client's files name only in `using` lines; no type of theirs is used.
namespace Telnezo.Api.Util { }
namespace Telnezo.Api.Authentication { }
namespace Telnezo.Api.Helper { }
namespace Telnezo.Api.Model.Messages { }
namespace Telnezo.Api.Common.Support { }
namespace Telnezo.Api.Enum { }
