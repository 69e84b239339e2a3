// Stands in for the native sync engine's SyncEngineWrapper.SyncEngineState: the states it reports, numbered
// as the managed wrapper reads them (9 an item sent, 13 an item received, 12 a database done, 18 the end).
namespace SyncEngineWrapper
{
    public enum SyncEngineState
    {
        STATE_INITIALIZE = 0,
        STATE_CONNECTING = 1,
        STATE_CONNECTED = 2,
        STATE_NOT_CONNECTED = 3,
        STATE_AUTHENTICATING = 4,
        STATE_SENDING_REQUEST = 5,
        STATE_AUTHENTICATED = 6,
        STATE_COMPUTING_CHANGES = 7,
        STATE_RECEIVING_NUMBER_OF_ITEMS = 8,
        STATE_SENDING_ITEMS = 9,
        STATE_CREATE_MESSAGE = 10,
        STATE_PROCESS_MESSAGE = 11,
        STATE_ENDING_CONNECTOR = 12,
        STATE_RECEIVING_ITEMS = 13,
        STATE_SYNCING_CONNECTOR = 14,
        STATE_SUSPENDED = 15,
        STATE_SUSPENDING = 16,
        STATE_FINALIZING = 17,
        STATE_END = 18,
        STATE_START_RECEIVING = 19,
        STATE_ABORTING = 21
    }
}
