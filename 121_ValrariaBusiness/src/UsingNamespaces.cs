// Namespaces that the business files name only in `using` lines; no type of theirs is used.
namespace velneNex.Umbrella.Services.Base { }
namespace velneNex.Umbrella.Services.Contract.Communication { }
