// The namespaces that the app's files name in their using lines and that hold nothing of their own here.
namespace BrideZo.LibraryService { }
namespace BrideZo.LibraryService.Response { }
namespace TalnonoReaderWin8.Common { }
namespace TalnonoReaderWin8.Model { }
namespace TalnonoReaderWin8.ViewModels { }
namespace FenreVo.BaseClasses { }
namespace FenreVo.Controls { }
namespace FenreVo.DataRequests { }
namespace FenreVo.Util.MessageBox { }
