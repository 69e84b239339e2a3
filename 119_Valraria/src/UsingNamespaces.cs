// Namespaces that the app's files name only in `using` lines; no type of theirs is used.
namespace Valraria.Model.Analytics { }
namespace Valraria.Library.Conversion { }
namespace Valraria.Library.Imaging { }
namespace Valraria.Model.DataContracts.Browse { }
namespace Valraria.ViewModel.Browse { }
namespace Cimbalino.Phone.Toolkit.Services { }
namespace Client.ViewModels { }
namespace velneNex.Umbrella.Patterns.Dependencies { }
namespace Valraria.Model.DataContracts.Thumbnails { }
namespace velneNex.Umbrella.Views.Phone.Controls { }
namespace Valraria.Business.Tracking { }
namespace Valraria.InfraStructure.Utilities.Manager { }
namespace Valraria.InfraStructure.Utilities.Multimedia { }
namespace Valraria.InfraStructure.Utilities.Parser { }
namespace Valraria.Model.AppStorage.Entities { }
namespace Valraria.Common.Logging { }
namespace Valraria.ViewModel.TrackingHelper { }
namespace Valraria.Business.Uploading { }
namespace Valraria.Model.DataContracts.VideoDetails { }
namespace Valraria.InfraStructure.ValrariaApi.Authentication { }
namespace Valraria.Model.DataContracts.Collection.Album { }
namespace velneNex.Umbrella.Extensions.Task { }
// ixvono's (024), which holds no type in them.
namespace ixvono.Counters { }
namespace ixvono.Utils.Phone { }
