// Replaces LINQ to SQL's System.Data.Linq.ChangeConflictException: a row changed or removed since it was read.
using System;

namespace System.Data.Linq
{
    public class ChangeConflictException : Exception
    {
        public ChangeConflictException()
            : base("Row not found or changed.")
        {
        }

        public ChangeConflictException(string message)
            : base(message)
        {
        }

        public ChangeConflictException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
