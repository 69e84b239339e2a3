// Namespaces that the engine's files name only in `using` lines; no type of theirs is used.
namespace ContainerSystem { }
namespace ContainerSystem.MpuaCodec { }
namespace ContainerSystem.Decoder { }
namespace ContainerSystem.WindowsPhone { }
namespace ContainerParser.M3U8_Container { }
namespace ContainerParser.WAXP_Container { }
namespace PriroVelHTTPlibrary { }
namespace PriroVelHTTPlibrary.Common_functions { }
namespace MKInitConfig { }
namespace MKPlayer { }
namespace MKNet.Sockets { }
namespace ElvaZo.MKEvent { }
