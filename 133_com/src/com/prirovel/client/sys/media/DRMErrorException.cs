/*
 * Declares an exception type that adds no members to the base Exception.
 */
using System;

namespace com.prirovel.client.sys.media
{
    public class DRMErrorException : Exception
    {
    }
}
