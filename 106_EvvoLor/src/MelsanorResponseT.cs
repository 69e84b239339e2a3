using System.Collections.Generic;

namespace EvvoLor
{
    /// <summary>A response that carries one object.</summary>
    public class MelsanorResponse<T> : MelsanorResponse
    {
        public MelsanorResponse() { }

        public MelsanorResponse(MelsanorResponse other) : base(other) { }

        public T Data { get; set; }
    }

    /// <summary>A response that carries a list of objects.</summary>
    public class MelsanorListResponse<T> : MelsanorResponse
    {
        public MelsanorListResponse() { Data = new List<T>(); }

        public MelsanorListResponse(MelsanorResponse other) : base(other) { Data = new List<T>(); }

        public List<T> Data { get; set; }
    }

    /// <summary>The response to registering a list of objects at once.</summary>
    public class MelsanorMultiCreateResponse<T> : MelsanorListResponse<T>
    {
        public MelsanorMultiCreateResponse() { }

        public MelsanorMultiCreateResponse(MelsanorResponse other) : base(other) { }
    }

    /// <summary>The result of a sync: the objects it added, changed and deleted on the device.</summary>
    public class MelsanorSynchronizeResponse<T> : MelsanorResponse
    {
        public MelsanorSynchronizeResponse() { }

        public MelsanorSynchronizeResponse(MelsanorResponse other) : base(other) { }

        public List<T> New { get; } = new List<T>();
        public List<T> Updated { get; } = new List<T>();
        public List<T> Deleted { get; } = new List<T>();
    }

    internal enum CountAllOrSinceLastSync
    {
        All,
        SinceLastSync
    }

    /// <summary>An object the service does not have (HTTP 404).</summary>
    public class MelsanorResultNotFoundException : System.Exception
    {
        public MelsanorResultNotFoundException(string message) : base(message) { }
    }

    /// <summary>A request the service refused (HTTP 400 and above).</summary>
    public class MelsanorResultServiceException : System.Exception
    {
        public MelsanorResultServiceException(string message) : base(message) { }
    }

    public static class OperationScopeExtensions
    {
        public static bool IsLocalOperation(this OperationScope scope) { return (scope & OperationScope.LocalScope) != 0; }

        public static bool IsRemoteOperation(this OperationScope scope) { return (scope & OperationScope.RemoteScope) != 0; }
    }
}
