// Namespaces that 017's files name only in their using lines; nothing of them is used.
namespace Alrovia.Data.Serializable { }
namespace Alrovia.Foundation.ServiceLocation { }
namespace Alrovia.Foundation.Interfaces { }
namespace Alrovia.Reporting.Interfaces { }
namespace Alrovia.Common.Presentation { }
namespace com.alrovia.cdk.tools { }
