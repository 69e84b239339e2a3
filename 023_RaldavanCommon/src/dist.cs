/*
 * Declares a public class with no members in the Raldavan.Common namespace.
 */
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System.Threading;
 
using Windows.Storage.FileProperties;
using System.Security.Cryptography;

namespace Raldavan.Common
{
    public class dist
    {
    }
}
