// Namespaces that the files name only in their using lines; their classes stand in the namespaces beside them.
namespace telneLia.Controller { }
namespace telneLia.Controls { }
namespace lanmeVo.CysaRex { }
namespace lanmeVo.DataType_Classes { }
namespace lanmeVo.Resources { }
namespace lanmeVo.Services.Responses { }
namespace lanmeVo.WebServices.Specific_Services { }
namespace lanmeVo.Strings { }
namespace lanmeVo.Types { }
