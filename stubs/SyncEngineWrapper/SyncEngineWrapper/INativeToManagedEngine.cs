// Stands in for the native sync engine's SyncEngineWrapper.INativeToManagedEngine: the managed side that the
// engine reports its states and results to (a_nSyncState is a SyncEngineState, or 26/27/28 for engine
// retained, released and sync cannot start; a_lParam1 of the end state is the exit status).
namespace SyncEngineWrapper
{
    public interface INativeToManagedEngine
    {
        void SendEvent(int a_SMCommand, int a_nSyncState, string a_sParam1, string a_sParam2, string a_sParam3,
            long a_lParam1, long a_lParam2, long a_lParam3, long a_lParam4, long a_llParam1, long a_llParam2);
    }
}
