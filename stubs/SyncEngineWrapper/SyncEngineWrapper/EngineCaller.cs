// Stands in for the native sync engine's SyncEngineWrapper.EngineCaller: who starts the engine.
namespace SyncEngineWrapper
{
    public enum EngineCaller
    {
        Phonebackup,
        PERIODIC_TASK,
        RESOURCE_TASK,
        INCOMING_REQUEST
    }
}
