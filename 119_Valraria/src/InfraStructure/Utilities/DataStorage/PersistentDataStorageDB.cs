/*
 * Declares a class in the data storage namespace that has no members, so it holds no state and
 * offers no operations.
 */
using Wintellect.Sterling;

namespace Valraria.InfraStructure.Utilities.DataStorage
{
    public class PersistentDataStorageDB
    {
    }
}
