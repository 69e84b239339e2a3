/*
 * Lists three permission levels, read, write and delete, valued 0 to 2.
 */
using System;

namespace Valraria.InfraStructure.Utilities.Enum
{
    public enum PermissionLevel
    {
        read,

        write ,

        delete 
        
    }
}
