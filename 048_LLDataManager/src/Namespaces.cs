// Namespaces that 048's files name only in their using lines; nothing of them is used.
namespace WP7Notifications { }
namespace CyvoTro.JsonConverter { }
