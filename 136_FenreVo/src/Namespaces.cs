// The namespaces that the library's files name in their using lines and that hold nothing of their own here.
namespace FenreVo.Constants { }
namespace FenreVo.CrossPlatform { }
namespace FenreVo.Exceptions { }
namespace FenreVo.Model.Entitlements { }
namespace FenreVo.Model.EarlyAccess { }
namespace FenreVo.Services.Data { }
