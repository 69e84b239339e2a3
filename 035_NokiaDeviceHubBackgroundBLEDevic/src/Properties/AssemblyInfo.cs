using System.Runtime.CompilerServices;

// The component's classes are reached through its factory on the phone; here the example and the tests reach them.
[assembly: InternalsVisibleTo("DeviceHubBLE.Example")]
[assembly: InternalsVisibleTo("Tests")]
