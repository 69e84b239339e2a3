// Stands in for the native RCS-e engine component's receiver of ITC messages (command name, data, pending or live).
namespace RcseObaEnginePRT
{
    public interface IItcReceiver
    {
        void ItcReceived(string commandName, string data, bool pending);
    }
}
