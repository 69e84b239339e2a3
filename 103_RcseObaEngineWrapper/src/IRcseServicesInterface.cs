/*
 * Declares the callback contract for the native engine and the service contract the wrapper uses.
 * The callback receives a command name with received or pending data. The service lets a caller
 * register a regular and an application-mode observer, show toasts, update tiles, start listening,
 * send ITC text and close.
 */
using RcseObaEngineWrapper.Utils;

namespace RcseObaEngineWrapper
{
    public interface IRcseEngineNativeObserver
    {
        void ReceivedItc(string commandName, string receivedData);

        void PendingItc(string commandName, string pendingData);
    }

    internal interface IRcseServicesInterface
    {
        void SetObserver(IRcseEngineNativeObserver observer);

        void SetApplicationModeObserver(IRcseEngineNativeObserver observer);

        bool IsApplicationModeObserverSet();

        void ShowToast(string appGuid, string navigationUri, string title, string content);

        void UpdateTile(string appGuid, string tileXml);

        void StartListening();

        void SendItc(string text, bool queueData = true);

        void Close();
    };
}
