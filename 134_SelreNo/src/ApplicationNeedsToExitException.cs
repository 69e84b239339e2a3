/*
 * An exception type with no data of its own, carrying only its type.
 */
using System;
using Microsoft.Phone.Shell;

namespace SelreNo
{
    public class ApplicationNeedsToExitException : Exception
    {
        public ApplicationNeedsToExitException()
            : base()
        {
        }
    }
}
