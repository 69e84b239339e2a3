/*
 * Shared API declarations: content-type strings, the IOperation contract that runs a request and
 * reports its outcome, logging and operation callback delegates, and sort enums.
 */
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api
{
    public static class ContentTypes
    {
        public const string ApplicationXml = "application/xml";
        public const string ApplicationWwwFormUrlEncoded = "application/x-www-form-urlencoded";
        public const string ApplicationJson = "application/json";
    }

    public interface IOperation
    {
        Task Execute(bool retainStreams = false);

        Task Execute(CancellationToken token, bool retainStreams = false);

        /// <summary>
        /// Nullable, so null can be told apart from true and false. StorageWarningEmail sets it
        /// from the HTTP status.
        /// </summary>
        bool? Succeeded { get; }
    }

    public delegate void LogMessageDelegate(string message);

    public delegate void OperationDelegate(Operation operation);

    public delegate void OperationLogMessageDelegate(Operation operation, string message);

    /// <summary>
    /// Members are lowercase, so ToString yields them as written, for example creationdate.
    /// </summary>
    public enum SortCriteria
    {
        name,
        creationdate,
        contentsize,
        author,
    }

    public enum SortOrder
    {
        asc,
        dsc,
    }
}
