// Namespaces that 063's files name only in their using lines; nothing of them is used.
namespace Nokia.Beamer.Components.Sharing { }
namespace Nokia.Beamer.Components.Devices { }
