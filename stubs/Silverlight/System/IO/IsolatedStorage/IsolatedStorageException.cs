// Stands in for the phone's System.IO.IsolatedStorage.IsolatedStorageException (Silverlight): an operation of the
// isolated store failed.
namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageException : Exception
    {
        public IsolatedStorageException() { }

        public IsolatedStorageException(string message) : base(message) { }

        public IsolatedStorageException(string message, Exception inner) : base(message, inner) { }
    }
}
