using System;

namespace EvvoLor.Dispatch
{
    /// <summary>Hands responses to the callers' callbacks; a failed one gets the given message.</summary>
    public abstract class MelsanorResponseDispatcher
    {
        internal void DispatchResponse<R>(R response, Action<R> callback, string errorMessage = null) where R : MelsanorResponseBase
        {
            if (response.Status == MelsanorResponseStatus.None && response.ErrorException != null)
                response.Status = MelsanorResponseStatus.Error;
            if (response.Status != MelsanorResponseStatus.Completed && errorMessage != null)
                response.ErrorMessage = errorMessage;
            response.PrettyPrintError();
            if (callback != null)
                callback(response);
        }
    }
}
