// Namespaces that the files name in using directives but use no type of; declared so the directives resolve.
namespace SelreNo.Utils { }
namespace SelreNo.Base { }
namespace SelreNo.ValvaTia { }
namespace NortaVik { }
